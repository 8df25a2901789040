/*
 * Runs a roll-down calibration on a BLE trainer, built on top of the parent trainer class.
 * StartCommand answers the calibration commands and sets calibrationStatus to Init. While the
 * status is Init, Progress or Coast, SendData replaces the parent's regular write with
 * trainerSendCalibrationMessage, and ReceiveData moves the state forward from measured speed,
 * elapsed time and reply bytes. The rider first has to pass the required speed, which starts a 20
 * s hold; after the hold the mode byte changes, and the device answers with coast, success or
 * failure, a success carrying the roll-down time. SendData and ReceiveData read and change the
 * shared fields under lock(this); StartCommand changes them without taking that lock.
 */
using alroVel.Device.Command;
using alroVel.Device.Controller;
using System;
using System.Collections.Generic;
using System.Linq;

namespace alroVel.Device.BLE
{
    /// <summary>
    /// Zalozeno na Cylops, protože je to asi skoro to samé.
    /// </summary>
    public class dravivioDeviceBLEPowerBeam : dravivioDeviceBLECycleopsTrainer
    {
        /// <summary>
        /// cas v roll-down kalibaraci, kdy se nic neprovadi. Tady se merí otacky ve volnèm bìhu (kalibracni cast)
        /// </summary>
        const double POWERBEAM_CALIBRATION_REQUIRED_TIME = 20; //20s
        /// <summary>
        /// rychlost, kterou se musí rozjet ve stavu, kdy se neprovadi žádna kalibrace
        /// </summary>
        const float POWERBEAM_CALIBRATION_REQUIRED_SPEED_KPH = 30F;
        /// <summary>
        /// timeout v kalibraci
        /// </summary>
        const float POWERBEAM_CALIBRATION_DURATION_LIMIT = 90; //s

        /// <summary>
        /// Does no setup of its own; all delegates and the controlled device go to the parent,
        /// whose writeMethod, controlledDevice and log this class then uses.
        /// </summary>
        public dravivioDeviceBLEPowerBeam(writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recMethod, settingsChangeDelagate settingChange = null) : base(writeMethod, commandMethod, controlledDevice, recMethod, settingChange)
        {

        }
        /// <summary>
        /// stav kalibrace
        /// </summary>
        dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus calibrationStatus;
        /// <summary>
        /// cas zpomaleni
        /// </summary>
        float rollDownTime;



        /// <summary>
        /// ztopovali jsme to a udrzujeme rychlost
        /// </summary>
        DateTime calibrationInitTime = DateTime.MinValue;
        /// <summary>
        /// cas, kdy jsme zpomalovali
        /// </summary>
        DateTime calibrationInitSpinDownTime = DateTime.MinValue;

        DateTime lastNoneSend = DateTime.MinValue;
        DateTime lastCalibSend = DateTime.MinValue;
        /// <summary>
        /// cylce ops lze poslat kalibraci - poslat cast inicalizace
        /// </summary>
        /// <returns></returns>
        protected void trainerSendCalibrationMessage()
        {
            // Builds a 10-byte frame: byte 0 is 0, byte 1 is 16 (10 + 06 in decimal), byte 2 is
            // the mode chosen below, and every other byte stays 0.
            byte[] mess = new byte[10];
            mess[0] = 00;
            mess[1] = 10 + 06;
            // Stays 0 only for a status outside the three cases, but SendData calls this method
            // for Init, Progress or Coast alone.
            int modeInternal = 0;
            //mame ztopovat
            switch (calibrationStatus)
            {
                //mame ztopovat na rychlost 30
                case dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Init:
                    {
                        // While the rider is still working up to the required speed, mode 0x04 is
                        // requested.
                        modeInternal = 0x04;
                        break;

                    }
                case dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Coast:
                    {
                        // Coast writes nothing, so the throttle counters below stay as they were
                        // and the spin-down timestamp is not refreshed.
                        modeInternal = 0x05;
                        return; //tady nemusime posilat...
                    }
                case dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Progress:
                    {
                        // Math.Max clamps the remaining time at 0, so the test turns true once 20
                        // s have passed since calibrationInitTime. Example: 12.5 s elapsed leaves
                        // 7.5 and keeps 0x04; 21 s elapsed gives -1, clamped to 0, and switches to
                        // 0x05.
                        if (Math.Max(POWERBEAM_CALIBRATION_REQUIRED_TIME - DateTime.Now.Subtract(calibrationInitTime).TotalSeconds, 0) == 0)
                        {
                            //stihlo se
                            modeInternal = 0x05;
                        }
                        else
                        {
                            //a musime to stihnout
                            modeInternal = 0x04;
                        }
                        break;
                    }
            }

            //poslat kazdou sekundu
            if (modeInternalStatus != modeInternal)
            {
                // A new mode resets the count and sets the last send time to MinValue, so the
                // first write of that mode goes out at once. Init and Progress both begin with
                // 0x04, so moving from Init into Progress does not reset the count.
                modeInternalStatus = modeInternal;
                modeInternalSendCount = 0;
                modeInternalLastSend = DateTime.MinValue;
            }

            // Each mode is written at most five times, at least one second apart, and calls in
            // between return without writing. Example: 0x05 first written at t=0 can be written
            // again about once a second, depending on call timing, until five writes are done;
            // after that nothing more until the mode changes.
            if ((DateTime.Now.Subtract(modeInternalLastSend).TotalSeconds < 1) || modeInternalSendCount == 5)
            {
                return;
            }
            else
            {
                modeInternalSendCount++;
                modeInternalLastSend = DateTime.Now;
            }
            mess[2] = (byte)modeInternalStatus;
            //jsme v kalibraci coast, zapamatovat si cas
            if (modeInternal == 0x05)
            {
                // Each 0x05 write moves this timestamp, so the 90 s timeout in ReceiveData counts
                // from the most recent 0x05 write, the fifth at the latest.
                calibrationInitSpinDownTime = DateTime.Now;
            }
            //write custom info to get data
            writeMethod(BleApi.GUID_POWERBEAM, BleApi.GUID_CHAR_POWERBEAM, mess, false, true);
        }

