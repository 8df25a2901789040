/*
 * Sends the find request, serialized by Json.NET, to /route/find and reads the reply as an array
 * of route overviews.
 */
using alroVel.Route;
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The overviews of the backend's routes that match the request.
	/// </summary>
	public class dravivioApiOperationFindRoute : dravivioApiOperation<dravivioRouteOverview[]>
	{
		private readonly dravivioRouteManagerFindRequest request;

		public dravivioApiOperationFindRoute( dravivioUser user, dravivioRouteManagerFindRequest request )
			: base( user )
		{
			this.request = request;
		}

		protected override string MethodUri => "/route/find";

		/// <summary>
		/// The body's property names follow the request class's serialization settings.
		/// </summary>
		protected override JToken RequestBody => JObject.FromObject( request );

		protected override dravivioRouteOverview[] ParseResult( JToken json )
		{
			return json.ToObject<dravivioRouteOverview[]>();
		}
	}
}
