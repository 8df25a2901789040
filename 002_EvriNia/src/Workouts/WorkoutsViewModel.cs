using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using alroVel.Workout;
using EvriNia.Main;

namespace EvriNia.Workouts
{
    /// <summary>
    /// The backend's workouts, sorted and filtered as chosen above them: by name (A to Z),
    /// duration and TSS (the least first) or rating (the best first); the duration buckets hold up
    /// to half an hour, one, two hours, and Three all longer ones; the TSS buckets up to 25, 50,
    /// 75, 100, 200, and TwoHundredPlus all higher ones (each bucket's upper bound in it). A
    /// workout chosen opens its pre-training.
    /// </summary>
    public class WorkoutsViewModel : ViewModelBase
    {
        private IList<dravivioWorkout> _all = new List<dravivioWorkout>();
        private List<dravivioWorkout> _workouts;
        private SortedBy _sortedBy;
        private Duration _duration;
        private TSS _tss;

        public List<dravivioWorkout> Workouts
        {
            get { return _workouts; }
            private set
            {
                _workouts = value;
                NotifyOfPropertyChange("Workouts");
            }
        }

        public SortedBy SortedBy
        {
            get { return _sortedBy; }
            set
            {
                _sortedBy = value;
                RebuildWorkouts();
            }
        }

        public Duration Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                RebuildWorkouts();
            }
        }

        public TSS TSS
        {
            get { return _tss; }
            set
            {
                _tss = value;
                RebuildWorkouts();
            }
        }

        protected override async void DoLoad()
        {
            base.DoLoad();
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            IList<dravivioWorkout> workouts = await IoC.Get<dravivioWorkoutManager>().GetWorkouts();
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            if (workouts == null)
            {
                NotificationError(Properties.Resources.errInternetTryAgain);
                return;
            }
            _all = workouts;
            RebuildWorkouts();
        }

        public void Open(dravivioWorkout workout)
        {
            new PretrainingWorkoutStarter().Start(workout.Id);
        }

        private void RebuildWorkouts()
        {
            IEnumerable<dravivioWorkout> chosen = _all.Where(w => (_duration == Duration.All || (int)_duration == Bucket(w.Duration / 60.0, 30, 60, 120))
                && (_tss == TSS.All || (int)_tss == Bucket(w.TSS, 25, 50, 75, 100, 200)));
            switch (_sortedBy)
            {
                case SortedBy.Duration:
                    chosen = chosen.OrderBy(w => w.Duration);
                    break;
                case SortedBy.TSS:
                    chosen = chosen.OrderBy(w => w.TSS);
                    break;
                case SortedBy.Rating:
                    chosen = chosen.OrderByDescending(w => w.Rating);
                    break;
                default:
                    chosen = chosen.OrderBy(w => w.Name);
                    break;
            }
            Workouts = chosen.ToList();
        }

        /// <summary>
        /// The number of the bucket (from 1) that holds the value: one more than the upper bounds
        /// it is over.
        /// </summary>
        private static int Bucket(double value, params int[] upperBounds)
        {
            return 1 + upperBounds.Count(bound => value > bound);
        }
    }
}
