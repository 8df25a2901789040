namespace alroVel.Route.SplitResult
{
	/// <summary>
	/// A rider's time from the start to a split, and its place there.
	/// </summary>
	public class dravivioUserSplitResult
	{
		public int UserId { get; set; }
		public string UserName { get; set; }
		public string UserCountryCode { get; set; }
		public string UserAvatarURL { get; set; }
		public long TimeMs { get; set; }

		/// <summary>
		/// 1 for the fastest.
		/// </summary>
		public int Position { get; set; }
	}
}
