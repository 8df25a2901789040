namespace alroVel.User
{
	/// <summary>
	/// dravivioSocialAuthenticationStatusType helper enum
	/// </summary>
	/// <exclude/>
	public enum SocialAuthenticationStatusType
	{
		/// <summary>
		/// None is 0, the value of an unassigned field.
		/// </summary>
		None, 
		Initialization, 
		WebAuthentication,
		Authentication,
		SignUpUpdate,
		SignUpActivation
	}
}
