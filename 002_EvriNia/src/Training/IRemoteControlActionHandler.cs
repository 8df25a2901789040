using alroVel.Device;

namespace EvriNia.Training
{
    /// <summary>
    /// Takes the presses on the trainer's remote control while it is registered with
    /// RegisterRemoteControlActionHandlerMessage.
    /// </summary>
    public interface IRemoteControlActionHandler
    {
        void OnRemoteControlAction(RemoteControlActionType action);
    }
}
