namespace alroVel.User.Social
{
	/// <summary>
	/// dravivioUserSocialConnectionPhase helper enum
	/// </summary>
	/// <exclude/>
	public enum dravivioUserSocialConnectionPhase
	{
		/// <summary>
		/// None is 0, the value of an unassigned field.
		/// </summary>
		None,
		Initialization,
		WebPhase,
		Connecting,
		DisConnecting
	}
}
