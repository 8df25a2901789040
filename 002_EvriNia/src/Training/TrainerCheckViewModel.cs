using Caliburn.Micro;
using alroVel.Device;
using alroVel.User;
using EvriNia.Main;

namespace EvriNia.Training
{
    /// <summary>
    /// The check of the rider's trainer before a ride or a race.
    /// </summary>
    public class TrainerCheckViewModel
    {
        private readonly dravivioUsersManager _users;
        private readonly IEventAggregator _messenger;

        public TrainerCheckViewModel(dravivioUsersManager users, IEventAggregator messenger)
        {
            _users = users;
            _messenger = messenger;
        }

        private dravivioDeviceTrainer Trainer
        {
            get { return _users.LoggedUser.DeviceManager.Trainer; }
        }

        /// <summary>
        /// False, with the error shown, while the trainer has no device that sets its resistance.
        /// </summary>
        public bool CheckTrainer()
        {
            if (Trainer.ResistanceControllerDevice != null)
                return true;
            _messenger.PublishOnUIThread(NotificationMessage.Error(Resources.errNoTrainer, this));
            return false;
        }

        /// <summary>
        /// Warnings about what the trainer measures are for a real trainer; the simulator measures
        /// all a ride needs.
        /// </summary>
        public bool ShowTrainerWarning()
        {
            return !Trainer.IsMock;
        }
    }
}
