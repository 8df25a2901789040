using alroVel;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;

namespace alroVel.Api
{
	public class dravivioApiOAuthBase
	{
		/// <summary>
		/// Name/value pair added to an API query; the value is expected to be formatted already,
		/// e.g. with dravivioJsonConvertor.Format.
		/// </summary>
		public class QueryParameter
		{
			private string name;
			private string value;

			public QueryParameter( string name, string value )
			{
				this.name = name;
				this.value = value;
			}

			public string Name
			{
				get { return name; }
			}

			public string Value
			{
				get { return value; }
			}
		}
	}
}
