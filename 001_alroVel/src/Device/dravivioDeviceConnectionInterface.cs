namespace alroVel.Device
{
    /// <summary>
    /// How the program talks to a device.
    /// </summary>
    public enum dravivioDeviceConnectionInterface
    {
        WinBLE,
        Mock
    }
}
