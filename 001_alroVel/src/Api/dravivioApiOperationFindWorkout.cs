/*
 * Asks /interval/find with neither body nor parameters and deserializes the reply into workouts
 * with ToObject.
 */
using alroVel.User;
using alroVel.Workout;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The backend's workouts, each with its segments.
	/// </summary>
	public class dravivioApiOperationFindWorkout : dravivioApiOperation<dravivioWorkout[]>
	{
		public dravivioApiOperationFindWorkout( dravivioUser user )
			: base( user )
		{ }

		protected override string MethodUri => "/interval/find";

		protected override dravivioWorkout[] ParseResult( JToken json )
		{
			return json.ToObject<dravivioWorkout[]>();
		}
	}
}
