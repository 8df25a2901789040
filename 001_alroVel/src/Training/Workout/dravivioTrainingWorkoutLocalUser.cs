using alroVel.Activity;
using alroVel.Device.Command;
using alroVel.Training.Member;
using alroVel.User;

namespace alroVel.Training.Workout
{
    /// <summary>
    /// The local rider of a workout: in the main part the trainer holds the power of the current
    /// segment (the values are W).
    /// </summary>
    public class dravivioTrainingWorkoutLocalUser : dravivioTrainingLocalUser
    {
        public dravivioTrainingWorkoutLocalUser(dravivioTrainingWorkout training, dravivioUser user, dravivioActivityManager activityManager) : base(training, user, activityManager)
        {
        }

        public dravivioTrainingWorkoutLocalUser(dravivioTrainingWorkout training, dravivioUser user, dravivioActivity activity) : base(training, user, activity)
        {
        }

        protected override void TrainingChanged()
        {
            if (training.IsStarted)
            {
                trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.PowerControl);
                trainer.SetPower(((dravivioTrainingWorkout)training).CurrentSegment.Value);
                UpdateSpeedAndDistance(0);
            }

            base.TrainingChanged();
        }
    }
}
