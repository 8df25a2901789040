using System;
using System.Collections.Generic;
using alroVel.Route.RoutePoint;
using alroVel.Route.SplitResult;
using Newtonsoft.Json;

namespace alroVel.Route
{
	/// <summary>
	/// A whole route: its track with the altitudes, where its video is along it, and its splits.
	/// </summary>
	public class dravivioRoute
	{
		public dravivioRouteOverview OverView { get; set; }

		/// <summary>
		/// In the order of their distances.
		/// </summary>
		public List<dravivioRouteGeometryPoint> GeometryPoints { get; set; } = new List<dravivioRouteGeometryPoint>();

		/// <summary>
		/// In the order of their distances.
		/// </summary>
		public List<dravivioRouteVideoPoint> VideoPoints { get; set; } = new List<dravivioRouteVideoPoint>();

		public List<dravivioRouteSplitResult> Splits { get; set; } = new List<dravivioRouteSplitResult>();

		/// <summary>
		/// UTC time the route was last taken from the backend; MinValue: to be taken again.
		/// </summary>
		public DateTime LastSynchronizationTimestamp { get; set; }

		[JsonIgnore]
		public int Id
		{
			get { return OverView.ID; }
		}

		/// <summary>
		/// m, the distance of the last point.
		/// </summary>
		[JsonIgnore]
		public double Length
		{
			get { return GeometryPoints.Count > 0 ? GeometryPoints[ GeometryPoints.Count - 1 ].Distance : 0; }
		}

		public bool LastSynchronizationTimestampOlder( TimeSpan age )
		{
			return DateTime.UtcNow - LastSynchronizationTimestamp > age;
		}

		public void ClearLastSynchronizationTimestamp()
		{
			LastSynchronizationTimestamp = DateTime.MinValue;
		}

		/// <summary>
		/// The slope (%) of the track between the points around the distance (m).
		/// </summary>
		public float GetSlope( double distance )
		{
			int i = FindSegment( GeometryPoints.ConvertAll( p => p.Distance ), distance );
			if ( i < 0 )
				return 0;
			dravivioRouteGeometryPoint a = GeometryPoints[ i ], b = GeometryPoints[ i + 1 ];
			return (float)( ( b.Altitude - a.Altitude ) / ( b.Distance - a.Distance ) * 100 );
		}

		/// <summary>
		/// The video's time (s) at the distance (m), between the video points around it; before the
		/// first point and after the last one, their time.
		/// </summary>
		public double GetVideoTime( double distance )
		{
			if ( VideoPoints.Count == 0 )
				return 0;
			int i = FindSegment( VideoPoints.ConvertAll( p => p.Distance ), distance );
			if ( i < 0 )
				return distance < VideoPoints[ 0 ].Distance ? VideoPoints[ 0 ].VideoTime : VideoPoints[ VideoPoints.Count - 1 ].VideoTime;
			dravivioRouteVideoPoint a = VideoPoints[ i ], b = VideoPoints[ i + 1 ];
			return a.VideoTime + ( b.VideoTime - a.VideoTime ) * ( distance - a.Distance ) / ( b.Distance - a.Distance );
		}

		/// <summary>
		/// Index i of the first segment of some length with distances[i] &lt;= distance &lt;=
		/// distances[i + 1]; -1 when there is none.
		/// </summary>
		private static int FindSegment( List<double> distances, double distance )
		{
			for ( int i = 0; i + 1 < distances.Count; i++ )
				if ( distances[ i ] <= distance && distance <= distances[ i + 1 ] && distances[ i ] < distances[ i + 1 ] )
					return i;
			return -1;
		}
	}
}
