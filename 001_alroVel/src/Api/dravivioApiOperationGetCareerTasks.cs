using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The user's career tasks with the user's progress.
	/// </summary>
	public class dravivioApiOperationGetCareerTasks : dravivioApiOperation<dravivioUserCareerTask[]>
	{
		public dravivioApiOperationGetCareerTasks( dravivioUser user )
			: base( user )
		{ }

		protected override string MethodUri => "/user/career";

		protected override dravivioUserCareerTask[] ParseResult( JToken json )
		{
			return json.ToObject<dravivioUserCareerTask[]>();
		}
	}
}
