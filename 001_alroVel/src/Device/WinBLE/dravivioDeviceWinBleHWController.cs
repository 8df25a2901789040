/*
 * Finds Bluetooth LE devices that Windows exposes as device interfaces and keeps one record per
 * device, keyed by an ID derived from the interface path. A scan runs on a background task that
 * walks a fixed list of service GUIDs. For each GUID, SetupAPI supplies the present interface
 * paths, WMI maps each path to a device ID and display name, and the device's record gains that
 * service path and its attributes. The dictionary lives as long as the controller, so records from
 * earlier scans stay, and this code never removes one. At the end of the task it may raise
 * WinBLETurnedON, then raises ScanFinished and clears the running task so another scan can start.
 */
using alroVel.ComponentModel;
using alroVel.Device.BLE;
using alroVel.Device.WinBLE;
using System;
using System.Management;
using System.Threading.Tasks;
using System.Linq;
using System.Reflection;
using log4net;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace alroVel.Device.WinBLE
{
    /// <summary>
    /// One service found on a device: the interface path it was reached through, plus its GUID as a
    /// string. ScanService compares that string with Guid.ToString(), so both sides use the same
    /// lowercase hyphenated format.
    /// </summary>
    public class dravivioDeviceWinBLEService
    {
        private string guid;
        private string loadPath;

        public string DeviceServicePath
        {
            get
            {
                return loadPath;
            }
            set
            {
                loadPath = value;
            }
        }

        
        public string ServiceGUID
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }
        

    }

    public class dravivioDeviceWinBleHWController : dravivioEventRaiser, IDisposable
    {

        private static dravivioDeviceWinBleHWController instance;
        public delegate void dravivioDeviceWinBleHWControllerAction(dravivioDeviceWinBleHWController BleController);

        private dravivioWeakEvent<dravivioDeviceWinBleHWControllerAction> _ScanFinished;
        public event dravivioDeviceWinBleHWControllerAction ScanFinished
        {
            add { _ScanFinished += value; }
            remove { _ScanFinished -= value; }
        }

        private dravivioWeakEvent<Action> _BLETurnedON;
        public event Action WinBLETurnedON
        {
            add { _BLETurnedON += value; }
            remove { _BLETurnedON -= value; }
        }

        

        /// <summary>
        /// Keyed by the derived "BTHLE\\DEV_..." ID, so a device that exposes several services gets
        /// one record that collects all of them.
        /// </summary>
        Dictionary<string, dravivioDeviceWinBleInfo> infos = new Dictionary<string, dravivioDeviceWinBleInfo>();
        
        /// <summary>
        /// "Turned on" is inferred only from at least one device having been detected. No adapter
        /// state is queried.
        /// </summary>
        public bool IsTurnedON
        {
            get
            {
                return infos.Count > 0;
            }
        }

        /// <summary>
        /// Returns a snapshot array, so callers can iterate it while a scan adds to the dictionary.
        /// </summary>
        public dravivioDeviceWinBleInfo[] BLEDevices
        {
            get
            {
                return infos.Values.ToArray();
            }
        }
        


        public static dravivioDeviceWinBleHWController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new dravivioDeviceWinBleHWController();
                }   
                return instance;
            }
        }

        Task scanTask;
        /// <summary>
        /// Whether the object comes from the Instance property or from this constructor, it becomes
        /// the singleton. A second construction throws, so only one controller ever fills the
        /// device dictionary.
        /// </summary>
        public dravivioDeviceWinBleHWController()
        {
            if (instance != null) throw new InvalidOperationException("Cannot initialize sencond instsnce of WIB BLE controller");

            instance = this;

        }


        public void ScanAll()
        {
            // A scan already in progress turns repeated calls into no-ops. The field is cleared
            // only at the end of the task body.
            if (scanTask != null) return;
            // The count is taken before the task starts so the end of the scan can tell whether
            // devices appeared where there were none. For example, 0 before and 2 after raises
            // WinBLETurnedON, but 1 before and 2 after does not.
            int oldDevicesCount = infos.Count;



            this.scanTask = new Task(() =>
            {
                ScanService(infos, BleApi.GUID_COMBO, new dravivioAttribute[] { dravivioAttribute.Speed, dravivioAttribute.Cadence });
                ScanService(infos, BleApi.GUID_HEARTRATE, new dravivioAttribute[] { dravivioAttribute.HeartRate });
                ScanService(infos, BleApi.GUID_BATTERY_SERVICE, new dravivioAttribute[] { });
                ScanService(infos, BleApi.GUID_TALRODOR_BOOTLOADER, new dravivioAttribute[] { });
                ScanService(infos, BleApi.GUID_DEVICE_INFO_SERVICE, new dravivioAttribute[] { });
                ScanService(infos, BleApi.GUID_KICKER, new dravivioAttribute[] { });
                ScanService(infos, BleApi.GUID_POWER, new dravivioAttribute[] { dravivioAttribute.Power });
                ScanService(infos, BleApi.GUID_POWERBEAM, new dravivioAttribute[] { });
                ScanService(infos, BleApi.GUID_JouleGpsPlusService, new dravivioAttribute[] { });
                // The trailing true marks every device that exposes this service, or any service
                // below it, as a remote control.
                ScanService(infos, BleApi.GUID_REMOTECONTROL, new dravivioAttribute[] { }, true);
                ScanService(infos, BleApi.GUID_KINETIC_IN_RIDE_POWERSERVICE, new dravivioAttribute[] { }, true);
                ScanService(infos, BleApi.GUID_KINETIC_SMART_POWERSERVICE, new dravivioAttribute[] { }, true);
                ScanService(infos, BleApi.GUID_TACX_FEC, new dravivioAttribute[] { }, true);
                ScanService(infos, BleApi.GUID_TACX_VORTEX, new dravivioAttribute[] { }, true);
                ScanService(infos, BleApi.GUID_ELITE_TRAINER, new dravivioAttribute[] { }, true);
                ScanService(infos, BleApi.GUID_KETTLER_Service, new dravivioAttribute[] { }, true);
                ScanService(infos, BleApi.GUID_BKOOL_SERVICE, new dravivioAttribute[] { dravivioAttribute.Power, dravivioAttribute.Speed, dravivioAttribute.Cadence }, true);

                if (oldDevicesCount == 0 && infos.Count > 0) CallEvent(_BLETurnedON);
                CallEvent(_ScanFinished, this);
                scanTask = null;
            });
            scanTask.Start();
        }


        /// <summary>
        /// Merges the interfaces of one service GUID into the device records. A null path list is
        /// treated as "nothing found". A path whose device ID cannot be resolved is skipped.
        /// </summary>
        void ScanService(Dictionary<string, dravivioDeviceWinBleInfo> infos, Guid serviceGUID, dravivioAttribute[] attributes, bool remControl = false)
        {
            var paths = GetServicePaths(serviceGUID);
            if (paths == null) return;
            foreach (var devPath in paths)
            {
                string devName = null;
                string devID = null;
                if (GetServiceDeviceNameAndID(devPath, out devName, out devID))
                {

                    dravivioDeviceWinBleInfo info = null;
                    if (infos.ContainsKey(devID))
                    {
                        info = infos[devID];
                    }
                    else
                    {
                        log.Info(string.Format("Win BLE device detected servicePath: {0}, devID: {1}, devName: {2}", devPath, devID, devName));
                        info = new dravivioDeviceWinBleInfo()
                        {
                            DeviceID = new dravivioDeviceID() { IDValue = devID },
                            DeviceName = devName,
                            Name = devName
                        };
                        infos.Add(devID, info);
                    }

                    // Each device keeps at most one entry per service GUID, and it holds the
                    // latest path. Entries with the same GUID but another path are dropped first.
                    // An entry is added only if none with this exact path remains.
                    var samePathServicesItems = info.SupportedServices.Where(s => s.DeviceServicePath == devPath && s.ServiceGUID == serviceGUID.ToString());
                    // This query is turned into an array first, so the removals below do not run
                    // while it is still reading the same collection.
                    var otherPathWithSameGuid = info.SupportedServices.Where(s => s.DeviceServicePath != devPath && s.ServiceGUID == serviceGUID.ToString()).ToArray();
                    foreach (var p in otherPathWithSameGuid) info.SupportedServices.Remove(p);

                    if (samePathServicesItems.Count() == 0)
                    {
                        info.SupportedServices.Add(new dravivioDeviceWinBLEService() { DeviceServicePath = devPath, ServiceGUID = serviceGUID.ToString() });
                    }
                    // Attributes add up across services. For example, a device seen under both the
                    // combo and heart-rate GUIDs ends up with Speed, Cadence and HeartRate.
                    info.AddSupportedAttributes(attributes);
                    if (remControl) info.IsRemoteControl = true;

                }
            }
        }

        /// <summary>
        /// Returns the device paths of all present interfaces of class g. It returns null if the
        /// handle cannot be obtained or if any exception occurs.
        /// </summary>
        private string[] GetServicePaths(Guid g)
        {
            try
            {
                Guid guid = g;
                IntPtr hDevInfo = API.SetupDiGetClassDevs(
                    ref guid
                    , IntPtr.Zero
                    , IntPtr.Zero
                    , API.DIGCF_DEVICEINTERFACE | API.DIGCF_PRESENT);

                // SetupDiGetClassDevs reports failure with INVALID_HANDLE_VALUE, which is -1.
                if (hDevInfo.ToInt64() == -1) return null;

                API.SP_DEVINFO_DATA devInfoData = new API.SP_DEVINFO_DATA();
                devInfoData.cbSize = (uint)Marshal.SizeOf(devInfoData);
                List<String> paths = new List<string>();

                // Enumeration ends when SetupDiEnumDeviceInfo returns false for the first index
                // past the last device.
                for (uint i = 0; API.SetupDiEnumDeviceInfo(hDevInfo, i, ref devInfoData); i++)
                {
                    API.SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new API.SP_DEVICE_INTERFACE_DATA();
                    deviceInterfaceData.cbSize = Marshal.SizeOf(deviceInterfaceData);

                    // Only interface index 0 of the class is requested for each device, so each
                    // device yields at most one path.
                    if (API.SetupDiEnumDeviceInterfaces(
                            hDevInfo,
                            ref devInfoData,
                            ref guid,
                            0,
                            ref deviceInterfaceData))
                    {

                        API.SP_DEVICE_INTERFACE_DETAIL_DATA deviceDetailData = new API.SP_DEVICE_INTERFACE_DETAIL_DATA();
                        // SetupAPI expects cbSize to describe only the fixed header of the detail
                        // structure, not its full size. That header is 8 on a 64-bit process and 4
                        // plus one character on a 32-bit one.
                        if (IntPtr.Size == 8)
                            deviceDetailData.cbSize = 8;
                        else
                            deviceDetailData.cbSize = 4 + Marshal.SystemDefaultCharSize;
                        uint size = 0;
                        uint buffSize = 1024;
                        String devicePath = null;
                        if (API.SetupDiGetDeviceInterfaceDetail(
                                hDevInfo,
                                ref deviceInterfaceData,
                                ref deviceDetailData,
                                buffSize,
                                out size,
                                ref devInfoData))
                        {
                            devicePath = deviceDetailData.DevicePath;
                            paths.Add(devicePath);
                        }
                    }
                }

                API.SetupDiDestroyDeviceInfoList(hDevInfo);
                return paths.ToArray();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Derives the device ID from the part of the path between the first "}" and the next "#":
        /// it keeps the last 12 characters, upper-cases them, and prefixes them. For example, a
        /// segment ending "_e0f1a2b3c4d5" gives "BTHLE\\DEV_E0F1A2B3C4D5". It returns true only
        /// when a Win32_USBControllerDevice reference contains that ID. If no "#" follows, or the
        /// segment is shorter than 12 characters, Substring throws, and the method logs the error
        /// and returns false.
        /// </summary>
        private bool GetServiceDeviceNameAndID(string servicePath, out string devName, out string devID)
        {
            devName = "";
            devID = "";
            try
            {
                devID = servicePath.Substring(servicePath.IndexOf("}") + 1);
                devID = devID.Substring(0, devID.IndexOf("#")).ToUpper();
                devID = devID.Substring(devID.Length - 12);
                // The literal holds two backslashes, matching the escaped form in which they
                // appear in the Dependent reference string.
                devID = "BTHLE\\\\DEV_" + devID.ToUpper();
                using (ManagementObjectDisposer mDispose = new ManagementObjectDisposer())
                {
                    foreach (ManagementBaseObject queryObj in mDispose.Search("SELECT * FROM Win32_USBControllerDevice"))
                    {
                        string objDevID = (string)queryObj["Dependent"];
                        if (objDevID.ToUpper().Contains(devID))
                        {
                            // The offset 9 is the length of "DeviceID=". With the quotes removed,
                            // what remains is the PnP device ID used in the name lookup.
                            objDevID = objDevID.Substring(objDevID.IndexOf("DeviceID=") + 9);
                            objDevID = objDevID.Replace("\"", "");

                            devName = SearchPnPEntityDeviceName(objDevID);
                            return true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                if (log.IsDebugEnabled) log.Debug("WIN BLE GetServiceDeviceNameAndID fail", ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Looks up the friendly name of a PnP entity and returns "" when none matches. Single
        /// quotes are backslash-escaped so the ID stays inside the WQL string literal.
        /// </summary>
        private string SearchPnPEntityDeviceName(string objDevID)
        {
            using (ManagementObjectDisposer mDispose = new ManagementObjectDisposer())
            {
                ManagementBaseObject obj = mDispose.Search("SELECT * FROM Win32_PnPEntity where DeviceID='" + objDevID.Replace("'", "\\'") + "'").FirstOrDefault();
                if (obj != null)
                {
                    return (string)obj["Name"];
                }
                return "";
            }
        }
        public void Dispose()
        {

        }

        static ILog log = dravivioLogger.GetLogger(MethodInfo.GetCurrentMethod());
    }
}
