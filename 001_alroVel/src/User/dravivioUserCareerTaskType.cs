namespace alroVel.User
{
	/// <summary>
	/// What a career task asks for; the task's Value is its target (a route's or workout's id, km,
	/// m of climbing).
	/// </summary>
	public enum dravivioUserCareerTaskType
	{
		FtpTest,
		Route,
		Workout,
		/// <summary>
		/// Km in one ride.
		/// </summary>
		ChallengeDistance,
		/// <summary>
		/// Km in all rides.
		/// </summary>
		ChallengeDistanceTotal,
		/// <summary>
		/// M of climbing in one ride.
		/// </summary>
		ChallengePower
	}
}
