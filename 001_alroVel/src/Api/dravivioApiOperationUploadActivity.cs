/*
 * Builds the upload request body from an activity and its statistics, and reads back the backend's
 * id from the "workoutid" field. The RequestBody getter assembles a new JSON object on every read.
 * It uses the private helpers to convert speed values, name power peaks, and build the zone and
 * total entries. The time series are serialised compactly, compressed and base64-encoded into one
 * string field.
 */
using System;
using System.Globalization;
using System.Linq;
using alroVel.Activity;
using alroVel.Activity.Statistic;
using alroVel.IO;
using alroVel.User;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// Sends an activity to the backend in the form in which the backend sends it back
	/// (dravivioActivityFactory.ParseActivityFromApiResult): speed in km/h, the time series as
	/// base64 of compressed JSON. The result is the activity's id there.
	/// </summary>
	public class dravivioApiOperationUploadActivity : dravivioApiOperation<int>
	{
		/// <summary>
		/// Read only when RequestBody is built, so the body reflects the activity as it is at that
		/// moment.
		/// </summary>
		private readonly dravivioActivity activity;

		public dravivioApiOperationUploadActivity( dravivioUser user, dravivioActivity activity )
			: base( user )
		{
			this.activity = activity;
		}

		protected override string MethodUri => "/activity/upload";

		protected override JToken RequestBody
		{
			get
			{
				// The statistic must be non-null: its AttributesStatistics, PowerPeaks and
				// PowerSurges are dereferenced without checks.
				dravivioActivityStatistic statistic = activity.Statistic;
				// Each series becomes {meta, data}, and its values pass through ToApi, so speed
				// series go out in km/h like the speed aggregates.
				JArray timeseries = new JArray( activity.Timeseries.Select( ts => new JObject
				{
					[ "meta" ] = new JObject { [ "atributeid" ] = ts.AttributeId, [ "interval" ] = ts.Interval },
					[ "data" ] = new JArray( ts.Values.Select( v => ToApi( ts.Attribute, v ) ) ),
				} ) );
				// starttime uses the "s" pattern yyyy-MM-ddTHH:mm:ss with no offset. Surge entries
				// pair PowerSurges[i] with SurgeLevels[i], so there can be no more surge counts
				// than levels. Zones drops null statistics, leaving zero to two entries. Peak
				// values are rounded and sent as text such as "250 W".
				return new JObject
				{
					[ "sportid" ] = activity.SportId,
					[ "virtualrouteid" ] = activity.VirtualRouteId,
					[ "intervalid" ] = activity.IntervalId,
					[ "onlineraceid" ] = activity.NetRaceID,
					[ "starttime" ] = activity.StartTime.ToString( "s", CultureInfo.InvariantCulture ),
					[ "duration" ] = activity.AnyDuration.TotalSeconds,
					[ "distance" ] = activity.Distance,
					[ "devicetype" ] = activity.DeviceType,
					[ "currentweight" ] = activity.UserWeight,
					[ "currentftp" ] = activity.UserFtp,
					[ "title" ] = activity.ActivityName,
					[ "raceMode" ] = activity.RaceRecord,
					[ "activitysourcetype" ] = (int)activity.TrainingType,
					[ "laps" ] = new JArray( activity.Laps.Select( l => new JObject { [ "starttime" ] = l.StartTime, [ "endtime" ] = l.EndTime, [ "laptitle" ] = l.Name } ) ),
					[ "aggregates" ] = new JArray( statistic.AttributesStatistics.Values.Select( s => new JObject
					{
						[ "aggregateid" ] = (int)s.Attribute,
						[ "min" ] = ToApi( s.Attribute, s.Min ),
						[ "max" ] = ToApi( s.Attribute, s.Max ),
						[ "avg" ] = ToApi( s.Attribute, s.Avg ),
					} ) ),
					[ "peakPower" ] = new JArray( statistic.PowerPeaks.Select( p => new JObject { [ PeakName( p.Interval ) ] = Math.Round( p.PeakValue ) + " W" } ) ),
					[ "surge" ] = new JArray( statistic.PowerSurges.Select( ( s, i ) => new JObject { [ dravivioActivityStatistic.SurgeLevels[ i ] + "% FTP" ] = s.SurgesCount } ) ),
					[ "zones" ] = new JArray( new[] { Zones( "watt", statistic.PowerZonesStatistic ), Zones( "bpm", statistic.HeartRateZonesStatistic ) }.Where( z => z != null ) ),
					[ "timeseries" ] = dravivioEncoder.ToBase64CompressedString( timeseries.ToString( Formatting.None ) ),
					// 52 = work in kJ, 53 = NP, 54 = coasting seconds, 55 = coasting fraction, 56 = TSS, 57 = IF
					[ "totals" ] = new JArray( Total( 52, Math.Round( statistic.Work ) ), Total( 53, statistic.NormalizedPower ), Total( 54, statistic.ZeroWatsTime.TotalSeconds ),
						Total( 55, statistic.ZeroWatsPercent / 100 ), Total( 56, statistic.TSS ), Total( 57, statistic.IF ) ),
					[ "devices" ] = activity.ActivityStatistic == null ? null : JToken.FromObject( activity.ActivityStatistic ),
				};
			}
		}

		protected override int ParseResult( JObject json )
		{
			return dravivioJsonConvertor.GetInt( json, "workoutid" );
		}

		/// <summary>
		/// The backend's speed is km/h.
		/// </summary>
		private static float ToApi( dravivioAttribute attribute, float value )
		{
			// For example, 10 m/s becomes 36 km/h; every other attribute passes through unchanged.
			return attribute == dravivioAttribute.Speed ? value * 3.6f : value;
		}

		/// <summary>
		/// "5 second PP" … "60 minute PP".
		/// </summary>
		private static string PeakName( TimeSpan interval )
		{
			// Under a minute uses seconds, otherwise minutes, which may be fractional: 5 s gives
			// "5 second PP", 300 s gives "5 minute PP", 90 s gives "1.5 minute PP".
			return interval.TotalSeconds < 60 ? $"{interval.TotalSeconds} second PP" : $"{interval.TotalMinutes} minute PP";
		}

		private static JObject Zones( string zoneId, dravivioActivityZoneStatistic zones )
		{
			// Returning null for missing statistics lets the caller filter the entry out; each
			// time-in-zone value becomes {"time": t}, in zone order.
			return zones == null ? null : new JObject { [ "zoneid" ] = zoneId, [ "profiles" ] = new JArray( zones.TimeInZones.Select( t => new JObject { [ "time" ] = t } ) ) };
		}

		private static JObject Total( int id, double value )
		{
			return new JObject { [ "totalid" ] = id, [ "value" ] = value };
		}
	}
}
