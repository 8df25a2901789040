namespace alroVel.Route.RouteVideo
{
	/// <summary>
	/// A video of a route to stream.
	/// </summary>
	public class dravivioRouteVideoOverview
	{
		/// <summary>
		/// The video has the optical-flow data of the AR viewer.
		/// </summary>
		public bool IsAR { get; set; }

		public string VideoURL { get; set; }
	}
}
