/*
 * Posts the route id, rating and comment from the constructor to /route/comment as a JSON body;
 * the operation has no result type, so nothing is parsed from the reply.
 */
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The user's rating and comment of a route.
	/// </summary>
	public class dravivioApiOperationAddRouteComment : dravivioApiOperation
	{
		private readonly int routeId;
		private readonly int rating;
		private readonly string comment;

		public dravivioApiOperationAddRouteComment( dravivioUser user, int routeId, int rating, string comment )
			: base( user )
		{
			this.routeId = routeId;
			this.rating = rating;
			this.comment = comment;
		}

		protected override string MethodUri => "/route/comment";

		protected override JToken RequestBody => new JObject { [ "routeid" ] = routeId, [ "rating" ] = rating, [ "comment" ] = comment };
	}
}
