using alroVel.Training.Workout;
using alroVel.Workout;
using EvriNia.Training;

namespace EvriNia.Workouts
{
    /// <summary>
    /// A workout ridden on the user's trainer: each segment in turn with its target power (a share
    /// of the user's FTP for a workout in % of FTP) and the time left of it. At the end the
    /// activity's detail opens, the workout drawn in its graph.
    /// </summary>
    public class WorkoutTrainingViewModel : WorkoutTrainingViewModelBase<dravivioTrainingWorkoutLocalUser>
    {
        public WorkoutTrainingViewModel(dravivioWorkout workout) : base(CreateLocalTraining(workout))
        {
        }

        public string Name
        {
            get { return ((dravivioTrainingWorkout)_training).Workout.Name; }
        }

        private static dravivioTrainingWorkoutLocalUser CreateLocalTraining(dravivioWorkout workout)
        {
            dravivioTrainingWorkout training = new dravivioTrainingWorkout(workout);
            return Ride(training, (user, manager) => new dravivioTrainingWorkoutLocalUser(training, user, manager));
        }
    }
}
