/*
 * Requests the user's challenges and turns the backend's array into challenge objects, replacing
 * each one's Start and End with the values dravivioJsonConvertor.GetDateTime reads from the same
 * item.
 */
using System.Linq;
using alroVel.Challenge;
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The user's challenges with the user's progress.
	/// </summary>
	public class dravivioApiOperationGetChallenges : dravivioApiOperation<dravivioChallenge[]>
	{
		public dravivioApiOperationGetChallenges( dravivioUser user )
			: base( user )
		{ }

		protected override string MethodUri => "/challenge/find";

		protected override dravivioChallenge[] ParseResult( JToken json )
		{
			// A reply that is not a JSON array fails this cast with an InvalidCastException.
			return ( (JArray)json ).Select( item =>
			{
				dravivioChallenge challenge = item.ToObject<dravivioChallenge>();
				// Sent as UTC.
				challenge.Start = dravivioJsonConvertor.GetDateTime( (JObject)item, "start" );
				challenge.End = dravivioJsonConvertor.GetDateTime( (JObject)item, "end" );
				return challenge;
			} ).ToArray();
		}
	}
}
