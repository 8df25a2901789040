namespace alroVel.Route.RouteVideo
{
	/// <summary>
	/// What this computer has of a route's video.
	/// </summary>
	public class dravivioRouteVideo
	{
		public bool IsDownloaded { get; set; }

		/// <summary>
		/// The file is the AR version of the video.
		/// </summary>
		public bool IsAR { get; set; }

		public string LocalFilePath { get; set; }
	}
}
