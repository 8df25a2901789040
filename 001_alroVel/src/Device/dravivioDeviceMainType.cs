namespace alroVel.Device
{
    /// <summary>
    /// What a device is mainly used for.
    /// </summary>
    public enum dravivioDeviceMainType
    {
        Sensor,
        Trainer,
        RemoteControl
    }
}
