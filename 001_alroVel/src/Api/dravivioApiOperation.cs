using alroVel.User;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using alroVel.Downloader;
using Newtonsoft.Json;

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

	/// <summary>
	/// One call of the backend: a GET of ServerUrl + MethodUri with the parameters as the query
	/// (a POST when RequestBody is set), whose JSON answer sets Success and the result. A failed
	/// call answers a non-2xx status with {"error": text}, plus "disconnect": true when the client
	/// must disconnect. Start never throws; ThrowExceptionIfError raises the failure.
	/// </summary>
	public abstract class dravivioApiOperation : dravivioApiOAuthBase
	{
		private readonly dravivioUser owner;
		private HttpStatusCode? statusCode;
		private bool disconnect;

		protected IList<QueryParameter> parameters = new List<QueryParameter>();

		protected dravivioApiOperation( dravivioUser owner )
		{
			this.owner = owner;
		}

		/// <summary>
		/// Raised when the call has finished, successfully or not.
		/// </summary>
		public event GenericValueAction<dravivioApiOperation> onFinish;

		public bool Success { get; private set; }

		/// <summary>
		/// The error of a failed call: the server's text, or the reason the call failed.
		/// </summary>
		public dravivioError Error { get; private set; }

		/// <summary>
		/// The round trip, from sending the request to reading the whole answer.
		/// </summary>
		public TimeSpan ElapsedTime { get; private set; }

		/// <summary>
		/// Path of the operation on the server, starting with "/".
		/// </summary>
		protected abstract string MethodUri { get; }

		/// <summary>
		/// JSON sent by POST; null (the default) sends a GET.
		/// </summary>
		protected virtual JToken RequestBody => null;

		protected virtual void SetUpParameters()
		{ }

		/// <summary>
		/// Takes the answer of a successful call; an operation without a result ignores it.
		/// </summary>
		protected virtual void SetResult( JToken json )
		{ }

		/// <summary>
		/// Sends the call and raises onFinish. Its continuations don't return to the caller's
		/// context, so it may be waited on synchronously.
		/// </summary>
		public async Task Start()
		{
			Stopwatch watch = Stopwatch.StartNew();
			try
			{
				SetUpParameters();
				using ( HttpRequestMessage request = CreateRequest() )
				using ( HttpResponseMessage response = await DownloaderAsync.HttpClient.SendAsync( request ).ConfigureAwait( false ) )
				{
					string text = await response.Content.ReadAsStringAsync().ConfigureAwait( false );
					ElapsedTime = watch.Elapsed;
					statusCode = response.StatusCode;
					JToken json = dravivioJsonConvertor.ParseJson( text );
					if ( response.IsSuccessStatusCode )
					{
						SetResult( json );
						Success = true;
					}
					else
					{
						Error = new dravivioError( dravivioJsonConvertor.GetString( json, "error" ) ?? response.ReasonPhrase );
						disconnect = dravivioJsonConvertor.GetBool( json, "disconnect" );
					}
				}
			}
			catch ( Exception e )
			{
				Error = new dravivioError( e.Message );
			}

			if ( !Success )
				dravivioLogger.GetLogger( this ).Warn( $"API operation {MethodUri} failed: {Error}" );
			onFinish?.Invoke( this );
		}

		private HttpRequestMessage CreateRequest()
		{
			string query = string.Join( "&", parameters.Select( p => Uri.EscapeDataString( p.Name ) + "=" + Uri.EscapeDataString( p.Value ?? "" ) ) );
			string url = dravivioApplicationBackendConfig.ServerUrl.TrimEnd( '/' ) + MethodUri + ( query.Length > 0 ? "?" + query : "" );

			JToken body = RequestBody;
			HttpRequestMessage request = new HttpRequestMessage( body == null ? HttpMethod.Get : HttpMethod.Post, url );
			if ( body != null )
				request.Content = new StringContent( body.ToString( Formatting.None ), Encoding.UTF8, "application/json" );
			if ( owner?.Session != null )
				request.Headers.Authorization = new AuthenticationHeaderValue( "Bearer", owner.Session );
			return request;
		}

		/// <summary>
		/// Throws the failure of the call: dravivioApiNotFoundException for a 404,
		/// dravivioApiDisconnectedException when the server asks to disconnect, else
		/// dravivioApiException; does nothing after a success.
		/// </summary>
		public void ThrowExceptionIfError()
		{
			if ( Success )
				return;
			if ( statusCode == HttpStatusCode.NotFound )
				throw new dravivioApiNotFoundException( Error );
			if ( disconnect )
				throw new dravivioApiDisconnectedException( Error );
			throw new dravivioApiException( Error );
		}
	}

	/// <summary>
	/// An operation whose answer is parsed into Result, by ParseResult(JToken) or, for a JSON
	/// object, ParseResult(JObject).
	/// </summary>
	public abstract class dravivioApiOperation<T> : dravivioApiOperation
	{
		protected dravivioApiOperation( dravivioUser owner ) : base( owner )
		{ }

		public T Result { get; private set; }

		protected override void SetResult( JToken json )
		{
			Result = ParseResult( json );
		}

		protected virtual T ParseResult( JToken json )
		{
			JObject obj = json as JObject;
			if ( obj == null )
				throw new InvalidApiResponseException( $"{MethodUri} did not return an object" );
			return ParseResult( obj );
		}

		protected virtual T ParseResult( JObject json )
		{
			return json.ToObject<T>();
		}
	}
}
