using System;


namespace alroVel.Device.BLE
{
    /// <summary>
    /// Delegate on characteristic data event
    /// </summary>
    /// <param name="device"></param>
    /// <param name="characteristic"></param>
    /// <param name="data"></param>
    public delegate void CharacteristicDataEvent(dravivioIBleDevice device,Guid characteristic, byte[] data);

    /// <summary>
    /// Interface for device connected via BLE
    /// </summary>
    public interface dravivioIBleDevice : dravivioIDevice, ValueReader.dravivioIDeviceValuesProvider
    {

        /// <summary>
        /// Request for reading characteristic data
        /// </summary>
        /// <param name="characteristic">'Name'</param>
        void ReadCharacteristicData(Guid characteristic);
        /// <summary>
        /// Request for write characteristic data
        /// </summary>
        /// <param name="characteristic"></param>
        /// <param name="data"></param>
        /// <param name="withResponse"></param>
        /// <param name="wait"></param>
        bool WriteCharacteristicData(Guid characteristic, byte[] data, bool withResponse = false, bool wait = true);

        
        /// <summary>
        /// Return true, if given characteristic is supported
        /// </summary>
        /// <param name="characteristic"></param>
        /// <returns></returns>
        bool SupportCharacteristic(Guid characteristic);
        /// <summary>
        /// Return true, if given service is supported
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        bool SupportService(Guid service);

        /// <summary>
        /// Event vyvoae, když přijdou data ze zařízení
        /// </summary>
        event CharacteristicDataEvent OnBleDataReceived;

    }
}
