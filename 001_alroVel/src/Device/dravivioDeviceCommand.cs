namespace alroVel.Device
{
    /// <summary>
    /// A command for a device; the device finishes it by setting its Result.
    /// </summary>
    public class dravivioDeviceCommand
    {
        public dravivioDeviceCommand(dravivioDeviceCommandType commandType, object parameter = null)
        {
            CommandType = commandType;
            Parameter = parameter;
        }

        public dravivioDeviceCommandType CommandType { get; private set; }

        public object Parameter { get; private set; }

        /// <summary>
        /// Null while the command is pending.
        /// </summary>
        public dravivioDeviceCommandResult Result { get; internal set; }

        /// <summary>
        /// Hands the command to the device; false when the device refused it.
        /// </summary>
        public bool StartOnDevice(dravivioDevice device)
        {
            return device.StartCommand(this);
        }
    }
}
