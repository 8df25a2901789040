namespace alroVel.User
{
	/// <summary>
	/// A user of the program.
	/// </summary>
	public class dravivioUser
	{
		/// <summary>
		/// The session the backend gave at sign-in; the API operations send it with each request.
		/// </summary>
		public string Session { get; set; }
	}
}
