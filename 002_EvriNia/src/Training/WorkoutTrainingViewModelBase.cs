using System;
using System.Linq;
using alroVel;
using alroVel.Activity;
using alroVel.Training;
using alroVel.Training.Workout;
using alroVel.User;
using alroVel.Workout;
using Caliburn.Micro;

namespace EvriNia.Training
{
    /// <summary>
    /// The ride screen of a workout (the FTP test's, a workout's): the segment ridden now with its
    /// target power in W and the time left of it, and the instruction of the moment.
    /// </summary>
    public abstract class WorkoutTrainingViewModelBase<T> : IntervalTrainingViewModelBase<T>
        where T : dravivioTrainingWorkoutLocalUser
    {
        private string _part;
        private TimeSpan _timeLeft;
        private string _instruction;

        protected WorkoutTrainingViewModelBase(T localTraining) : base(localTraining, false)
        {
            ShowPart();
        }

        /// <summary>
        /// The name of the part ridden now.
        /// </summary>
        public string Part
        {
            get { return _part; }
            private set
            {
                _part = value;
                NotifyOfPropertyChange("Part");
            }
        }

        public TimeSpan TimeLeft
        {
            get { return _timeLeft; }
            private set
            {
                _timeLeft = value;
                NotifyOfPropertyChange("TimeLeft");
            }
        }

        /// <summary>
        /// The workout's instruction while its time lasts, else null.
        /// </summary>
        public string Instruction
        {
            get { return _instruction; }
            private set
            {
                _instruction = value;
                NotifyOfPropertyChange("Instruction");
            }
        }

        protected override void OnTimeChanged(dravivioTraining training)
        {
            base.OnTimeChanged(training);
            ShowPart();
        }

        private void ShowPart()
        {
            dravivioTrainingWorkout ride = (dravivioTrainingWorkout)_training;
            dravivioWorkoutSegment segment = ride.CurrentSegment;
            Part = segment.Text;
            // What the core sets the trainer to: W, or a share of the user's FTP.
            _loadControl.TargetLoad = ride.Workout.Type == dravivioWorkoutType.dravivioWorkoutTypeFTP ? segment.Value * User.FTP / 100 : segment.Value;
            TimeLeft = TimeSpan.FromSeconds(ride.SegmentTimeLeft);
            double time = ride.ElapsedTime;
            dravivioWorkoutInstruction instruction = ride.Workout.Instructions.FirstOrDefault(i => time >= i.TimeFromStart && time < i.TimeFromStart + i.ShowTimeDuration);
            Instruction = instruction?.Text;
        }

        /// <summary>
        /// The signed-in user's ride of the training, made the backend's current one.
        /// </summary>
        protected static L Ride<L>(dravivioTrainingWorkout training, Func<dravivioUser, dravivioActivityManager, L> localUser) where L : dravivioTrainingWorkoutLocalUser
        {
            dravivioApplicationBackend backend = IoC.Get<dravivioApplicationBackend>();
            L local = localUser(backend.LoggedUser, IoC.Get<dravivioActivityManager>());
            training.AddMember(local);
            backend.SetTraining(training);
            return local;
        }
    }
}
