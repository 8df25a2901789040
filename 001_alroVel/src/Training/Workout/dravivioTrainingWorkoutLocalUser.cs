using alroVel.Activity;
using alroVel.Device.Command;
using alroVel.Training.Member;
using alroVel.User;
using alroVel.Workout;

namespace alroVel.Training.Workout
{
    /// <summary>
    /// The local rider of a workout: in the main part the trainer holds the power of the current
    /// segment (W, or for a workout of Type dravivioWorkoutTypeFTP that % of the user's FTP). The
    /// main activity is named after the workout and keeps its id (IntervalId).
    /// </summary>
    public class dravivioTrainingWorkoutLocalUser : dravivioTrainingLocalUser
    {
        public dravivioTrainingWorkoutLocalUser(dravivioTrainingWorkout training, dravivioUser user, dravivioActivityManager activityManager) : base(training, user, activityManager)
        {
        }

        public dravivioTrainingWorkoutLocalUser(dravivioTrainingWorkout training, dravivioUser user, dravivioActivity activity) : base(training, user, activity)
        {
        }

        private dravivioWorkout Workout
        {
            get { return ((dravivioTrainingWorkout)training).Workout; }
        }

        protected override void TrainingChanged()
        {
            if (training.IsStarted)
            {
                trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.PowerControl);
                float value = ((dravivioTrainingWorkout)training).CurrentSegment.Value;
                trainer.SetPower(Workout.Type == dravivioWorkoutType.dravivioWorkoutTypeFTP ? value * user.FTP / 100 : value);
                UpdateSpeedAndDistance(0);
            }

            base.TrainingChanged();
        }

        protected override string GetActivityName()
        {
            return Workout.Name ?? base.GetActivityName();
        }

        protected override void training_TrainingStarted(dravivioTraining training)
        {
            base.training_TrainingStarted(training);
            mainActivity.TrainingType = training.TrainingType;
            mainActivity.IntervalId = Workout.Id;
            mainActivity.Workout = Workout;
        }
    }
}
