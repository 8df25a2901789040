using alroVel.User;

namespace alroVel.Api
{
	/// <summary>
	/// The user's workouts of the day in TrainingPeaks, each with its segments, which the backend
	/// takes from there; it refuses when the user has not connected TrainingPeaks.
	/// </summary>
	public class dravivioApiOperationGetWorkoutsOfTheDay : dravivioApiOperationFindWorkout
	{
		public dravivioApiOperationGetWorkoutsOfTheDay( dravivioUser user )
			: base( user )
		{ }

		protected override string MethodUri => "/trainingpeaks/today";
	}
}
