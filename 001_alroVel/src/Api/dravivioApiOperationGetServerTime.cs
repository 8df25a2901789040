/*
 * Reads the server's clock as a Unix timestamp and shifts it forward by half the measured round
 * trip.
 */
using alroVel.Api;
using alroVel.User;
using Newtonsoft.Json.Linq;
using System;

namespace alroVel.Api
{
	/// <summary>
	/// get the server time
	/// </summary>
	public class dravivioApiOperationGetServerTime : dravivioApiOperation<DateTime>
	{
		public dravivioApiOperationGetServerTime( dravivioUser loggedUser )
			: base( loggedUser )
		{
		}

		protected override string MethodUri => "/utility/servertime";

		protected override DateTime ParseResult( JToken json )
		{
			if ( dravivioJsonConvertor.GetValue( json ) == null )
				throw new ApplicationException( "no servertime returned" );

			// Start sets ElapsedTime before ParseResult runs, so a 200 ms round trip adds 100 ms.
			return DateTimeHelper.FromUnixTimestamp( dravivioJsonConvertor.GetDouble( json, null ) ) + TimeSpan.FromTicks( ElapsedTime.Ticks / 2 );
		}
	}
}
