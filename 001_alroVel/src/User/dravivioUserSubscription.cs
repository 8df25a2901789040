namespace alroVel.User
{
	/// <summary>
	/// The user's subscription as the backend reports it.
	/// </summary>
	public class dravivioUserSubscription
	{
		/// <summary>
		/// Free access only (nothing paid): rides are time-limited and races closed.
		/// </summary>
		public bool IsFreeAccess { get; set; } = true;
	}
}
