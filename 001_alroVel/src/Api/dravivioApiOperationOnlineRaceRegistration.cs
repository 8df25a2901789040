using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// Registers the user to the race, or unregisters the user from it.
	/// </summary>
	public class dravivioApiOperationOnlineRaceRegistration : dravivioApiOperation
	{
		private readonly int raceId;
		private readonly bool register;

		public dravivioApiOperationOnlineRaceRegistration( dravivioUser user, int raceId, bool register )
			: base( user )
		{
			this.raceId = raceId;
			this.register = register;
		}

		protected override string MethodUri => register ? "/onlinerace/register" : "/onlinerace/unregister";

		protected override JToken RequestBody => new JObject { [ "raceid" ] = raceId };
	}
}
