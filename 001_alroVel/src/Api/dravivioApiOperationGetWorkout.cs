/*
 * Fetches one workout by id, which goes out as the "intervalid" query parameter to the interval
 * detail method; the reply is parsed by the base operation's own parsing.
 */
using alroVel.User;
using alroVel.Workout;

namespace alroVel.Api
{
	/// <summary>
	/// The workout with that id, with its segments.
	/// </summary>
	public class dravivioApiOperationGetWorkout : dravivioApiOperation<dravivioWorkout>
	{
		private readonly int workoutId;

		public dravivioApiOperationGetWorkout( dravivioUser user, int workoutId )
			: base( user )
		{
			this.workoutId = workoutId;
		}

		protected override string MethodUri => "/interval/detail";

		protected override void SetUpParameters()
		{
			parameters.Add( new QueryParameter( "intervalid", dravivioJsonConvertor.Format( workoutId ) ) );
		}
	}
}
