/*
 * Keeps per-route AR files in an "AR" data folder through a FileUrlCache, and fetches multiplayer
 * server connection strings from the backend. File paths are named by route id and are handed out
 * only when the file exists on disk. Each server lookup builds and awaits one
 * ApiOperationGetMultiplayerServerInfo.
 */
using alroVel.Cache;
using alroVel.Route;
using alroVel.User;
using System;
using System.IO;
using System.Threading.Tasks;
using alroVel.Api;
using alroVel.IO;

namespace alroVel.AR
{
	public class dravivioARDataManager
	{
		private DirectoryInfo dir;
		private FileUrlCache cache;

		public dravivioARDataManager()
		{
			dir = dravivioApplicationBackend.CreateDataSubdir( "AR" );

			//create a local cache inside the Appdata/Virtual Trainner/AR folder
			cache = new FileUrlCache( dir.FullName, TimeSpan.FromDays( 1 ), TimeSpan.FromDays( 180 ) );
			// Load runs here, in the constructor, so the cache is loaded before any method below
			// uses it.
			cache.Load();
		}

		public string GetARFile( dravivioRouteOverview route )
		{
			// Looks only on disk and never downloads; a route without an AR URL, or whose file is
			// absent, gives null.
			return CheckFilePath( CreateARFilePath( route ) );
		}

		public async Task<string> GetOrDownloadARFileAsync( dravivioRouteOverview route )
		{
			string url = route.ARFileUrl;
			if ( string.IsNullOrEmpty( url ) )
				return null;
			string fileName = CreateARFileName( route );
			// The path the cache returns is checked again, so a path to a missing file comes back
			// as null.
			return CheckFilePath( await cache.GetAsync( fileName, url ) );
		}

		public async Task WaitRefreshARFileAsync( dravivioRouteOverview route )
		{
			string fileName = CreateARFileName( route );
			if ( fileName == null )
				return;
			await cache.WaitRefreshAsync( fileName );
		}

		//-------------

		public async Task<MultiplayerServerInfo> GetServerInfoForRoute( dravivioUser loggedUser, int routeId )
		{
			// Start does not throw; after a failed call Result keeps its default, so callers get
			// null rather than an exception.
			var op = new ApiOperationGetMultiplayerServerInfo( loggedUser, routeId: routeId );
			await op.Start();
			return op.Result;
		}

		public async Task<MultiplayerServerInfo> GetServerInfoForOnlineRace( dravivioUser loggedUser, int raceId )
		{
			var op = new ApiOperationGetMultiplayerServerInfo( loggedUser, raceId: raceId );
			await op.Start();
			return op.Result;
		}

		/// <summary>
		/// Connection string of the multiplayer server the signed-in user is given when no route
		/// or race is named; null when the server gives none. Waits for the answer.
		/// </summary>
		public string GetMPServer()
		{
			// With no backend instance or no logged user, the owner is null and the request goes
			// without an Authorization header.
			var op = new ApiOperationGetMultiplayerServerInfo( dravivioApplicationBackend.LastInstance?.LoggedUser );
			op.Start().GetAwaiter().GetResult();
			return op.Result?.ConnectionString;
		}

		//-------------

		private string CreateARFilePath( dravivioRouteOverview route )
		{
			string fileName = CreateARFileName( route );
			if ( fileName == null )
				return null;
			return this.dir.CreateFileName( fileName );
		}

		private string CreateARFileName( dravivioRouteOverview route )
		{
			if ( string.IsNullOrEmpty( route.ARFileUrl ) )
				return null;

			// A route with ID 42 maps to "route_42"; the name serves both as the cache key and for
			// the direct path lookup in GetARFile.
			return $"route_{route.ID}";
		}

		private static string CheckFilePath( string filePath )
		{
			if ( filePath == null || !File.Exists( filePath ) )
				return null;
			return filePath;
		}
	}
}
