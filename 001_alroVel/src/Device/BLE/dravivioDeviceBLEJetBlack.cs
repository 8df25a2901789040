/*
 * Controls a trainer over BLE in power or slope mode by building 20-byte control messages and
 * writing them from inside ReceiveData, so incoming notifications set the write cadence. Each
 * fast-change packet yields power, speed and cadence records, with power rises capped, and caches
 * the raw grade; slow-change packets are cached whole. After every packet the class either resends
 * user configuration, when the device's echoed values disagree or are missing, or resends
 * resistance, once per second until the device echoes the target and every 30 s after that.
 * StartCommand only stores targets, and a status change other than a disconnect clears all timers
 * and caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using alroVel.Device.BLE.Characteristicdata;
using alroVel.Device.Command;

namespace alroVel.Device.BLE
{
    public class dravivioDeviceBLEJetBlack : dravivioDeviceBLEController
    {
        /// <summary>
        /// Seconds between repeat writes once the device already reports the requested target.
        /// </summary>
        private const float JetBlackResistanceKeepAliveIntervalInSec = 30f;
        /// <summary>
        /// Seconds between retries while the value the device reports still differs from the
        /// target.
        /// </summary>
        private const float JetBlackResistanceSetIntervalInSec = 1f;
        /// <summary>
        /// Largest rise per second allowed for recorded power; ReceiveData does not limit drops.
        /// </summary>
        private const ushort MaxAllowedInstantPowerChangePerSecond = 75;

        public dravivioDeviceBLEJetBlack(dravivioDeviceBLEController.writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recMethod)
            : base(writeMethod, commandMethod, controlledDevice, recMethod)
        {
            // Subscribing here means every later status change that is not a disconnect resets
            // timers and caches, which forces fresh writes.
            controlledDevice.ConnectionStatusChanged += ControlledDevice_ConnectionStatusChanged;
        }

        /// <summary>
        /// Fills bytes 8 to 13 of the template; each input is clamped, then scaled, and the
        /// double-to-byte casts truncate. Example: slope 5 gives 5*100+20000 = 20500 = 0x5014,
        /// stored low byte first as 0x14, 0x50; windSpeed -35 gives -126+127 = 1 and 35 gives 253;
        /// rolling resistance 0.0127 gives 254. All other bytes stay 0xFF.
        /// </summary>
        public static byte[] SimulationModeCommand(double slope, double rollingResistanceCoef, double windResistanceCoef, double windSpeed, double draftingFactor)
        {
            byte[] command = ControlCommandMessageTemplate();

            byte rawWindResistance = (byte)(MathHelper.Clamp(windResistanceCoef, 0.0, 1.86) * 100.0);
            byte rawWindSpeed = (byte)(MathHelper.Clamp(windSpeed, -35.0, 35.0) * 3.6 + 127.0);
            byte rawDraftingFactor = (byte)(MathHelper.Clamp(draftingFactor, 0.0, 1.0) * 100.0);
            // The 20000 offset keeps the clamped range -200..200 non-negative: raw 0..40000, which
            // fits a ushort.
            ushort rawSlope = (ushort)(MathHelper.Clamp(slope, -200.0, 200.0) * 100.0 + 20000.0);
            byte rawRollingResistance = (byte)(MathHelper.Clamp(rollingResistanceCoef, 0.0, 0.0127) * 20000.0);

            command[8] = rawWindResistance;
            command[9] = rawWindSpeed;
            command[10] = rawDraftingFactor;
            command[11] = (byte)(rawSlope & 0x00FF);
            command[12] = (byte)((rawSlope & 0xFF00) >> 8);
            command[13] = rawRollingResistance;

            return command;
        }

        /// <summary>
        /// Writes the clamped power times 4 into bytes 2 and 3, low byte first. Example: 250 gives
        /// 1000 = 0x03E8, so byte 2 is 0xE8 and byte 3 is 0x03; the 4000 ceiling gives 16000.
        /// </summary>
        public static byte[] TargetPowerCommand(int targetPower)
        {
            byte[] command = ControlCommandMessageTemplate();

            int rawTargetPower = MathHelper.Clamp(targetPower, 0, 4000) * 4;
            command[2] = (byte)(rawTargetPower & 0x00FF);
            command[3] = (byte)((rawTargetPower & 0xFF00) >> 8);

            return command;
        }

        /// <summary>
        /// Packs user weight times 100 into bytes 5 and 6 low byte first, bike weight times 20 as a
        /// 12-bit value across bytes 7 and 8, and wheel diameter times 100 into byte 9.
        /// </summary>
        public static byte[] UserConfigurationCommand(double userWeight, double bikeWeight, double wheelDiameter)
        {
            byte[] command = ControlCommandMessageTemplate();

            ushort rawUserWeight = (ushort)(MathHelper.Clamp(userWeight, 0.0, 655.0) * 100.0);
            ushort rawBikeWeight = (ushort)(MathHelper.Clamp(bikeWeight, 0.0, 50.0) * 20.0);
            byte rawWheelDiameter = (byte)(MathHelper.Clamp(wheelDiameter, 0.0, 2.54) * 100.0);

            command[5] = (byte)(rawUserWeight & 0x00FF);
            command[6] = (byte)((rawUserWeight & 0xFF00) >> 8);
            // Bike weight is split by nibble: its low 4 bits go to the top of byte 7, whose low
            // nibble becomes 0, and bits 4 to 11 fill byte 8. Example: 11 gives raw 220 = 0x0DC,
            // so byte 7 is 0xC0 and byte 8 is 0x0D; the 50 ceiling gives 1000, which still fits in
            // 12 bits.
            command[7] = (byte)((rawBikeWeight & 0x000F) << 4);
            command[8] = (byte)((rawBikeWeight & 0x0FF0) >> 4);
            command[9] = rawWheelDiameter;

            return command;
        }

        /// <summary>
        /// Adds the power, slope and control-mode commands to whatever the base controller
        /// supports.
        /// </summary>
        public override dravivioDeviceCommandType[] GetSupportedCommands()
        {
            var supported = new List<dravivioDeviceCommandType>();
            supported.AddRange(base.GetSupportedCommands());
            supported.AddRange(new dravivioDeviceCommandType[] {
                dravivioDeviceCommandType.SetPower,
                dravivioDeviceCommandType.SetSlope,
                dravivioDeviceCommandType.GetResistanceControlType,
                dravivioDeviceCommandType.SetResistanceControlType
            });

            return supported.ToArray();
        }

        public override void ReceiveData(Guid characteristic, byte[] data)
        {
            // Fast-change packets carry live readings; slow-change packets are cached and later
            // compared with what this class wants the device to hold.
            if (characteristic == BleApi.GUID_CHAR_JETBLACK_FAST_CHANGE)
            {
                BleJetBlackFastChange sensorData = new BleJetBlackFastChange(data);

                if (sensorData.InstantPower != null)
                {
                    ushort power = (ushort)sensorData.InstantPower;

                    // The first reading after start or reset is recorded as is; later readings are
                    // capped by the time since the previous one.
                    if (lastInstantPowerValue != null)
                    {
                        TimeSpan durationSinceLastInstantPower = DateTime.Now.Subtract(lastInstantPowerTimestamp);

                        ushort powerSetOnSensor = power;
                        double? lastInstantPowerValueFloat = lastInstantPowerValue;
                        // Example: last value 200, 0.5 s elapsed, sensor reports 300: the cap is
                        // 0.5*75+200 = 237.5, cast to 237, so 237 is recorded. A reading of 150
                        // passes unchanged because Math.Min keeps the smaller value.
                        double? maximumAllowedPowerWithAcceleration = (durationSinceLastInstantPower.TotalSeconds * MaxAllowedInstantPowerChangePerSecond) + lastInstantPowerValueFloat;
                        power = (ushort)Math.Min(powerSetOnSensor, (ushort)maximumAllowedPowerWithAcceleration.Value);
                    }
                    // The capped value, not the raw one, becomes the baseline, so a sudden jump is
                    // reached over several packets at 75 per second.
                    lastInstantPowerValue = power;
                    lastInstantPowerTimestamp = DateTime.Now;

                    RecordData(new dravivioAttributeValue[] { new dravivioAttributeValue(dravivioAttribute.Power, power) }, ReaderSource.JetBlack);
                }
                if (sensorData.InstantSpeed != null) RecordData(new dravivioAttributeValue[] { new dravivioAttributeValue(dravivioAttribute.Speed, (double)sensorData.InstantSpeed) }, ReaderSource.JetBlack);
                if (sensorData.InstantCadence != null) RecordData(new dravivioAttributeValue[] { new dravivioAttributeValue(dravivioAttribute.Cadence, (ushort)sensorData.InstantCadence) }, ReaderSource.JetBlack);

                if (sensorData.Grade != null)
                {
                    // The raw grade is kept for SendResistance, which compares it with the raw
                    // slope it would send.
                    lastRawGradeOnSensor = sensorData.RawGrade;
                }
            }
            else if (characteristic == BleApi.GUID_CHAR_JETBLACK_SLOW_CHANGE)
            {
                lastSlowChangeSensorData = new BleJetBlackSlowChange(data);
            }
            // Only one write happens per packet: pending user configuration takes precedence, and
            // the resistance write waits for a later packet.
            if (NeedSendUserConfiguration())
            {
                SendUserData();
            }
            else
            {
                SendResistance();
            }
            
            // The base handler runs after this class has done its writes.
            base.ReceiveData(characteristic, data);
        }

        /// <summary>
        /// Commands the base rejects are rejected here, and commands not listed in the switch are
        /// still reported as started. The set commands only store values; the actual write happens
        /// on a later ReceiveData.
        /// </summary>
        public override bool StartCommand(dravivioDeviceCommand cmd)
        {
            if (!base.StartCommand(cmd))
                return false;

            switch (cmd.CommandType)
            {
                case dravivioDeviceCommandType.SetPower:
                    if (cmd.Parameter == null)
                        return false;

                    // Parameter is unboxed as int, so it must hold a boxed int.
                    if (resistanceWat != (int)cmd.Parameter)
                    {
                        resistanceWat = (int)cmd.Parameter;

                        if (slopeMode == false)
                        {
                            // Clearing the timestamp makes the next SendResistance see a huge
                            // elapsed time and write at once, but only while power mode is active;
                            // in slope mode the new wattage is only stored.
                            lastSendResistance = DateTime.MinValue;
                        }
                    }
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
                    break;
                case dravivioDeviceCommandType.SetSlope:
                    if (cmd.Parameter == null)
                        return false;

                    // Parameter is unboxed as float, so it must hold a boxed float.
                    if (resistanceSlope != (float)cmd.Parameter)
                    {
                        resistanceSlope = (float)cmd.Parameter;

                        // Only the target of the active mode forces an immediate write.
                        if (slopeMode == true)
                        {
                            lastSendResistance = DateTime.MinValue;
                        }
                    }
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
                    break;
                case dravivioDeviceCommandType.GetResistanceControlType:
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<dravivioDeviceTrainerControlMode>(true, slopeMode ? dravivioDeviceTrainerControlMode.SlopeControl : dravivioDeviceTrainerControlMode.PowerControl));
                    break;
                case dravivioDeviceCommandType.SetResistanceControlType:
                    if (cmd.Parameter == null)
                        return false;

                    // Any mode other than SlopeControl selects power mode.
                    slopeMode = (dravivioDeviceTrainerControlMode)cmd.Parameter == dravivioDeviceTrainerControlMode.SlopeControl;
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
                    break;
            }

            return true;
        }

        /// <summary>
        /// Every byte starts as 0xFF, so each command builder changes only its own fields.
        /// </summary>
        private static byte[] ControlCommandMessageTemplate()
        {
            byte[] command = new byte[20];
            for (int index = 0; index < command.Length; index++)
            {
                command[index] = 0xFF;
            }

            return command;
        }

        private void ControlledDevice_ConnectionStatusChanged(dravivioDevice dev)
        {
            // Any status other than a disconnect, for example a new connection, clears all send
            // timers and cached device readings, so the first packets trigger fresh configuration
            // and resistance writes.
            if (dev.ConnectionStatus != DRAVIVIOConnectionStatus.DRAVIVIO_CONNECTION_STATUS_DISCONNECTED)
            {
                lastSendResistance = DateTime.MinValue;
                lastSendUserSettings = DateTime.MinValue;
                lastSendWindResistance = DateTime.MinValue;
                lastInstantPowerTimestamp = DateTime.MinValue;
                lastUserConfigurationSend = DateTime.MinValue;
                lastSlowChangeSensorData = null;
                lastRawGradeOnSensor = null;
                lastInstantPowerValue = null;
            }
        }

        /// <summary>
        /// Decides whether SendUserData runs on this packet, with a minimum gap of 5 s since the
        /// last configuration write.
        /// </summary>
        private bool NeedSendUserConfiguration()
        {
            TimeSpan durationSinceLastSend = DateTime.Now.Subtract(lastUserConfigurationSend);
            if (lastSlowChangeSensorData != null && lastSlowChangeSensorData.UserWeight != null &&
                lastSlowChangeSensorData.BikeWeight != null && lastSlowChangeSensorData.WheelDiameter != null)
            {
                // Defaults used when Settings is null; they match what SendUserData sends in that
                // case and use the same formulas as UserConfigurationCommand, so they can be
                // compared with the raw fields the device reports.
                ushort sentRawUserWeight = (ushort)(MathHelper.Clamp(75.0, 0.0, 655.0) * 100.0);
                ushort sentRawBikeWeight = (ushort)(MathHelper.Clamp(11.0, 0.0, 50.0) * 20.0);
                byte sentRawWheelDiameter = (byte)(MathHelper.Clamp(0.6684507306295642, 0.0, 2.54) * 100.0);

                if (Settings != null)
                {
                    dravivioDeviceUserDefinedEnvironment thisDeviceSettings = Settings as dravivioDeviceUserDefinedEnvironment;

                    sentRawUserWeight = (ushort)(MathHelper.Clamp(thisDeviceSettings.User.Weight, 0.0, 655.0) * 100.0);
                    sentRawBikeWeight = (ushort)(MathHelper.Clamp(thisDeviceSettings.Bike.Weight, 0.0, 50.0) * 20.0);
                    // Perimeter divided by pi gives the diameter.
                    sentRawWheelDiameter = (byte)(MathHelper.Clamp(thisDeviceSettings.Bike.Perimeter / Math.PI, 0.0, 2.54) * 100.0);
                }

                // Resend only if any raw field differs from what would be sent; once the device
                // echoes matching values, configuration writes stop.
                if ((lastSlowChangeSensorData.RawBikeWeight != sentRawBikeWeight ||
                    lastSlowChangeSensorData.RawUserWeight != sentRawUserWeight ||
                    lastSlowChangeSensorData.RawWheelDiameter != sentRawWheelDiameter) &&
                    durationSinceLastSend.TotalSeconds > 5)
                {
                    return true;
                }
            }
            else if (durationSinceLastSend.TotalSeconds > 5)
            {
                // Until slow-change data with all three fields arrives, configuration is resent
                // every 5 s.
                return true;
            }

            return false;
        }

        /// <summary>
        /// In slope mode this writes the simulation command to the fast-change characteristic; in
        /// power mode it writes the target power command to the slow-change characteristic. If the
        /// device already echoes the target, it rewrites every 30 s; otherwise it retries every
        /// second.
        /// </summary>
        private void SendResistance()
        {
            TimeSpan durationSinceLastSend = DateTime.Now.Subtract(lastSendResistance);
            if (slopeMode)
            {
                // Same encoding as SimulationModeCommand, so it can be compared with the raw grade
                // from the device.
                ushort rawSlope = (ushort)(MathHelper.Clamp(resistanceSlope, -200.0, 200.0) * 100.0 + 20000.0);
                if (lastRawGradeOnSensor != null && (ushort)lastRawGradeOnSensor == rawSlope)
                {
                    if (durationSinceLastSend.TotalSeconds > JetBlackResistanceKeepAliveIntervalInSec)
                    {
                        // Only the slope varies; the other simulation parameters are fixed here.
                        writeMethod.Invoke(BleApi.GUID_JETBLACK_SERVICE, BleApi.GUID_CHAR_JETBLACK_FAST_CHANGE, dravivioDeviceBLEJetBlack.SimulationModeCommand(resistanceSlope, 0.004, 0.51, 0.0, 1.0), false, true);
                        lastSendResistance = DateTime.Now;
                    }
                }
                else
                {
                    if (durationSinceLastSend.TotalSeconds > JetBlackResistanceSetIntervalInSec)
                    {
                        writeMethod.Invoke(BleApi.GUID_JETBLACK_SERVICE, BleApi.GUID_CHAR_JETBLACK_FAST_CHANGE, dravivioDeviceBLEJetBlack.SimulationModeCommand(resistanceSlope, 0.004, 0.51, 0.0, 1.0), false, true);
                        lastSendResistance = DateTime.Now;
                    }
                }
            }
            else
            {
                // Power is encoded as watts times 4 to match RawTargetPower; the default 25 gives
                // 100.
                ushort rawTargetPower = (ushort)(resistanceWat * 4);
                if (lastSlowChangeSensorData != null && lastSlowChangeSensorData.RawTargetPower == rawTargetPower)
                {
                    if (durationSinceLastSend.TotalSeconds > JetBlackResistanceKeepAliveIntervalInSec)
                    {
                        writeMethod.Invoke(BleApi.GUID_JETBLACK_SERVICE, BleApi.GUID_CHAR_JETBLACK_SLOW_CHANGE, dravivioDeviceBLEJetBlack.TargetPowerCommand(resistanceWat), false, true);
                        lastSendResistance = DateTime.Now;
                    }
                }
                else
                {
                    if (durationSinceLastSend.TotalSeconds > JetBlackResistanceSetIntervalInSec)
                    {
                        writeMethod.Invoke(BleApi.GUID_JETBLACK_SERVICE, BleApi.GUID_CHAR_JETBLACK_SLOW_CHANGE, dravivioDeviceBLEJetBlack.TargetPowerCommand(resistanceWat), false, true);
                        lastSendResistance = DateTime.Now;
                    }
                }
            }
        }
        private void SendUserData()
        {
            // Defaults used when Settings is null.
            double userWeight = 75;
            double bikeWeight = 11;
            double wheelSize = 0.6684507306295642;

            if (Settings != null)
            {
                dravivioDeviceUserDefinedEnvironment thisDeviceSettings = Settings as dravivioDeviceUserDefinedEnvironment;
                userWeight = thisDeviceSettings.User.Weight;
                bikeWeight = thisDeviceSettings.Bike.Weight;
                wheelSize = thisDeviceSettings.Bike.Perimeter / Math.PI;
            }

            writeMethod.Invoke(BleApi.GUID_JETBLACK_SERVICE, BleApi.GUID_CHAR_JETBLACK_SLOW_CHANGE, dravivioDeviceBLEJetBlack.UserConfigurationCommand(userWeight, bikeWeight, wheelSize), false, true);
            // Both timestamps are set, but only lastUserConfigurationSend is read by
            // NeedSendUserConfiguration.
            lastSendUserSettings = DateTime.Now;
            lastUserConfigurationSend = DateTime.Now;
        }

        /// <summary>
        /// Baseline for the power rise cap; null until the first fast-change power value arrives.
        /// </summary>
        private System.Nullable<ushort> lastInstantPowerValue = null;
        private DateTime lastInstantPowerTimestamp = DateTime.MinValue;
        private DateTime lastSendResistance = DateTime.MinValue;
        private DateTime lastSendUserSettings = DateTime.MinValue;
        private DateTime lastSendWindResistance = DateTime.MinValue;
        /// <summary>
        /// Raw grade last reported by the device; null until a fast-change packet carries a grade.
        /// </summary>
        private System.Nullable<ushort> lastRawGradeOnSensor = null;
        private DateTime lastUserConfigurationSend = DateTime.MinValue;
        /// <summary>
        /// Target wattage for power mode, 25 until SetPower changes it.
        /// </summary>
        private int resistanceWat = 25;
        private float resistanceSlope;
        /// <summary>
        /// Latest slow-change packet; while it is null, configuration is resent every 5 s.
        /// </summary>
        private BleJetBlackSlowChange lastSlowChangeSensorData = null;
        /// <summary>
        /// false by default, which means power mode.
        /// </summary>
        private bool slopeMode;
    }
}
