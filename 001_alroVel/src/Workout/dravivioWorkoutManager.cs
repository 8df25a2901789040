using System.Collections.Generic;
using System.Threading.Tasks;
using alroVel.Api;

namespace alroVel.Workout
{
    /// <summary>
    /// The backend's workouts for the signed-in user, and the user's workouts of the day in
    /// TrainingPeaks, which the backend passes on.
    /// </summary>
    public class dravivioWorkoutManager
    {
        private readonly dravivioApplicationBackend backend;

        public dravivioWorkoutManager(dravivioApplicationBackend backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// The workouts with their segments; null when the backend can't say.
        /// </summary>
        public async Task<IList<dravivioWorkout>> GetWorkouts()
        {
            return await Find(new dravivioApiOperationFindWorkout(backend.LoggedUser));
        }

        /// <summary>
        /// The workout with its segments; null when the backend has none or can't say.
        /// </summary>
        public async Task<dravivioWorkout> GetWorkout(int id)
        {
            dravivioApiOperationGetWorkout op = new dravivioApiOperationGetWorkout(backend.LoggedUser, id);
            await op.Start();
            return op.Result;
        }

        /// <summary>
        /// Today's workouts of the user's TrainingPeaks calendar with their segments (empty: none
        /// today); null when the backend refuses, as it does for a user not connected to
        /// TrainingPeaks, or can't be reached.
        /// </summary>
        public async Task<IList<dravivioWorkout>> GetWorkoutsOfTheDay()
        {
            return await Find(new dravivioApiOperationGetWorkoutsOfTheDay(backend.LoggedUser));
        }

        private static async Task<IList<dravivioWorkout>> Find(dravivioApiOperationFindWorkout op)
        {
            await op.Start();
            return op.Result;
        }
    }
}
