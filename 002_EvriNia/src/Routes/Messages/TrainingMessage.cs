namespace EvriNia.Routes.Messages
{
    public enum MessageType
    {
        /// <summary>
        /// The main part is over: the cool-down is shown.
        /// </summary>
        ShowCoolDown,
        /// <summary>
        /// The rider leaves the ride.
        /// </summary>
        ExitTraining,
        HideLapView
    }

    /// <summary>
    /// What happens next in a ride's window.
    /// </summary>
    public class TrainingMessage
    {
        public static readonly TrainingMessage ShowCoolDown = new TrainingMessage(MessageType.ShowCoolDown);
        public static readonly TrainingMessage ExitTraining = new TrainingMessage(MessageType.ExitTraining);
        public static readonly TrainingMessage HideLapView = new TrainingMessage(MessageType.HideLapView);

        private TrainingMessage(MessageType messageType)
        {
            MessageType = messageType;
        }

        public MessageType MessageType { get; private set; }
    }
}
