using alroVel.Route;
using alroVel.User;

namespace alroVel.Api
{
	/// <summary>
	/// The whole route with that id, with the riders' times at its splits.
	/// </summary>
	public class dravivioApiOperationGetRoute : dravivioApiOperation<dravivioRoute>
	{
		private readonly int routeId;

		public dravivioApiOperationGetRoute( dravivioUser user, int routeId )
			: base( user )
		{
			this.routeId = routeId;
		}

		protected override string MethodUri => "/route/detail";

		protected override void SetUpParameters()
		{
			parameters.Add( new QueryParameter( "routeid", dravivioJsonConvertor.Format( routeId ) ) );
		}
	}
}
