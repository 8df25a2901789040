namespace alroVel.Route.RoutePoint
{
	/// <summary>
	/// Where the video is (s) at a distance of the route (m).
	/// </summary>
	public class dravivioRouteVideoPoint
	{
		public double Distance { get; set; }
		public double VideoTime { get; set; }
	}
}
