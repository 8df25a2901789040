using alroVel.OnlineRace;
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// Sends the user's progress in a running race; the result is the rider as the backend keeps
	/// it (StatusFinished once it has taken the finish).
	/// </summary>
	public class dravivioApiOperationOnlineRaceProgress : dravivioApiOperation<dravivioOnlineRider>
	{
		private readonly int raceId;
		private readonly double distance;
		private readonly double rideTime;
		private readonly bool finished;

		public dravivioApiOperationOnlineRaceProgress( dravivioUser user, int raceId, double distance, double rideTime, bool finished )
			: base( user )
		{
			this.raceId = raceId;
			this.distance = distance;
			this.rideTime = rideTime;
			this.finished = finished;
		}

		protected override string MethodUri => "/onlinerace/progress";

		protected override JToken RequestBody => new JObject { [ "raceid" ] = raceId, [ "distance" ] = distance, [ "ridetime" ] = rideTime, [ "finished" ] = finished };
	}
}