        /// <summary>
        /// Mode last chosen, with its write count and last write time. StartRollDownCalibration
        /// sets the mode to 0, so the first mode of a new run always counts as a change.
        /// </summary>
        int modeInternalStatus = 0;
        int modeInternalSendCount = 0;
        DateTime modeInternalLastSend = DateTime.MinValue;

        protected override void SendData()
        {

            // During Init, Progress and Coast the calibration frame replaces the parent's regular
            // write for this call, and returning skips base.SendData. The check runs under the
            // same lock that ReceiveData holds while changing the status.
            lock (this)
            {
                //specialni zprava, kdy musime poslat, mame v powerbeam nastaveno vse, jako kalibracni proudy a tak dale
                if (calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Init || calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Progress || calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Coast)
                {
                    trainerSendCalibrationMessage();
                    return;
                }
            }

            //lze poslat normalni zpravu
            base.SendData();

        }

        public override void ReceiveData(Guid characteristic, byte[] data)
        {
            // Status changes happen under lock(this) so they do not interleave with SendData; the
            // parent still receives every packet after the lock is released.
            lock (this)
            {
                if (calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Init || calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Progress || calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Coast)
                {
                    //uz muzeme kontrlovat zda uz vyrovnala svou slozku autosctu


                    dravivioDeviceAttributeValue att = controlledDevice.GetCurrentValueByAttribute(dravivioAttribute.Speed);
                    // Speed falls back to 0 when the attribute is missing or invalid, which keeps
                    // Init from advancing.
                    double speed = 0;
                    if (att != null && att.IsValid) speed = att.Value; //speed m/s
                    // The threshold is 30 / 3.6 ≈ 8.33, compared with the speed attribute in m/s.
                    // Only Init advances here. calibrationInitTime is set at the same moment,
                    // which starts the 20 s hold measured by trainerSendCalibrationMessage and
                    // GetRollDownCalibrationTimeToFinish.
                    if (speed > POWERBEAM_CALIBRATION_REQUIRED_SPEED_KPH / 3.6F && calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Init)
                    {
                        //ted je go. Mame prijmout speed a do 30 sec koulet na 0
                        calibrationInitTime = DateTime.Now;
                        calibrationStatus = dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Progress;
                    }





                    //kdyz uz jsme ve stavu kalibrace, tak kontrlovat timeout

                    if (calibrationInitSpinDownTime != DateTime.MinValue)
                    {
                        // The spin-down timestamp is set only after a 0x05 write. If more than 90
                        // s pass after it without a final reply, the run becomes Failed, which
                        // also stops the calibration writes in SendData.
                        if (DateTime.Now.Subtract(calibrationInitSpinDownTime).TotalSeconds > POWERBEAM_CALIBRATION_DURATION_LIMIT)
                        {
                            //prekrocen time
                            log.Info("Power Beam Win BLE calibration failed - timout");
                            calibrationStatus = dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Failed;
                        }

                    }
                }

                if (characteristic == BleApi.GUID_CHAR_POWERBEAM)
                {
                    // Reply frames are parsed only on the calibration characteristic and only
                    // while a run is active; both reply forms below read bytes up to index 9 of
                    // data.
                    if (calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Init || calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Progress || calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Coast)
                    {
                        if (log.IsDebugEnabled) log.Debug("cdata:" + BitConverter.ToString(data));
                        // First reply form: byte 2 is 10 or 0 and byte 3 is 16, accepted only
                        // after mode 0x05 has been chosen. Byte 9 then selects coast (4), success
                        // (5) or failure (6); any other value leaves the status unchanged.
                        if (data[2] == 10 || data[2] == 0) //pokud recieved je 9, pak byl toamtiocky trigerovan udalosti z toho duvodu, ze mame konec
                            if (data[3] == 16)//
                            {
                                if (modeInternalStatus == 5)
                                    switch (data[9])
                                    {
                                        case 4:
                                            {
                                                log.Info("Power Beam Win BLE calibration cost phase");
                                                calibrationStatus = dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Coast;



                                                break;
                                            }
                                        //dobehnul 
                                        case 5:
                                            {
                                                // Bytes 4 and 5 form a little-endian 16-bit count,
                                                // divided by 1000. Example: 0xE8 and 0x03 give 232 +
                                                // 3 * 256 = 1000, stored as 1.0.
                                                rollDownTime = (data[4] + data[5] * 256) / 1000F;
                                                log.Info("Power Beam Win BLE calibration finished successfully");
                                                calibrationStatus = dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Success;
                                                break;
                                            }
                                        //fail
                                        case 6:
                                            {
                                                log.Info("Power Beam Win BLE calibration failed");
                                                calibrationStatus = dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Failed;
                                                break;
                                            }
                                    }
                            }



                        //byla iniciace, mame kontrolu

                        if (calibrationInitTime != DateTime.MinValue)
                        {
                            // Second reply form, with byte 2 equal to 9: it is checked once the
                            // speed threshold has been reached and does not depend on the mode
                            // byte. Byte 2 cannot be 9 and also 10 or 0, so a packet matches at
                            // most one form.
                            if (data[2] == 9 && data[3] == 16 && data[9] == 4)
                            {
                                log.Info("Power Beam Win BLE calibration cost phase");
                                calibrationStatus = dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Coast;
                            }
                            //1f,0f,9,10,fc,a,5,b4,3,0
                            if (data[2] == 9 && data[3] == 16 && data[9] == 5)
                            {
                                // Decoded the same way as in the first reply form.
                                rollDownTime = (data[4] + data[5] * 256) / 1000F;
                                log.Info("Power Beam Win BLE calibration finished successfully");
                                calibrationStatus = dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Success;
                            }
                            if (data[2] == 9 && data[3] == 16 && data[9] == 6)
                            {
                                log.Info("Power Beam Win BLE calibration failed");
                                calibrationStatus = dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Failed;
                            }

                        }
                    }

                }
            }
            // Always reached, outside the lock, so the parent also processes calibration packets.
            base.ReceiveData(characteristic, data);
        }

