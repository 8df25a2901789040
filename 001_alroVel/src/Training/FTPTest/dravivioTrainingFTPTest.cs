/*
 * Builds a fixed three-segment power workout for an FTP test from a target FTP: warm-up and
 * cool-down at half the target, and a measuring segment of FTP_MAIN_SEGMENT_DURATION_IN_SEC at
 * 105% of it. An instruction is shown during the measuring segment. The workout goes to the base
 * class through InitializeFromWorkout. Pause and SkipSegment then refuse to act while the
 * measuring segment is current.
 */
using alroVel.Properties;
using alroVel.Workout;
using alroVel.Training.Workout;
using System;

namespace alroVel.Training.FTPTest
{
    public class dravivioTrainingFTPTest : dravivioTrainingWorkout
    {
        /// <summary>
        /// Length of the measuring segment. The local-user class looks up the power peak over
        /// exactly this interval, so the two stay tied.
        /// </summary>
        public const int FTP_MAIN_SEGMENT_DURATION_IN_SEC = 1200;

        public dravivioTrainingFTPTest(int targetFTP, TimeSpan warmUpDuration, TimeSpan coolDownDuration) : base(null)
        {
            dravivioWorkout workout = new dravivioWorkout();
            workout.Type = dravivioWorkoutType.Power;
            // Example: a target of 200 W gives 100 W for warm-up and cool-down and 210 W while
            // measuring.
            workout.Segments.Add(new dravivioWorkoutSegment()
            {
                Duration = (int)warmUpDuration.TotalSeconds,
                Text = "FTP warmup",
                Value = ((float)targetFTP * 0.5f)
            });
            //FTP measuring - target FTP power + 5%, duration 20min
            workout.Segments.Add(new dravivioWorkoutSegment()
            {
                Duration = FTP_MAIN_SEGMENT_DURATION_IN_SEC,
                Text = "FTP measuring",
                Value = ((float)targetFTP * 1.05f)
            });
            //FTP COOLDOWN
            workout.Segments.Add(new dravivioWorkoutSegment()
            {
                Duration = (int)coolDownDuration.TotalSeconds,
                Text = "FTP cooldown",
                Value = ((float)targetFTP * 0.5f)
            });

            // The instruction starts when warm-up ends and stays up for the whole measuring
            // segment.
            workout.Instructions.Add(new dravivioWorkoutInstruction()
            {
                ShowTimeDuration = FTP_MAIN_SEGMENT_DURATION_IN_SEC,
                TimeFromStart = (int)warmUpDuration.TotalSeconds,
                Text = Resources.FtpTestInstruction
            });

            InitializeFromWorkout(workout);
        }

        public override bool Pause()
        {
            // Segments[1] is the measuring segment only because of the order the constructor adds
            // the segments in.
            if (CurrentSegment == this.Workout.Segments[1])
                return false;

            return base.Pause();
        }

        public override void SkipSegment()
        {
            if (CurrentSegment == this.Workout.Segments[1])
                return;

            base.SkipSegment();
        }

        public override dravivioTrainingType TrainingType { get { return dravivioTrainingType.FTPTest; } }
    }
}
