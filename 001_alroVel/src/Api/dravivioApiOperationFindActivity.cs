/*
 * Asks /activity/find for the user's activity summaries and builds one activity info from each
 * element of the returned JSON array.
 */
using System.Linq;
using alroVel.Activity;
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The summaries of the user's activities that the backend keeps.
	/// </summary>
	public class dravivioApiOperationFindActivity : dravivioApiOperation<dravivioActivityInfo[]>
	{
		public dravivioApiOperationFindActivity( dravivioUser user )
			: base( user )
		{ }

		protected override string MethodUri => "/activity/find";

		protected override dravivioActivityInfo[] ParseResult( JToken json )
		{
			// A response that is not an array, or an element that is not an object, makes a cast
			// throw; an empty array gives an empty result.
			return ( (JArray)json ).Select( item => dravivioActivityFactory.CreateActivityInfoFromApiResult( (JObject)item ) ).ToArray();
		}
	}
}
