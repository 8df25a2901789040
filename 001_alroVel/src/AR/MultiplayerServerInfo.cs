/*
 * Asks the backend's "/multiplayer/server" operation for a multiplayer connection string,
 * optionally narrowed by a route id or a race id, and wraps the answer in MultiplayerServerInfo.
 * The operation is built, started through its base class, and then read from Result.
 */
using alroVel.Api;
using alroVel.Cache;
using alroVel.Downloader;
using alroVel.Route;
using alroVel.User;
using log4net;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json.Linq;
using System.Text;

namespace alroVel.AR
{
	public class MultiplayerServerInfo
	{
		public string ConnectionString { get; set; }

		public bool IsValid()
		{
			return !string.IsNullOrEmpty( ConnectionString );
		}
	}

	public class ApiOperationGetMultiplayerServerInfo : dravivioApiOperation<MultiplayerServerInfo>
	{
		private readonly int routeId;
		private readonly int raceId;

		public ApiOperationGetMultiplayerServerInfo( dravivioUser owner, int routeId = 0, int raceId = 0 )
			: base( owner )
		{
			this.routeId = routeId;
			this.raceId = raceId;
		}

		protected override string MethodUri => "/multiplayer/server";

		protected override void SetUpParameters()
		{
			// Ids of zero or below are left out of the query, so routeId 12 with raceId 0 sends
			// only "routeid=12".
			if ( routeId > 0 )
				parameters.Add( new QueryParameter( "routeid", dravivioJsonConvertor.Format( this.routeId ) ) );
			if ( raceId > 0 )
				parameters.Add( new QueryParameter( "raceid", dravivioJsonConvertor.Format( this.raceId ) ) );
		}

		protected override MultiplayerServerInfo ParseResult( JObject json )
		{
			return new MultiplayerServerInfo()
			{
				ConnectionString = dravivioJsonConvertor.GetString( json, "connectionstring" ),
			};
		}
	}
}
