using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using alroVel;
using alroVel.Device.Trainer;
using alroVel.User;
using EvriNia.Properties;

namespace EvriNia.Settings
{
    /// <summary>
    /// The ride settings a rider sets, saved when one changes; the user's trainer; the version.
    /// </summary>
    public class SettingsViewModel : PropertyChangedBase
    {
        /// <summary>
        /// The choice of no trainer: the rides run on the simulated trainer.
        /// </summary>
        public const string Simulator = "The simulator";

        private readonly dravivioApplicationBackend _backend = IoC.Get<dravivioApplicationBackend>();
        private readonly dravivioUser _user;

        public SettingsViewModel()
        {
            _user = _backend.LoggedUser;
        }

        public AboutViewModel About { get; } = new AboutViewModel();

        /// <summary>
        /// The simulator, then the catalog's trainer types.
        /// </summary>
        public IEnumerable<object> Trainers
        {
            get { return new object[] { Simulator }.Concat(_backend.TrainerManager.AllAvailableTrainerTypes); }
        }

        /// <summary>
        /// The user's trainer type, or the simulator; a choice is kept for the user and applied to
        /// the user's devices.
        /// </summary>
        public object Trainer
        {
            get { return (object)_user.TrainerType ?? Simulator; }
            set
            {
                _user.SelectTrainer(value as dravivioTrainerType);
                NotifyOfPropertyChange("Trainer");
            }
        }

        /// <summary>
        /// The ride settings; the view sets those a rider sets (those the AR viewer doesn't send back).
        /// </summary>
        public RideSettings Ride
        {
            get { return RideSettings.Default; }
        }

        /// <summary>
        /// Keeps the ride settings once one is changed.
        /// </summary>
        public void SaveRide()
        {
            Ride.SaveQuietly();
        }
    }
}
