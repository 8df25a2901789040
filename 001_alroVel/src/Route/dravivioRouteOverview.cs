using alroVel.Route.RouteVideo;
using Newtonsoft.Json;

namespace alroVel.Route
{
	/// <summary>
	/// A route as the route list shows it.
	/// </summary>
	public class dravivioRouteOverview
	{
		public int ID { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Steepest slope of the route, %.
		/// </summary>
		public float MaxSlope { get; set; }

		/// <summary>
		/// %.
		/// </summary>
		public float AverageSlope { get; set; }

		/// <summary>
		/// Only subscribers ride it.
		/// </summary>
		public bool Premium { get; set; }

		/// <summary>
		/// Kept on this computer only; the backend doesn't have it.
		/// </summary>
		public bool IsLocal { get; set; }

		/// <summary>
		/// The points have real latitudes and longitudes.
		/// </summary>
		public bool HasGps { get; set; }

		/// <summary>
		/// The video can't be played from a downloaded file.
		/// </summary>
		public bool VideoStreamRequired { get; set; }

		/// <summary>
		/// Address of the route's file for the AR viewer; empty when the route has none.
		/// </summary>
		public string ARFileUrl { get; set; }

		public string VideoUrl { get; set; }

		public string VideoUrlHD { get; set; }

		/// <summary>
		/// The video with the optical-flow data the AR viewer uses.
		/// </summary>
		public string ARVideoUrl { get; set; }

		/// <summary>
		/// The AR viewer can ride it.
		/// </summary>
		[JsonIgnore]
		public bool IsAR
		{
			get { return !string.IsNullOrEmpty( ARFileUrl ); }
		}

		[JsonIgnore]
		public bool HasVideo
		{
			get { return !string.IsNullOrEmpty( VideoUrl ); }
		}

		[JsonIgnore]
		public bool HasARVideo
		{
			get { return !string.IsNullOrEmpty( ARVideoUrl ); }
		}

		/// <summary>
		/// The video to stream: the AR one when asked for and there is one, else the HD one when
		/// asked for and there is one, else the plain one.
		/// </summary>
		public dravivioRouteVideoOverview CreateVideoOverview( bool hd, bool ar )
		{
			if ( ar && HasARVideo )
				return new dravivioRouteVideoOverview() { IsAR = true, VideoURL = ARVideoUrl };
			return new dravivioRouteVideoOverview() { VideoURL = hd && !string.IsNullOrEmpty( VideoUrlHD ) ? VideoUrlHD : VideoUrl };
		}
	}
}
