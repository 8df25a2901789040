using System;
using System.Linq;
using System.Threading.Tasks;
using alroVel.Api;
using alroVel.IO;

namespace alroVel.Route
{
	/// <summary>
	/// The backend's routes for the signed-in user: found by a search, downloaded once and kept
	/// in the "Routes" data subdirectory (route_&lt;id&gt;.json), taken again when a day old; and the
	/// user's comments on them.
	/// </summary>
	public class dravivioRouteManager
	{
		private static readonly TimeSpan SYNCHRONIZATION_PERIOD = TimeSpan.FromDays( 1 );

		private readonly dravivioApplicationBackend backend;

		public dravivioRouteManager( dravivioApplicationBackend backend )
		{
			this.backend = backend;
		}

		/// <summary>
		/// The overviews of the routes that match the request; null when the backend can't say.
		/// </summary>
		public async Task<dravivioRouteOverview[]> FindRoutes( dravivioRouteManagerFindRequest request )
		{
			dravivioApiOperationFindRoute op = new dravivioApiOperationFindRoute( backend.LoggedUser, request );
			await op.Start();
			return op.Result;
		}

		/// <summary>
		/// The overviews of the routes stored here.
		/// </summary>
		public dravivioRouteOverview[] GetDownloadedRoutes()
		{
			return dravivioApplicationBackend.CreateDataSubdir( "Routes" ).GetFiles( "route_*.json" )
				.Select( file => dravivioFileLoader<dravivioRoute>.LoadJsonFromFile( file.FullName )?.OverView ).Where( route => route != null ).ToArray();
		}

		/// <summary>
		/// The stored route, else the route downloaded and stored; null when neither works.
		/// </summary>
		public async Task<dravivioRoute> GetOrDownloadRoute( int routeId )
		{
			dravivioRoute route = dravivioFileLoader<dravivioRoute>.LoadJsonFromFile( GetFileName( routeId ) );
			if ( route == null )
			{
				route = await Download( routeId );
				if ( route != null )
					Save( route );
			}
			return route;
		}

		/// <summary>
		/// Takes the route again from the backend and stores it when it was taken more than a day
		/// ago (or its time was cleared); false when that fails.
		/// </summary>
		public async Task<bool> SynchronizeRoute( dravivioRoute route )
		{
			if ( !route.LastSynchronizationTimestampOlder( SYNCHRONIZATION_PERIOD ) )
				return true;
			dravivioRoute fresh = await Download( route.Id );
			if ( fresh == null )
				return false;
			dravivioUpdateHelper.UpdateFromObject( route, fresh );
			Save( route );
			return true;
		}

		/// <summary>
		/// Sends the user's rating and comment of the route; false when the backend didn't take it.
		/// </summary>
		public async Task<bool> AddComment( int routeId, int rating, string comment )
		{
			dravivioApiOperationAddRouteComment op = new dravivioApiOperationAddRouteComment( backend.LoggedUser, routeId, rating, comment );
			await op.Start();
			return op.Success;
		}

		private async Task<dravivioRoute> Download( int routeId )
		{
			dravivioApiOperationGetRoute op = new dravivioApiOperationGetRoute( backend.LoggedUser, routeId );
			await op.Start();
			if ( op.Result != null )
				op.Result.LastSynchronizationTimestamp = DateTime.UtcNow;
			return op.Result;
		}

		private void Save( dravivioRoute route )
		{
			dravivioFileLoader<dravivioRoute>.SaveJsonToFile( GetFileName( route.Id ), route );
		}

		private static string GetFileName( int routeId )
		{
			return dravivioApplicationBackend.CreateDataSubdir( "Routes" ).CreateFileName( $"route_{routeId}.json" );
		}
	}
}
