namespace alroVel.Device
{
    /// <summary>
    /// Outcome of a device command.
    /// </summary>
    public class dravivioDeviceCommandResult
    {
        public dravivioDeviceCommandResult(bool success, string message = null)
        {
            Success = success;
            Message = message;
        }

        public bool Success { get; private set; }

        /// <summary>
        /// Why the command failed.
        /// </summary>
        public string Message { get; private set; }
    }

    /// <summary>
    /// Outcome of a command that reads a value.
    /// </summary>
    public class dravivioDeviceCommandResult<T> : dravivioDeviceCommandResult
    {
        public dravivioDeviceCommandResult(bool success, T value) : base(success)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
