using System.IO;
using alroVel.IO;

namespace alroVel.Route.RouteVideo
{
	/// <summary>
	/// The routes' videos on this computer, in the "Videos" data subdirectory: route_&lt;ID&gt;.mp4,
	/// or route_&lt;ID&gt;_ar.mp4 for the AR version.
	/// </summary>
	public class dravivioRouteVideoManager
	{
		private readonly DirectoryInfo dir;

		public dravivioRouteVideoManager()
		{
			dir = dravivioApplicationBackend.CreateDataSubdir( "Videos" );
		}

		/// <summary>
		/// The route's local video, the AR version first; not downloaded when there is no file; null
		/// when the route has no video.
		/// </summary>
		public dravivioRouteVideo GetVideoInfoForRoute( dravivioRouteOverview route )
		{
			if ( !route.HasVideo )
				return null;
			string ar = dir.CreateFileName( $"route_{route.ID}_ar.mp4" );
			if ( File.Exists( ar ) )
				return new dravivioRouteVideo() { IsDownloaded = true, IsAR = true, LocalFilePath = ar };
			string plain = dir.CreateFileName( $"route_{route.ID}.mp4" );
			return new dravivioRouteVideo() { IsDownloaded = File.Exists( plain ), LocalFilePath = plain };
		}
	}
}
