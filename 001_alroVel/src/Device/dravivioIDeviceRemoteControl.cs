namespace alroVel.Device
{
    /// <summary>
    /// A device whose buttons drive the program.
    /// </summary>
    public interface dravivioIDeviceRemoteControl
    {
        event RemoteControlAction onRemoteControlAction;
    }
}
