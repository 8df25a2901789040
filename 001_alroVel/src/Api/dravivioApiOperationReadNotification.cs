/*
 * Marks one notification read by sending its id in the body {"id": …}; the operation has no typed
 * result, so nothing is parsed from the reply.
 */
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// Marks the user's notification read on the backend.
	/// </summary>
	public class dravivioApiOperationReadNotification : dravivioApiOperation
	{
		private readonly int notificationId;

		public dravivioApiOperationReadNotification( dravivioUser user, int notificationId )
			: base( user )
		{
			this.notificationId = notificationId;
		}

		protected override string MethodUri => "/notification/read";

		protected override JToken RequestBody => new JObject { [ "id" ] = notificationId };
	}
}
