using System.Collections.Generic;
using Caliburn.Micro;
using alroVel.Workout;
using EvriNia.Main;

namespace EvriNia.Workouts
{
    /// <summary>
    /// The user's workouts of the day in TrainingPeaks, which the backend passes on: the one chosen
    /// shows its pre-training (review and start). Where the day has none, or the backend refuses
    /// (the user is not connected to TrainingPeaks), a text says so.
    /// </summary>
    public class TrainingPeaksViewModel : ViewModelBase
    {
        private IList<dravivioWorkout> _workouts;
        private string _message;
        private PretrainingWorkoutViewModel _pretraining;

        public IList<dravivioWorkout> Workouts
        {
            get { return _workouts; }
            private set
            {
                _workouts = value;
                NotifyOfPropertyChange("Workouts");
            }
        }

        /// <summary>
        /// Why no workout is listed; null while there are some, or while they load.
        /// </summary>
        public string Message
        {
            get { return _message; }
            private set
            {
                _message = value;
                NotifyOfPropertyChange("Message");
            }
        }

        /// <summary>
        /// The chosen workout's; null while none is chosen.
        /// </summary>
        public PretrainingWorkoutViewModel Pretraining
        {
            get { return _pretraining; }
            private set
            {
                _pretraining = value;
                NotifyOfPropertyChange("Pretraining");
            }
        }

        protected override async void DoLoad()
        {
            base.DoLoad();
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            IList<dravivioWorkout> workouts = await IoC.Get<dravivioWorkoutManager>().GetWorkoutsOfTheDay();
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            if (workouts == null)
                Message = Tp.Resources.txtTpNotConnected;
            else if (workouts.Count == 0)
                Message = Tp.Resources.txtNoWod;
            Workouts = workouts;
        }

        public void Open(dravivioWorkout workout)
        {
            Pretraining = new PretrainingWorkoutViewModel(workout, true);
        }
    }
}
