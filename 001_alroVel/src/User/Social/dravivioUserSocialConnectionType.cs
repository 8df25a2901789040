namespace alroVel.User.Social
{
	/// <summary>
	/// dravivioUserSocialConnectionType helper enum
	/// </summary>
	/// <exclude/>
	public enum dravivioUserSocialConnectionType
	{
		/// <summary>
		/// Implicit values 0-8 follow declaration order, and appending keeps existing values.
		/// </summary>
		Facebook,
		Twitter,
		MapMyRide,
		Strava,
		Email,
		RunKeeper,
		TrainingPeaks,
		RideWithGPS,
		Selfloops
	}
}
