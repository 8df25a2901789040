/*
 * Polls the backend's "/async/state" for one server-side process by id and turns the JSON into
 * dravivioAsyncStateData. Parsing checks that the returned id matches the requested one; a
 * mismatch throws, and Start catches it and reports a failed call. An unrecognised state string is
 * logged and leaves State at its default.
 */
using System;
using System.Net.Http;
using System.Linq;
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// exceptions thrown from server
	/// </summary>
	public class InvalidApiResponseException : Exception
	{
		public InvalidApiResponseException() : base() { }
		public InvalidApiResponseException( String message ) : base( message ) { }
		public InvalidApiResponseException( String message, Exception innerException ) : base( message, innerException ) { }
	}

	/// <summary>
	/// returned by the api/async/state
	/// valid fields depend on Completed value
	/// </summary>
	public class dravivioAsyncStateData
	{
		public string Id { get; set; }
		public dravivioApiAsyncState State { get; set; }

		public string StateDetail { get; set; }

		public JToken Result { get; set; }

		public bool Completed { get; set; }
	}

	/// <summary>
	/// wait for the async state
	/// </summary>
	public class dravivioApiOperationGetAsyncState : dravivioApiOperation<dravivioAsyncStateData>
	{
		string Id { get; set; }

		public dravivioApiOperationGetAsyncState( dravivioUser loggedUser, string id )
			: base( loggedUser )
		{
			// Whitespace-only ids are rejected too, so the query always carries a non-blank
			// processid.
			if ( string.IsNullOrWhiteSpace( id ) )
				throw new ArgumentNullException( "id" );
			Id = id;
		}

		protected override string MethodUri => "/async/state";

		//-----------------------------

		protected override void SetUpParameters()
		{
			parameters.Add( new QueryParameter( "processid", dravivioJsonConvertor.Format( Id ) ) );
		}

		protected override dravivioAsyncStateData ParseResult( JObject json )
		{
			dravivioAsyncStateData jobState = new dravivioAsyncStateData();
			jobState.Id = dravivioJsonConvertor.GetString( json, "id" );
			// An answer without an id gives a null Result while the call still counts as a
			// success, so callers must check Result for null.
			if ( string.IsNullOrEmpty( jobState.Id ) )
			{
				var logger = dravivioLogger.GetLogger( this );
				logger.Error( $"API operation /async/state returned no result for {Id}" );
				return null;
			}

			if ( jobState.Id != Id )
				throw new InvalidOperationException( "wrong id returned" );

			string state = dravivioJsonConvertor.GetString( json, "state" );
			try
			{
				// Matching ignores case, so a state in any case finds its member; a missing state
				// makes Enum.Parse throw ArgumentNullException, which is caught below like any
				// parse failure.
				jobState.State = (dravivioApiAsyncState)Enum.Parse( typeof( dravivioApiAsyncState ), state, ignoreCase: true );
			}
			catch ( SystemException e )
			{
				dravivioLogger.GetLogger( this ).Error( "Parsing dravivioApiAsyncState", e );
			}

			jobState.StateDetail = dravivioJsonConvertor.GetString( json, "stateDetail" );
			// Kept as the raw, unparsed token.
			jobState.Result = json[ "result" ];
			jobState.Completed = dravivioJsonConvertor.GetBool( json, "completed" );
			return jobState;
		}
	}
}
