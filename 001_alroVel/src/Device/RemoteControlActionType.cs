namespace alroVel.Device
{
    /// <summary>
    /// Buttons of a remote control or of a trainer's handlebar.
    /// </summary>
    public enum RemoteControlActionType
    {
        Right,
        Middle,
        Left,
        RightLong,
        LeftLong,
        MiddleLong
    }

    public delegate void RemoteControlAction(dravivioIDeviceRemoteControl remoteControl, RemoteControlActionType action);

    /// <summary>
    /// How a dialog reads the buttons: left and right choose a side, middle the default.
    /// </summary>
    public static class RemoteControlActionTypeExtensions
    {
        public static bool IsDialogLeft(this RemoteControlActionType action)
        {
            return action == RemoteControlActionType.Left || action == RemoteControlActionType.LeftLong;
        }

        public static bool IsDialogRight(this RemoteControlActionType action)
        {
            return action == RemoteControlActionType.Right || action == RemoteControlActionType.RightLong;
        }

        public static bool IsDialogDefault(this RemoteControlActionType action)
        {
            return action == RemoteControlActionType.Middle || action == RemoteControlActionType.MiddleLong;
        }
    }
}
