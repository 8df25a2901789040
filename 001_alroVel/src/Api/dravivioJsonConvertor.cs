/*
 * Static helpers that read typed values out of Newtonsoft JSON tokens, format values for query
 * strings in the invariant culture, parse lists and dates, and load JSON text. Every Get method
 * goes through GetValue, so a missing key, a JSON null, or a token that is not a plain value gives
 * the caller's default. Values that are present are converted with Convert and throw on text that
 * does not convert.
 */
using alroVel;
using alroVel.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;

namespace alroVel.Api
{
	//---------------------------------------------------------------------------------------

	public static class dravivioJsonConvertor
	{
		static public object GetValue( JToken json, string key )
		{
			// A null key reads the token itself, so a single-value answer such as a bare number
			// can be read with the same Get methods.
			if ( key != null )
				json = json?[ key ];

			if ( json == null )
				return null;

			return GetValue( json );
		}

		static public object GetValue( JToken json )
		{
			// Objects and arrays are not JValue, so they give null just like a missing key.
			return ( json as JValue )?.Value;
		}

		//----------------------------------------------------------

		static public string Format( object value )
		{
			// The invariant culture fixes the decimal separator, so 1.5 is formatted as "1.5" and
			// never as "1,5".
			return ( Convert.ToString( value, CultureInfo.InvariantCulture ) );
		}

		static public string FormatArray<T>( IEnumerable<T> values )
		{
			if ( values == null )
				return null;

			// Values 1, 2 and 3 give "[1,2,3]"; an empty sequence gives "[]".
			string content = string.Join( ",", values.Select( v => Format( v ) ) );
			return $"[{content}]";
		}

		//----------------------------------------------------------

		static public string GetString( JToken json, string key, string defVal = null )
		{
			// A missing key or null value gives defVal.
			return GetValue( json, key ).ToStringInvariant() ?? defVal;
		}

		//---

		static public int ParseInt( object value )
		{
			return Convert.ToInt32( value, CultureInfo.InvariantCulture );
		}

		static public int ParseInt( string value, int fromBase )
		{
			// Convert accepts only base 2, 8, 10 or 16; "ff" with base 16 gives 255.
			return Convert.ToInt32( value, fromBase );
		}

		static public int GetInt( JToken json, string key, int defVal = 0 )
		{
			object value = GetValue( json, key );
			if ( value == null )
				return defVal;

			// A string value such as "12" converts too, but non-numeric text throws
			// FormatException instead of falling back to defVal.
			return ParseInt( value );
		}

		//---

		static public long ParseLong( object value )
		{
			return Convert.ToInt64( value, CultureInfo.InvariantCulture );
		}

		static public long GetLong( JToken json, string key, long defVal = 0 )
		{
			object value = GetValue( json, key );
			if ( value == null )
				return defVal;

			return ParseLong( value );
		}

		//---

		static public float ParseFloat( object value )
		{
			return Convert.ToSingle( value, CultureInfo.InvariantCulture );
		}

		static public float GetFloat( JToken json, string key, float defVal = 0f )
		{
			object value = GetValue( json, key );
			if ( value == null )
				return defVal;

			return ParseFloat( value );
		}

		//---

		static public double ParseDouble( object value )
		{
			return Convert.ToDouble( value, CultureInfo.InvariantCulture );
		}

		static public double GetDouble( JToken json, string key, double defVal = 0 )
		{
			object value = GetValue( json, key );
			if ( value == null )
				return defVal;

			return ParseDouble( value );
		}

		//---

		static public bool ParseBool( object value )
		{
			// The strings "true" and "false" parse in any case, and a numeric value is true when
			// it is non-zero.
			return Convert.ToBoolean( value );
		}

		static public bool? GetBoolOrNull( JToken json, string key, bool? defVal = null )
		{
			object value = GetValue( json, key );
			if ( value == null )
				return defVal;

			return ParseBool( value );
		}

		static public bool GetBool( JToken json, string key, bool defVal = false )
		{
			object value = GetValue( json, key );
			if ( value == null )
				return defVal;

			return ParseBool( value );
		}

		//---

		static private JToken GetJsonDateTime( JToken jsonVal )
		{
			JObject jsonObj = jsonVal as JObject;
			// An object holding its value under "date" is unwrapped, so both a bare date string
			// and such an object are accepted.
			if ( jsonObj != null )
				jsonVal = jsonObj[ "date" ];
			return jsonVal;
		}

