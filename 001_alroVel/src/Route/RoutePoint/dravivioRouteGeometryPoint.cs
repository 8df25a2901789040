namespace alroVel.Route.RoutePoint
{
	/// <summary>
	/// A point of the route's track.
	/// </summary>
	public class dravivioRouteGeometryPoint
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }

		/// <summary>
		/// m above the sea.
		/// </summary>
		public double Altitude { get; set; }

		/// <summary>
		/// m from the start.
		/// </summary>
		public double Distance { get; set; }
	}
}
