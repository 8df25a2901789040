namespace alroVel.Device.BLE
{
    /// <summary>
    /// Marks the info of a device found over BLE.
    /// </summary>
    public interface dravivioIBLEInfo
    {
    }
}
