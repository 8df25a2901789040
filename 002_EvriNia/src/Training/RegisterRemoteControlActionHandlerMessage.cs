namespace EvriNia.Training
{
    /// <summary>
    /// Registers a handler that takes the remote control's presses in place of the ride screen,
    /// or ends its registration.
    /// </summary>
    public class RegisterRemoteControlActionHandlerMessage
    {
        public IRemoteControlActionHandler Handler { get; private set; }

        public bool Register { get; private set; }

        private RegisterRemoteControlActionHandlerMessage(IRemoteControlActionHandler handler, bool register)
        {
            Handler = handler;
            Register = register;
        }

        public static RegisterRemoteControlActionHandlerMessage Reg(IRemoteControlActionHandler handler)
        {
            return new RegisterRemoteControlActionHandlerMessage(handler, true);
        }

        public static RegisterRemoteControlActionHandlerMessage Unreg(IRemoteControlActionHandler handler)
        {
            return new RegisterRemoteControlActionHandlerMessage(handler, false);
        }
    }
}
