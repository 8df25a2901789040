/*
 * Asks /onlinerace/find for the races and turns the reply, a JSON array, into races with the
 * parser of the single-race operation.
 */
using System.Linq;
using alroVel.OnlineRace;
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The backend's races: scheduled, running and finished.
	/// </summary>
	public class dravivioApiOperationFindOnlineRace : dravivioApiOperation<dravivioOnlineRace[]>
	{
		public dravivioApiOperationFindOnlineRace( dravivioUser user )
			: base( user )
		{ }

		protected override string MethodUri => "/onlinerace/find";

		protected override dravivioOnlineRace[] ParseResult( JToken json )
		{
			// Each element is cast to JObject, so a reply that is not an array of objects makes a
			// cast throw.
			return ( (JArray)json ).Select( race => dravivioApiOperationGetOnlineRace.ParseRace( (JObject)race ) ).ToArray();
		}
	}
}
