/*
 * Describes a device found over Windows BLE: its advertised name, the services it supports and how
 * its identity is reported. SupportedServices exposes the backing list itself, so callers add
 * services by changing that list. Services converts each stored ServiceGUID string to a Guid every
 * time it is enumerated. The XmlIgnore and XmlArray attributes control what XmlSerializer writes.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using log4net;

using alroVel.Device.BLE;

using System.Xml.Serialization;


namespace alroVel.Device.WinBLE
{
    public class dravivioDeviceWinBleInfo : dravivioDeviceInfo, dravivioIBLEInfo
    {
        /// <summary>
        /// the BLE device name
        /// </summary>
        private string deviceName;
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; } 
        }

        /// <summary>
        /// Always WinBLE regardless of the data, and left out of XML output.
        /// </summary>
        [XmlIgnore()]
        public override dravivioDeviceConnectionInterface ConnectionInterface
        {
            get { return dravivioDeviceConnectionInterface.WinBLE; }
        }

        /// <summary>
        /// list of the supported dravivioDeviceWinBLEService by the device
        /// </summary>
        [XmlArray()]
        public List<dravivioDeviceWinBLEService> SupportedServices
        {
            get
            {
                return services;
            }
        }
        private List<dravivioDeviceWinBLEService> services = new List<dravivioDeviceWinBLEService>();

        public override string ToString()
        {
            // Returns DeviceName as is, so it is null until a name has been set.
            return DeviceName;
        }


        /// <summary>
        /// list of the supported BLE services by the device
        /// </summary>
        public IEnumerable<Guid> Services
        {
            // Guid.Parse throws FormatException on a malformed ServiceGUID, so a single bad entry
            // fails the enumeration when that element is reached.
            get { return services.Select(a => Guid.Parse(a.ServiceGUID)); }
        }

        public override string GetActivityStatisticID()
        {
            // IDs longer than 12 characters are cut to their last 12 before being formatted by
            // BleHelper.BluetoothAddressToString. For example, a 17-character ID keeps characters
            // 5 through 16. IDs of 12 characters or fewer use the base result.
            if (DeviceID.IDValue.Length > 12)
            {
                return BleHelper.BluetoothAddressToString(DeviceID.IDValue.Substring(DeviceID.IDValue.Length - 12));                
            }
            return base.GetActivityStatisticID();
        }
    }
}
