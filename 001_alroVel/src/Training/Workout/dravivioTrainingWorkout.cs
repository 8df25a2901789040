using alroVel.Workout;

namespace alroVel.Training.Workout
{
    /// <summary>
    /// A training whose main part runs the segments of a workout one after another; it ends with
    /// the last one.
    /// </summary>
    public class dravivioTrainingWorkout : dravivioTraining
    {
        private int segmentIndex;
        /// <summary>
        /// ElapsedTime at which the current segment began.
        /// </summary>
        private double segmentStart;

        /// <summary>
        /// Null: a subclass gives the workout later.
        /// </summary>
        public dravivioTrainingWorkout(dravivioWorkout workout)
        {
            if (workout != null)
                InitializeFromWorkout(workout);
        }

        public dravivioWorkout Workout { get; private set; }

        /// <summary>
        /// Workout for a workout of the backend's, else (read from a file) ZwoWorkout.
        /// </summary>
        public override dravivioTrainingType TrainingType
        {
            get { return Workout.Id > 0 ? dravivioTrainingType.Workout : dravivioTrainingType.dravivioTrainingTypeZwoWorkout; }
        }

        public dravivioWorkoutSegment CurrentSegment
        {
            get { return Workout.Segments[segmentIndex]; }
        }

        /// <summary>
        /// Seconds left of the current segment.
        /// </summary>
        public double SegmentTimeLeft
        {
            get { return CurrentSegment.Duration - (ElapsedTime - segmentStart); }
        }

        protected void InitializeFromWorkout(dravivioWorkout workout)
        {
            Workout = workout;
            segmentIndex = 0;
            segmentStart = 0;
        }

        /// <summary>
        /// Goes on to the segments whose time has come; the main part is over after the last.
        /// </summary>
        protected override bool IsPartOver()
        {
            if (!IsStarted)
                return base.IsPartOver();
            while (ElapsedTime - segmentStart >= CurrentSegment.Duration)
            {
                if (segmentIndex == Workout.Segments.Count - 1)
                    return true;
                segmentStart += CurrentSegment.Duration;
                segmentIndex++;
            }
            return false;
        }

        /// <summary>
        /// In the main part, the next segment begins now; after the last, the main part ends.
        /// </summary>
        public override void SkipSegment()
        {
            lock (sync)
            {
                if (IsStarted && segmentIndex < Workout.Segments.Count - 1)
                {
                    segmentStart = ElapsedTime;
                    segmentIndex++;
                }
                else
                    base.SkipSegment();
            }
        }
    }
}
