namespace alroVel.Device
{
    /// <summary>
    /// Connection state of a device; DeviceConnected is the training code's name of Connected.
    /// </summary>
    public enum dravivioDeviceConnectionStatus
    {
        Disconnected,
        Connecting,
        Connected,

        DeviceConnected = Connected
    }
}
