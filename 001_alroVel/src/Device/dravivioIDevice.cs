using System;

namespace alroVel.Device
{
    /// <summary>
    /// Basic interface of dravivioDevice
    /// </summary>
    public interface dravivioIDevice : ValueReader.dravivioIDeviceValuesProvider
    {
        /// <summary>
        /// contains all information about current device (type, bound trainer type + cadence?)
        /// /// in 5.0 Object constructor, set, only
        /// </summary>
        dravivioDeviceInfo DeviceInfo { get; set; }
        /// <summary>
        /// Current connection status
        /// </summary>
        dravivioDeviceConnectionStatus ConnectionStatus { get; }

        /// <summary>
        /// Raised when ConnectionStatus changes; the delegate type is declared in dravivioDevice.
        /// </summary>
        event dravivioDevice.dravivioDeviceAction ConnectionStatusChanged;

        /// <summary>
        /// Friendly name in b2b app setting, defined by device
        /// </summary>
        string Name { get; set; }


    }
}
