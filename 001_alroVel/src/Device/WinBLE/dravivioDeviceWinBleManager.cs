/*
 * Manages devices reached through the shared Windows BLE hardware controller: it runs scans,
 * filters the results by advertised services, creates typed device objects and keeps them
 * connected. ScanForNewDevices sets scanInProgress and calls hw.ScanAll. When hw raises
 * ScanFinished, each device not yet created is tested against the trainer filter for
 * discoverTrainerType and then against the sensor filter; matches go to AddDiscoveredItem, and the
 * discovery-finished event fires. CreateDevice picks a device subclass from the represented
 * trainer class or the advertised services and adds it to internalDeviceList. A OneTickTimer
 * running ManagerLoop calls Connect on every listed device, while DestroyDevice disconnects and
 * removes one device under the same list lock.
 */
using alroVel.Device.Trainer;
using alroVel.Device.WinBLE.DeviceType;
using alroVel.Threading;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace alroVel.Device.WinBLE
{
    /// <summary>
    /// The Windows BLE device manager
    /// </summary>
    public class dravivioDeviceWinBleManager : dravivioDeviceManager
    {
        /// <summary>
        /// called when the Blutooth is powered on
        /// </summary>
        public event Action WinBLETurnedON
        {
            add
            {
                _BLETurnedON += value;
            }
            remove
            {
                _BLETurnedON -= value;
            }

        }

        /// <summary>
        /// Backing store for WinBLETurnedON. The add and remove accessors only change this field,
        /// and hw_WinBLETurnedON raises it through CallEvent.
        /// </summary>
        private dravivioWeakEvent<Action> _BLETurnedON;


       /// <summary>
       /// the BLE accessor 
       /// </summary>
        private dravivioDeviceWinBleHWController hw = dravivioDeviceWinBleHWController.Instance;

        /// <summary>
        /// returns true if the BLE device is turn on
        /// </summary>
        public bool IsWinBleTurnedON
        {
            get
            {
                // Nothing is cached here; every read asks the hardware controller.
                return hw.IsTurnedON;
            }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public dravivioDeviceWinBleManager()
        {
            // These handlers are attached to the shared hw instance, so Dispose must detach them.
            // Dispose does that only while tmrLoop is still non-null.
            hw.ScanFinished += hw_ScanFinished;
            hw.WinBLETurnedON += hw_WinBLETurnedON;

            // tmrLoop also serves as the disposed flag. Dispose sets it to null, and
            // ScanForNewDevices refuses to start once it is null.
            tmrLoop = new OneTickTimer(ManagerLoop, 1000);
            tmrLoop.Start(0);
        }

        private void hw_WinBLETurnedON()
        {
            // Re-raises the hardware power-on notification to this manager's own subscribers.
            CallEvent(_BLETurnedON);
        }

        /// <summary>
        /// A loop for managing the created devices connection
        /// </summary>
        private void ManagerLoop(object state)
        {
            // Holding the hw lock across all the Connect calls serialises this pass with any other
            // code that locks hw.
            lock (hw)
            {
                dravivioDevice[] listToConnect;
                lock (internalDeviceList)
                {
                    // The list is copied under its own lock, and that lock is released before any
                    // Connect call. CreateDevice and DestroyDevice can therefore change the list
                    // during a pass, and a device destroyed meanwhile can still get one Connect
                    // call from the copy.
                    listToConnect = internalDeviceList.ToArray();
                }
                // The cast expects every listed device to be a dravivioDeviceWinBle, which
                // CreateDevice ensures for the devices it adds.
                foreach (dravivioDevice item in listToConnect)
                {
                    ((dravivioDeviceWinBle)item).Connect();
                }
            }


        }

        /// <summary>
        /// destroys the desired device
        /// </summary>
        /// <param name="dev">the device to destroy</param>
        /// <returns>true if succeeded</returns>
        public override bool DestroyDevice(dravivioDevice dev)
        {
            // Disconnect runs while the list lock is held, so ManagerLoop cannot copy the list
            // between the disconnect and the removal.
            lock (internalDeviceList)
            {
                // A device that is not in the list returns false and is never disconnected.
                if (internalDeviceList.Contains(dev) == false)
                    return false;
                
                ((dravivioDeviceWinBle)dev).Disconnect();
                internalDeviceList.Remove(dev);
                return true;
            }

        }

        /// <summary>
        /// creates a dravivioDevice from a dravivioDeviceInfo
        /// </summary>
        public override dravivioDevice CreateDevice(dravivioDeviceInfo DeviceInfo)
        {
            // Info of any other connection type yields null, and so does info for a device that
            // has already been created.
            dravivioDeviceWinBleInfo dInfo = DeviceInfo as dravivioDeviceWinBleInfo;
            if (dInfo == null)
                return null;

            if (IsDeviceCreated(DeviceInfo) == true)
                return null;

            dravivioDeviceWinBle dev = null;

            // Without represented trainer info, the type comes from the services: any
            // REMOTECONTROL service gives dravivioDeviceWinBleRemoteControl, otherwise the plain
            // dravivioDeviceWinBle. With trainer info, the trainer class picks the subclass, and
            // some classes share one. For example, two different classes both map to
            // dravivioDeviceWinBlePowerBeam, and CLASSIC_GENERAL and POWERMETER_GENERAL both get
            // the plain base type.
            if (DeviceInfo.RepresentedTrainerInfo == null)
            {
                // just services scan for unknown devices
                if (dInfo.SupportedServices.Where(s => s.ServiceGUID == BleApi.GUID_REMOTECONTROL.ToString()).Count() == 0)
                {
                    // no remote control, we assume it would be simple device
                    dev = new dravivioDeviceWinBle(dInfo);
                }
                else
                {
                    // remote control
                    dev = new dravivioDeviceWinBleRemoteControl(dInfo);
                }
            }
            else
            {
                // scan for sensors
                if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.ELITE_SMART1)
                    dev = new dravivioDeviceWinBleElite(dInfo);
                else if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.BKOOL_SMART)
                    dev = new dravivioDeviceWinBleBkool(dInfo);
                else if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.ELITE_POWER1)
                    dev = new dravivioDeviceWinBleElite(dInfo);
                else if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.CYCLEOPS_POWERBEAM || DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.CYCLEOPS_HAMMERMAGNUS)
                    dev = new dravivioDeviceWinBlePowerBeam(dInfo);
                else if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.CYCLEOPS_PHANTOM5)
                    dev = new dravivioDeviceWinBleIC400(dInfo);
                else if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.KINETIC_INRIDE)
                    dev = new dravivioDeviceWinBleKineticInRide(dInfo);
                else if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.KETTLER_BLE)
                    dev = new dravivioDeviceWinBleKettler(dInfo);
                else if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.KINETIC_SMART)
                    dev = new dravivioDeviceWinBleKineticSmart(dInfo);
                else if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.TACX_SMART1)
                    dev = new dravivioDeviceWinBleTacxFECTrainer(dInfo);
                else if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.WAHOO_SMART1)
                    dev = new dravivioDeviceWinBleKickr(dInfo);
                else if (DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.CLASSIC_GENERAL || DeviceInfo.RepresentedTrainerInfo.TrainerClass == dravivioTrainerTypeClass.POWERMETER_GENERAL)
                    dev = new dravivioDeviceWinBle(dInfo);
                else
                {
                    // not possible to connect to this device
                    log.Error("Not implmeneted device class in WIN BLE manager "+ DeviceInfo.RepresentedTrainerInfo.TrainerClass.Name);
                    // For a trainer class missing from the chain, the error is logged and nothing
                    // is built, added or announced.
                    return null;
                }
            }

            // Checked again and added under the lock that ManagerLoop and DestroyDevice take.
            lock (internalDeviceList)
            {
                // If another call added the same device after the unlocked check above, this call
                // returns null and discards the object it just built.
                if (IsDeviceCreated(DeviceInfo) == true)
                    return null;
                internalDeviceList.Add(dev);
            }
            // DeviceAdded is raised after the lock is released, so handlers run without
            // internalDeviceList held.
            CallEvent(_DeviceAdded, dev);
            return dev;
        }


        /// <summary>
        /// the working task 
        /// </summary>
        private OneTickTimer tmrLoop;

        /// <summary>
        /// clean all the resources (threads, timers etc)
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // A null tmrLoop means Dispose already ran. A repeated call then only repeats
            // base.Dispose and returns here.
            if (tmrLoop == null)
                return;

            // Detaching from the shared hw controller stops scan results and power-on
            // notifications from reaching this instance.
            hw.ScanFinished -= hw_ScanFinished;
            hw.WinBLETurnedON -= hw_WinBLETurnedON;

            tmrLoop.Dispose();
            // Setting tmrLoop to null marks the manager as disposed for ScanForNewDevices and for
            // any later Dispose call.
            tmrLoop = null;
        }
        /// <summary>
        /// applys the desired filter for checking if the bluetooth device is a supported one
        /// </summary>
        /// <param name="devInfo"></param>
        /// <returns></returns>
        private bool CheckScanSensorsFilter(dravivioDeviceWinBleInfo devInfo)
        {
            // Filter for Sensors

            // remote control or kicker
            if (CheckScanFilter(devInfo, new Guid[] { }, new Guid[] { BleApi.GUID_KICKER }))
                return true;

            // Reached only when the device advertises GUID_KICKER. The filter above requires
            // nothing and bans only that service, so a device listing just GUID_POWER passes and a
            // device listing GUID_KICKER ends here.
            return false;
        }
        /// <summary>
        /// applys the desired filter for checking if the bluetooth device is a supported one
        /// </summary>
        /// <param name="devInfo"></param>
        /// <returns></returns>
        private bool CheckScanTrainerFilter(dravivioDeviceWinBleInfo devInfo)
        {
            // With no requested trainer type, no device counts as a trainer.
            if (discoverTrainerType == null)
                return false;

            // elite trainer
            if (discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.ELITE_SMART1 || discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.ELITE_POWER1)
            {
                // Each block runs only for its own trainer class and returns true on a match. A
                // non-match falls through to blocks for other classes, which do not apply, so the
                // method reaches the final false.
                if (CheckScanFilter(devInfo, new Guid[] { BleApi.GUID_ELITE_TRAINER }, new Guid[] { }))
                    return true;
            }

            // bkool trainer
            if (discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.BKOOL_SMART)
            {
                if (CheckScanFilter(devInfo, new Guid[] { BleApi.GUID_BKOOL_SERVICE }, new Guid[] { }))
                    return true;
            }
            
            // cycleops
            if (discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.CYCLEOPS_PHANTOM5 || discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.CYCLEOPS_POWERBEAM || discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.CYCLEOPS_HAMMERMAGNUS)
            {
                // power meter: GUID_POWER
                // power beam
                if (CheckScanFilter(devInfo, new Guid[] { BleApi.GUID_POWER, BleApi.GUID_POWERBEAM }, new Guid[] { BleApi.GUID_REMOTECONTROL, BleApi.GUID_KICKER }))
                    return true;
            }

            // TacxSmart1
            if (discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.TACX_SMART1)
            {
                // GUID_POWER is required and three services are banned. For example, a device that
                // advertises POWER together with REMOTECONTROL is not accepted as this trainer.
                if (CheckScanFilter(devInfo, new Guid[] { BleApi.GUID_POWER }, new Guid[] { BleApi.GUID_REMOTECONTROL, BleApi.GUID_POWERBEAM, BleApi.GUID_KICKER }))
                    return true;
            }


            // Wahoo Kicker
            if (discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.WAHOO_SMART1)
            {
                // power meter: GUID_POWER
                // kicker 
                if (CheckScanFilter(devInfo, new Guid[] { BleApi.GUID_POWER, BleApi.GUID_KICKER }, new Guid[] { BleApi.GUID_REMOTECONTROL, BleApi.GUID_POWERBEAM }))
                    return true;
            }

            // Kinetic InRide
            if (discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.KINETIC_INRIDE)
            {                
                if (CheckScanFilter(devInfo, new Guid[] { BleApi.GUID_KINETIC_IN_RIDE_POWERSERVICE }, new Guid[] { }))
                    return true;
            }

            // kettler
            if (discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.KETTLER_BLE)
            {
                if (CheckScanFilter(devInfo, new Guid[] { BleApi.GUID_KETTLER_Service }, new Guid[] { }))
                    return true;
            }

            // Kinetic Smart
            if (discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.KINETIC_SMART)
            {
                if (CheckScanFilter(devInfo, new Guid[] { BleApi.GUID_KINETIC_SMART_POWERSERVICE }, new Guid[] { }))
                    return true;
            }
            
            // Power Meter general BLE service: GUID_POWER


            if (discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.POWERMETER_GENERAL)
            {
                // stages
                if (devInfo.Name != null &&  devInfo.Name.ToLower().Contains("stages"))
                    return true;
                // For POWERMETER_GENERAL, a device whose lowercased Name contains the literal
                // above is accepted before any service check. Other devices need GUID_POWER and
                // must lack both GUID_POWERBEAM and GUID_KICKER.
                if (CheckScanFilter(devInfo, new Guid[] { BleApi.GUID_POWER }, new Guid[] { BleApi.GUID_POWERBEAM, BleApi.GUID_KICKER }))
                    return true;
            }
            
            // Generic Classic trainer remote control: GUID_REMOTECONTROL
            if (discoverTrainerType.TrainerClass == dravivioTrainerTypeClass.CLASSIC_GENERAL)
            {
                // Nothing is required here, so any device lacking all three banned services
                // qualifies as this trainer type.
                if (CheckScanFilter(devInfo, new Guid[] { }, new Guid[] { BleApi.GUID_REMOTECONTROL, BleApi.GUID_POWERBEAM, BleApi.GUID_KICKER }))
                    return true;
            }           

            
            return false;
        }
        /// <summary>
        /// verifies if a bluetooth devices service a
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="requiredServises"></param>
        /// <param name="bannedServices"></param>
        /// <returns></returns>
        private bool CheckScanFilter(dravivioDeviceWinBleInfo devInfo, Guid[] requiredServises, Guid[] bannedServices)
        {
            // Every required GUID must appear at least once. An empty required array passes this
            // loop.
            foreach (Guid s in requiredServises)
            {
                // Matching compares the ServiceGUID strings with Guid.ToString(), which yields
                // lowercase hyphenated text. A stored string in another case or format therefore
                // never matches.
                if (devInfo.SupportedServices.Count(obj => obj.ServiceGUID == s.ToString()) == 0)
                    return false;
            }

            // A single banned GUID that is present rejects the device. Checking stops at the first
            // failure.
            foreach (Guid s in bannedServices)
            {
                if (devInfo.SupportedServices.Count(obj => obj.ServiceGUID == s.ToString()) > 0)
                    return false;
            }

            // With both arrays empty, every device is accepted.
            return true;
        }

        /// <summary>
        /// true if a scan is"in process
        /// </summary>
        public override bool ScanInProgress
        {
            get { return scanInProgress; }
        }
        /// <summary>
        /// Set by ScanForNewDevices and cleared only in hw_ScanFinished, so while a scan has not
        /// reported finishing, further scan requests are refused.
        /// </summary>
        private bool scanInProgress = false;

        /// <summary>
        /// the scan finished event handler
        /// </summary>
        private void hw_ScanFinished(dravivioDeviceWinBleHWController BleController)
        {
            // A finish event while no scan was started here is ignored and does not raise the
            // discovery-finished event.
            if (scanInProgress == false)
            {
                return;
            }

            // Every device hw currently lists is examined, not only those found in this scan;
            // devices already created are skipped.
            foreach (dravivioDeviceWinBleInfo item in hw.BLEDevices)
            {
                if (IsDeviceCreated(item) == true)
                    continue;

                // The trainer filter is tried first, so a device that matches both filters is
                // offered with discoverTrainerType attached. Otherwise a sensor match is added
                // with a null trainer type.
                if (discoverTrainerType != null)
                {
                    // we try to find trainer first
                    if (CheckScanTrainerFilter(item))
                    {
                        AddDiscoveredItem(item, discoverTrainerType);
                        continue;
                    }
                }
                if (CheckScanSensorsFilter(item))
                {
                    AddDiscoveredItem(item, null);
                    continue;
                }
            }
            // The flag is cleared before the event is raised, so a handler can start a new scan
            // straight away.
            scanInProgress = false;
            CallEvent(_DeviceDiscoverFinished, this);
        }

        /// <summary>
        /// starts the scan procedure
        /// </summary>
        /// <returns>true if succeeded to start else false</returns>
        public override bool ScanForNewDevices(dravivioTrainerType trainerType)
        {
            // Returns false and starts nothing while a scan is still running or after the manager
            // has been disposed.
            if (ScanInProgress == true)
                return false;
            if (tmrLoop == null)
                return false;

            // The base implementation receives the trainer type before scanning begins, and its
            // return value is not used.
            base.ScanForNewDevices(trainerType);
            scanInProgress = true;
            // The results arrive later through hw_ScanFinished, which clears the flag set just
            // above.
            hw.ScanAll();
            return true;
        }
        /// <summary>
        /// Used by CreateDevice to log trainer classes it cannot handle.
        /// </summary>
        static ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());
    }
}
