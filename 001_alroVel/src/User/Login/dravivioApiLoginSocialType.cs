namespace alroVel.User.Login
{
	/// <summary>
	/// dravivioApiLoginSocialType helper enum
	/// </summary>
	/// <exclude/>
	public enum dravivioApiLoginSocialType
	{
		/// <summary>
		/// Implicit values 0, 1 and 2 follow declaration order, and reordering changes them.
		/// </summary>
		Facebook,
		Twitter,
		MapMyRide
	}
}
