using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// Signs in with a user name and password; the result is the user's profile with the session
	/// the backend gave.
	/// </summary>
	public class dravivioApiOperationLogin : dravivioApiOperation<dravivioUser>
	{
		private readonly string userName;
		private readonly string password;

		public dravivioApiOperationLogin( string userName, string password )
			: base( null )
		{
			this.userName = userName;
			this.password = password;
		}

		protected override string MethodUri => "/user/login";

		protected override JToken RequestBody => new JObject { [ "username" ] = userName, [ "password" ] = password };

		protected override dravivioUser ParseResult( JObject json )
		{
			dravivioUser user = json[ "user" ].ToObject<dravivioUser>();
			user.Session = dravivioJsonConvertor.GetString( json, "session" );
			return user;
		}
	}
}