        public override bool StartCommand(dravivioDeviceCommand cmd)
        {
            // The parent handles the command first, and if it rejects it nothing below runs.
            // Command types not listed in the switch fall through and still return true.
            if (!base.StartCommand(cmd))
            {
                return false;
            }

            switch (cmd.CommandType)
            {
                case dravivioDeviceCommandType.GetRollDownCalibrationType:
                    // Reports KeepSpeed, which matches the hold at required speed that comes
                    // before the coast.
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationType>(true, (dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationType.KeepSpeed)));
                    break;
                case dravivioDeviceCommandType.GetRollDownCalibrationRequiredSpeed:
                    // 30 / 3.6 gives about 8.33, returned in m/s like the speed readings.
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<float>(true, (float)(POWERBEAM_CALIBRATION_REQUIRED_SPEED_KPH / 3.6)));
                    break;
                case dravivioDeviceCommandType.GetRollDownCalibrationTimeToFinish:
                    //vrati cas za jak dlouho to skonci, v sekundach
                    double timeToFinish = POWERBEAM_CALIBRATION_REQUIRED_TIME;

                    // Before the speed threshold is reached this reports the full 20 s; after that
                    // it reports the remaining time, clamped at 0. calibrationInitTime is not
                    // cleared when a run ends, so a finished run keeps reporting 0 until the next
                    // start. Example: 5 s into the hold it returns 15.
                    if (calibrationInitTime != DateTime.MinValue)
                    {
                        timeToFinish = Math.Max(POWERBEAM_CALIBRATION_REQUIRED_TIME - DateTime.Now.Subtract(calibrationInitTime).TotalSeconds, 0);
                    }

                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<float>(true, (float)timeToFinish));
                    break;
                case dravivioDeviceCommandType.GetRollDownCalibrationStatus:
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus>(true, calibrationStatus));
                    break;
                //povely pro rollDownCalibration
                case dravivioDeviceCommandType.StartRollDownCalibration:
                    {
                        // Starting again during an active run fails. From Failed, Success or any
                        // other status a new run starts.
                        if (calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Coast || calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Init || calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Progress)
                        {
                            //neco nezacalo, fail
                            FinishCommandWithFailResult(cmd, "calibration is in progress already");
                        }
                        else
                        {
                            //start
                            calibrationInitSpinDownTime = DateTime.MinValue;
                            // Both timestamps and the sent mode are cleared so that timeouts,
                            // remaining time and the mode's writes start fresh for this run.
                            calibrationInitTime = DateTime.MinValue;
                            modeInternalStatus = 0;
                            // Setting Init makes the next SendData switch to calibration frames.
                            // rollDownTime is not reset, so GetRollDownCalibrationRollDownTime
                            // returns the previous result until a new run succeeds.
                            calibrationStatus = dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Init;
                            FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
                        }
                        break;

                    }
                case dravivioDeviceCommandType.StopRollDownCalibration:
                    {
                        if (calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Coast || calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Init || calibrationStatus == dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Progress)
                        {
                            // Stopping works only during an active run and records the run as
                            // Failed, which returns SendData to the parent's regular writes.
                            calibrationStatus = dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus.Calibration_Failed;
                            FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
                        }
                        else
                        {
                            FinishCommandWithFailResult(cmd, "calibration is not running");

                        }
                        break;
                    }
                case dravivioDeviceCommandType.GetRollDownCalibrationRequiredTime:
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<float>(true, (float)POWERBEAM_CALIBRATION_REQUIRED_TIME));
                    break;
                //aktualni rychlost
                case dravivioDeviceCommandType.GetRollDownCalibrationSpeed:
                    {
                        // Current speed in m/s, or 0 when the attribute is missing or invalid.
                        dravivioDeviceAttributeValue att = controlledDevice.GetCurrentValueByAttribute(dravivioAttribute.Speed);
                        double speed = 0;
                        if (att != null && att.IsValid) speed = att.Value; //speed m/s

                        FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<float>(true, (float)speed));
                        break;
                    }

                //time for roll down
                case dravivioDeviceCommandType.GetRollDownCalibrationRollDownTime:
                    // Last stored roll-down time in seconds; it stays 0 until a run succeeds.
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<float>(true, rollDownTime));
                    break;



            }

            return true;
        }

        public override dravivioDeviceCommandType[] GetSupportedCommands()
        {
            List<dravivioDeviceCommandType> ret = new List<dravivioDeviceCommandType>();

            // The parent's commands come first, then the nine roll-down commands, appended without
            // any check for duplicates.
            ret.AddRange(base.GetSupportedCommands());

            //kalibrace ubehu
            ret.Add(dravivioDeviceCommandType.StartRollDownCalibration);
            ret.Add(dravivioDeviceCommandType.StopRollDownCalibration);
            ret.Add(dravivioDeviceCommandType.GetRollDownCalibrationTimeToFinish);
            ret.Add(dravivioDeviceCommandType.GetRollDownCalibrationStatus);

            ret.Add(dravivioDeviceCommandType.GetRollDownCalibrationRequiredSpeed);
            ret.Add(dravivioDeviceCommandType.GetRollDownCalibrationSpeed);
            ret.Add(dravivioDeviceCommandType.GetRollDownCalibrationRequiredTime);
            ret.Add(dravivioDeviceCommandType.GetRollDownCalibrationType);


            //cas zpomaleni v sekundach
            ret.Add(dravivioDeviceCommandType.GetRollDownCalibrationRollDownTime);

            return ret.ToArray();
        }

    }

}
