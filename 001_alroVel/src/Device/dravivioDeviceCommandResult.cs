namespace alroVel.Device
{
    /// <summary>
    /// Outcome of a device command.
    /// </summary>
    public class dravivioDeviceCommandResult
    {
        public dravivioDeviceCommandResult(bool success)
        {
            Success = success;
        }

        public bool Success { get; private set; }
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
