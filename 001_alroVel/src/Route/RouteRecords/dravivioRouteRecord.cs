using alroVel.User;

namespace alroVel.Route.RouteRecords
{
	/// <summary>
	/// A rider's best ride of a whole route, which a virtual partner can ride again.
	/// </summary>
	public class dravivioRouteRecord
	{
		public int UserID { get; set; }
		public string UserName { get; set; }
		public string UserCountryCode { get; set; }
		public string UserAvatarURL { get; set; }
		public dravivioUser.dravivioUserGender UserGender { get; set; }

		/// <summary>
		/// The ride's activity.
		/// </summary>
		public int ActivityID { get; set; }

		/// <summary>
		/// m/s.
		/// </summary>
		public float AverageSpeed { get; set; }
	}
}
