using System;
using Caliburn.Micro;
using alroVel.Device;
using alroVel.Workout;
using EvriNia.Controls;
using EvriNia.Main;
using EvriNia.Training;

namespace EvriNia.Workouts
{
    /// <summary>
    /// The screen before a workout's ride: its name, segments and duration, and the start, which
    /// rides it on the ride screen. A trainer that can't hold a power is warned of. A workout of
    /// the day in TrainingPeaks asks before its start whether to compare against the last recorded
    /// FTP: its targets are shares of an FTP, and the backend passes on no FTP of TrainingPeaks',
    /// so the FTP at hand is the user's as the backend last recorded it; the question shows it,
    /// Continue rides the targets against it, Cancel stays here (the rider may set it first).
    /// </summary>
    public class PretrainingWorkoutViewModel : PretrainingViewModelBase
    {
        private readonly int _workoutId;
        private readonly bool _fromTrainingPeaks;
        private dravivioWorkout _workout;

        /// <summary>
        /// The backend's workout of that id, loaded with the view.
        /// </summary>
        public PretrainingWorkoutViewModel(int workoutId)
        {
            _workoutId = workoutId;
        }

        public PretrainingWorkoutViewModel(dravivioWorkout workout, bool fromTrainingPeaks)
        {
            _workout = workout;
            _fromTrainingPeaks = fromTrainingPeaks;
        }

        /// <summary>
        /// Null while it loads, or when it can't be loaded.
        /// </summary>
        public dravivioWorkout Workout
        {
            get { return _workout; }
            private set
            {
                _workout = value;
                NotifyOfPropertyChange("Workout");
                NotifyOfPropertyChange("Duration");
                NotifyOfPropertyChange("Unit");
            }
        }

        public TimeSpan Duration
        {
            get { return TimeSpan.FromSeconds(_workout == null ? 0 : _workout.Duration); }
        }

        /// <summary>
        /// The unit of the segments' targets.
        /// </summary>
        public string Unit
        {
            get { return _workout != null && _workout.Type == dravivioWorkoutType.dravivioWorkoutTypeFTP ? "% FTP" : "W"; }
        }

        /// <summary>
        /// Null where the user's trainer can hold the segments' power.
        /// </summary>
        public string TrainerWarning
        {
            get
            {
                dravivioDevice trainer = _user.DeviceManager.Trainer.ResistanceControllerDevice;
                return trainer != null && trainer.SupportCommandType(dravivioDeviceCommandType.SetPower) ? null : Tp.Resources.txtWodUnsupportedLink;
            }
        }

        protected override async void DoLoad()
        {
            base.DoLoad();
            if (_workout != null)
                return;
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            dravivioWorkout workout = await IoC.Get<dravivioWorkoutManager>().GetWorkout(_workoutId);
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            if (workout == null)
                NotificationError(Properties.Resources.errInternetTryAgain);
            Workout = workout;
        }

        public void Start()
        {
            if (_workout == null || _fromTrainingPeaks && !RideAgainstFtp())
                return;
            _messenger.PublishOnUIThread(new MainNavigateMessage(new WorkoutTrainingView(_workout)));
        }

        private bool RideAgainstFtp()
        {
            string[] buttons = { Properties.Resources.btnCancel, Properties.Resources.btnContinue };
            string message = Tp.Resources.txtTpFtpDialog + " FTP: " + _user.FTP + " W";
            return IoC.Get<DialogService>().ShowMessageDialog(buttons, message, Tp.Resources.txtTpFtpDialogTitle) == Properties.Resources.btnContinue;
        }
    }
}
