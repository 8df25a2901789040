using alroVel.User;

namespace alroVel.Api
{
	/// <summary>
	/// The profile of the user whose session the operation sends.
	/// </summary>
	public class dravivioApiOperationGetUser : dravivioApiOperation<dravivioUser>
	{
		public dravivioApiOperationGetUser( dravivioUser user )
			: base( user )
		{ }

		protected override string MethodUri => "/user/profile";
	}
}
