namespace alroVel.Route
{
	/// <summary>
	/// A route as the route list shows it.
	/// </summary>
	public class dravivioRouteOverview
	{
		public int ID { get; set; }

		/// <summary>
		/// Address of the route's file for the AR viewer; empty when the route has none.
		/// </summary>
		public string ARFileUrl { get; set; }
	}
}
