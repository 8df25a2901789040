using System.Linq;
using alroVel.Notification;
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The user's notifications, each with its read mark on the backend.
	/// </summary>
	public class dravivioApiOperationGetNotifications : dravivioApiOperation<dravivioNotification[]>
	{
		public dravivioApiOperationGetNotifications( dravivioUser user )
			: base( user )
		{ }

		protected override string MethodUri => "/notification/find";

		protected override dravivioNotification[] ParseResult( JToken json )
		{
			return ( (JArray)json ).Select( item =>
			{
				dravivioNotification notification = item.ToObject<dravivioNotification>();
				// Sent as UTC.
				notification.Created = dravivioJsonConvertor.GetDateTime( (JObject)item, "created" );
				return notification;
			} ).ToArray();
		}
	}
}