		static public DateTime GetDateTime( JObject json, string key, DateTime defVal = default( DateTime ), bool utcHack = true )
		{
			JToken val = json?[ key ];
			val = GetJsonDateTime( val );
			object value = GetValue( val );
			if ( value == null )
				return defVal;

			return ParseDateTime( value, utcHack );
		}

		static public DateTime GetDateTimeLocal( JObject json, string key )
		{
			return GetDateTime( json, key, utcHack: false );
		}

		static public DateTime GetDate( JObject json, string key )
		{
			return GetDateTime( json, key, utcHack: false );
		}

		public static DateTime ParseDateTime( object value, bool utcHack = true )
		{
			if ( value is DateTime time )
			{
				// from SQLite, this DateTime is assumed to be UTC, but without the UTC flag set
				if ( utcHack )
				{
					time = time.ToLocalTime(); // see http://msdn.microsoft.com/en-us/library/system.datetime.kind.aspx in the section Your application uses date and time data that is known to be Coordinated Universal Time (UTC)
				}
				return time;
			}

			// checks for server datetime which doesn't have Z as indication for UTC
			if ( utcHack && value is string str && !string.IsNullOrEmpty( str ) && !str.EndsWith( "Z" ) )
			{
				// A timestamp string without a trailing "Z" is marked as UTC here, so Convert
				// returns it in local time; GetDateTimeLocal and GetDate skip this step and parse
				// the text as written.
				value = str + "Z";
			}

			return Convert.ToDateTime( value, CultureInfo.InvariantCulture );
		}

		//---

		static public List<T> ParseList<J, T>( JArray jsonArray, Func<J, T> parseFunc ) where J : JToken
		{
			// A null array gives an empty list rather than null.
			int count = jsonArray == null ? 0 : jsonArray.Count;

			List<T> rv = new List<T>( count );
			if ( count <= 0 )
				return rv;

			foreach ( JToken token in jsonArray )
			{
				// Each token is cast to J, so a non-object element in a list parsed with a
				// Func<JObject, T> throws InvalidCastException.
				J json = (J)token;
				T elem = parseFunc( json );
				// Elements for which parseFunc returns null are dropped, so the list can be
				// shorter than the array.
				if ( elem != null )
					rv.Add( elem );
			}

			return rv;
		}

		//---

		static public List<T> ParseList<T>( JArray jsonArray, Func<JObject, T> parseFunc )
		{
			return ParseList<JObject, T>( jsonArray, parseFunc );
		}

		static public List<T> ParseListToken<T>( JArray jsonArray, Func<JToken, T> parseFunc )
		{
			return ParseList<JToken, T>( jsonArray, parseFunc );
		}

		/// <summary>
		/// parse a JSON dictionary into a list ignoring the property names
		/// </summary>
		static public List<T> ParseDictLikeList<T>( JObject json, Func<JObject, T> parseFunc )
		{
			return ParseList( json == null ? null : new JArray( json.Values<JProperty>().Select( p => p.Value ) ), parseFunc );
		}

		//---

		static public JToken ParseJson( string text )
		{
			if ( text == null )
				return null;
			// Only a null string gives null; malformed text throws from JToken.Load.
			return ParseJsonFromReader( new StringReader( text ) );
		}

		static public JToken ParseJsonFromReader( TextReader reader )
		{
			if ( reader == null )
				return null;

			using ( JsonTextReader jsonReader = new JsonTextReader( reader ) )
			{
				jsonReader.DateParseHandling = DateParseHandling.None; // return DateTime values as string to avoid conversion to local time
				return JToken.Load( jsonReader );
			}
		}

		static public JToken ParseJsonFromReaderFile( string file )
		{
			if ( !File.Exists( file ) )
				return null;

			using ( TextReader reader = new StreamReader( file ) )
			{
				return ParseJsonFromReader( reader );
			}
		}

		static public JToken ParseEncodedJson( string text )
		{
			if ( text == null )
				return null;

			// The text goes through dravivioEncoder.FromBase64CompressedString and is then parsed
			// like any other JSON text.
			return ParseJson( dravivioEncoder.FromBase64CompressedString( text ) );
		}
	}
}
