using alroVel.OnlineRace;
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The race with that id, with its riders and their progress.
	/// </summary>
	public class dravivioApiOperationGetOnlineRace : dravivioApiOperation<dravivioOnlineRace>
	{
		private readonly int raceId;

		public dravivioApiOperationGetOnlineRace( dravivioUser user, int raceId )
			: base( user )
		{
			this.raceId = raceId;
		}

		protected override string MethodUri => "/onlinerace/detail";

		protected override void SetUpParameters()
		{
			parameters.Add( new QueryParameter( "raceid", dravivioJsonConvertor.Format( raceId ) ) );
		}

		protected override dravivioOnlineRace ParseResult( JObject json )
		{
			return ParseRace( json );
		}

		/// <summary>
		/// The race of the backend's JSON; its start (UTC there) in local time.
		/// </summary>
		internal static dravivioOnlineRace ParseRace( JObject json )
		{
			dravivioOnlineRace race = json.ToObject<dravivioOnlineRace>();
			race.StartTime = dravivioJsonConvertor.GetDateTime( json, "startTime" );
			return race;
		}
	}
}
