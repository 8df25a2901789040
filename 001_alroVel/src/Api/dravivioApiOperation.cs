using alroVel.User;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

namespace alroVel.Api
{
	/// <summary>
	/// a disconnect required message
	/// </summary>
	public class dravivioApiDisconnectedException : dravivioApiException
	{
		/// <summary>
		/// Raised when the server signals that the client must disconnect, as opposed to a plain
		/// API error.
		/// </summary>
		public dravivioApiDisconnectedException( dravivioError error ) : base( error )
		{ }
	}

	public class dravivioApiException : alroVelException
	{
		public dravivioApiException( dravivioError error ) : base( error )
		{ }

		public dravivioApiException( string message ) : base( new dravivioError( message ) )
		{ }
	}

	/// <summary>
	/// Separates a not-found response so callers can treat missing resources apart from other
	/// failures.
	/// </summary>
	public class dravivioApiNotFoundException : dravivioApiException
	{
		public dravivioApiNotFoundException( dravivioError error ) : base( error )
		{ }
	}

	/// <summary>
	/// Message carrying the user whose OAuth authentication failed.
	/// </summary>
	public class dravivioApiOAuthFailedMessage
	{
		public dravivioUser User { get; private set; }

		public dravivioApiOAuthFailedMessage( dravivioUser user )
		{
			User = user;
		}
	}
}
