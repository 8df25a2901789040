namespace alroVel.Device.Command
{
    /// <summary>
    /// A command with a typed parameter, so the device reads the parameter as the type it expects.
    /// </summary>
    public class dravivioDeviceCommand<T> : dravivioDeviceCommand
    {
        public dravivioDeviceCommand(dravivioDeviceCommandType commandType, T parameter) : base(commandType, parameter)
        {
        }
    }
}
