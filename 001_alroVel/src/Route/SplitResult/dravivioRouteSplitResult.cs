using System.Collections.Generic;

namespace alroVel.Route.SplitResult
{
	/// <summary>
	/// A timed point of the route and the riders' best times to it, fastest first.
	/// </summary>
	public class dravivioRouteSplitResult
	{
		public string SplitName { get; set; }

		/// <summary>
		/// m from the start.
		/// </summary>
		public double Distance { get; set; }

		public List<dravivioUserSplitResult> UserResults { get; set; } = new List<dravivioUserSplitResult>();
	}
}
