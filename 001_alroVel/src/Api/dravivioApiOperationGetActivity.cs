using alroVel.Activity;
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The whole activity with that id (of any user), read with the zones of the user who asks.
	/// </summary>
	public class dravivioApiOperationGetActivity : dravivioApiOperation<dravivioActivity>
	{
		private readonly dravivioUser user;
		private readonly int activityId;

		public dravivioApiOperationGetActivity( dravivioUser user, int activityId )
			: base( user )
		{
			this.user = user;
			this.activityId = activityId;
		}

		protected override string MethodUri => "/activity/detail";

		protected override void SetUpParameters()
		{
			parameters.Add( new QueryParameter( "workoutid", dravivioJsonConvertor.Format( activityId ) ) );
		}

		protected override dravivioActivity ParseResult( JObject json )
		{
			return dravivioActivityFactory.ParseActivityFromApiResult( json, user );
		}
	}
}
