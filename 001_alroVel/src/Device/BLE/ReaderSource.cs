namespace alroVel.Device.BLE
{
    /// <summary>
    /// Where recorded values came from.
    /// </summary>
    public enum ReaderSource
    {
        Standard_sensor,
        Bkool_trainer,
        JetBlack
    }
}
