/*
 * Turns JSON from the dravivio API, or from AR training results, into activity summaries, full
 * activities and statistic objects. Both full-activity parsers start with
 * ParseCommonActivityProperties, which creates the activity with its laps and an empty statistic,
 * and then fill that statistic. The API path copies aggregates, peaks, surges, zone times and
 * totals straight from the JSON. The AR path loads pauses and timeseries and lets RecomputeAll
 * derive the figures. Every timeseries goes through ParseJsonTimeseries, which drops reserved or
 * empty series. Speed values read on the API path are divided by 3.6 wherever they are taken.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using alroVel.Activity.Statistic;
using alroVel.Api;
using alroVel.Device;
using alroVel.Training;
using alroVel.User;
using alroVel.Synchronization;

namespace alroVel.Activity
{
    /// <summary>
    /// Helper class for parsing dravivio Api results to dravivioActivity
    /// </summary>
    public static class dravivioActivityFactory
    {
        #region Constants
        // value that unity sets to timeseries on sensory for AR training where is missing valid value (f.e. leaked distance)
        const float ArTrainingInvalidValue = -99999.0f;
        #endregion

        #region Public static methods
        /// <summary>
        /// Create instance of dravivioActivityInfo from dravivio Api results.
        /// </summary>
        /// <param name="json">JSon object from dravivio api results.</param>
        /// <returns>Parsed object.</returns>
        public static dravivioActivityInfo CreateActivityInfoFromApiResult(JObject json)
        {
            // Builds the lightweight summary from scalar fields, aggregate averages and two
            // totals. Both "aggregates" and "totals" must be present as arrays, because they are
            // enumerated directly.
            dravivioActivityInfo result = new dravivioActivityInfo();

            result.Id = dravivioJsonConvertor.GetInt(json, "workoutid", 0);
            result.DurationPrecise = dravivioJsonConvertor.GetDouble(json, "duration", 0);
            result.Distance = dravivioJsonConvertor.GetFloat(json, "distance", 0);
            result.ActivityName = dravivioJsonConvertor.GetString(json, "title", null);
            result.StartTime = dravivioJsonConvertor.GetDateTimeLocal(json, "starttime");
            // Casting an int to an enum never throws, so an unknown source type becomes an unnamed
            // enum value rather than an error.
            result.TrainingType = (dravivioTrainingType)dravivioJsonConvertor.GetInt(json, "activitysourcetype", 0);

            // Only the average of each aggregate is used here; min and max are read only by the
            // full parser through CreateStatisticFromApiResult.
            foreach (JObject item in (JArray)json["aggregates"])
            {
                int id = dravivioJsonConvertor.GetInt(item, "aggregateid", 0);
                float avg = dravivioJsonConvertor.GetFloat(item, "avg", 0);

                SetAggregateValue(id, avg, result);
            }
            // Every total id other than 56 and 57 is ignored, and if an id repeats, the later
            // entry wins.
            foreach (JObject item in (JArray)json["totals"])
            {
                int id = dravivioJsonConvertor.GetInt(item, "totalid", 0);

                // 56 = TSS
                if (id == 56)
                    result.StatisticTSS = dravivioJsonConvertor.GetFloat(item, "value", 0);

                // 57 = IF
                if (id == 57)
                    result.StatisticIF = dravivioJsonConvertor.GetFloat(item, "value", 0);
            }

            return result;
        }
        /// <summary>
        /// Create event file from Api result. If it is FTP test evaluate if FTP was uptated.
        /// </summary>
        /// <param name="json">JSon object from dravivio api results.</param>
        /// <param name="user">User.</param>
        /// <returns>Parsed object.</returns>
        public static dravivioActivity ParseActivityFromApiResult(JObject json, dravivioUser user)
        {
            // This call must come first, because it creates the activity and the statistic object
            // that every step below writes into.
            dravivioActivity activity = ParseCommonActivityProperties(json, user);

            activity.State = dravivioActivityState.Finished;
            // The common parser sets no Id, so the workoutid read here is the only source of it.
            activity.Id = dravivioJsonConvertor.GetInt(json, "workoutid", 0);

            foreach (JToken item in (JArray)json["aggregates"])
            {
                var stat = CreateStatisticFromApiResult((JObject)item);
                // Each aggregate becomes one statistic keyed by its attribute, with speed already
                // rescaled by CreateStatisticFromApiResult.
                activity.Statistic.AttributesStatistics.Add(stat.Attribute, stat);
            }

            var peakPowerArray = (JArray)json["peakPower"];
            // The peak and surge helpers always return seven and four entries, filling with zeros
            // when the array has any other length. CreateFTPTestResult later relies on index 4 of
            // the peaks.
            activity.Statistic.PowerPeaks.AddRange(CreatePeakValuesFromApiResult(peakPowerArray));

            var surgeArray = (JArray)json["surge"];
            activity.Statistic.PowerSurges.AddRange(CreateSurgesFromApiResult(surgeArray));

            var zonesArray = (JArray)json["zones"];

            for (int i = 0; i < zonesArray.Count; i++)
            {
                string attributeName = dravivioJsonConvertor.GetString(zonesArray[i] as JObject, "zoneid", null);
                JArray timesArray = (JArray)((zonesArray[i] as JObject))["profiles"];

                // A zone entry whose id is "watt" fills the power zones, and any other id fills
                // the heart-rate zones.
                if (attributeName == "watt")
                {
                    // First throws if the user has no power zone settings, so the user passed in
                    // must carry them whenever the JSON contains power zones.
                    var userPowerSettings = user.ZonesSettings.First(z => z.Type == dravivioUserZonesSettings.dravivioUserZonesSettingsType.Power);
                    activity.Statistic.PowerZonesStatistic = new dravivioActivityZoneStatistic(userPowerSettings);

                    // Only the first five profiles are read: the array needs at least five
                    // entries, and any extra entries are ignored.
                    activity.Statistic.PowerZonesStatistic.TimeInZones[0] = dravivioJsonConvertor.GetInt(timesArray[0] as JObject, "time", 0);
                    activity.Statistic.PowerZonesStatistic.TimeInZones[1] = dravivioJsonConvertor.GetInt(timesArray[1] as JObject, "time", 0);
                    activity.Statistic.PowerZonesStatistic.TimeInZones[2] = dravivioJsonConvertor.GetInt(timesArray[2] as JObject, "time", 0);
                    activity.Statistic.PowerZonesStatistic.TimeInZones[3] = dravivioJsonConvertor.GetInt(timesArray[3] as JObject, "time", 0);
                    activity.Statistic.PowerZonesStatistic.TimeInZones[4] = dravivioJsonConvertor.GetInt(timesArray[4] as JObject, "time", 0);
                }
                else
                {
                    // This mirrors the power branch, with the user's heart-rate zone settings as
                    // the required source.
                    var userHRSettings = user.ZonesSettings.First(z => z.Type == dravivioUserZonesSettings.dravivioUserZonesSettingsType.HeartRate);
                    activity.Statistic.HeartRateZonesStatistic = new dravivioActivityZoneStatistic(userHRSettings);

                    activity.Statistic.HeartRateZonesStatistic.TimeInZones[0] = dravivioJsonConvertor.GetInt(timesArray[0] as JObject, "time", 0);
                    activity.Statistic.HeartRateZonesStatistic.TimeInZones[1] = dravivioJsonConvertor.GetInt(timesArray[1] as JObject, "time", 0);
                    activity.Statistic.HeartRateZonesStatistic.TimeInZones[2] = dravivioJsonConvertor.GetInt(timesArray[2] as JObject, "time", 0);
                    activity.Statistic.HeartRateZonesStatistic.TimeInZones[3] = dravivioJsonConvertor.GetInt(timesArray[3] as JObject, "time", 0);
                    activity.Statistic.HeartRateZonesStatistic.TimeInZones[4] = dravivioJsonConvertor.GetInt(timesArray[4] as JObject, "time", 0);
                }
            }

            // On this path the timeseries arrive as a string holding encoded JSON, unlike the
            // plain array on the AR path. ParseEncodedJson turns the string back into an array,
            // and each series is then parsed with fromUnity false.
            JArray encodedJson = (JArray)dravivioJsonConvertor.ParseEncodedJson(dravivioJsonConvertor.GetString(json, "timeseries", null));
            foreach (JObject item in encodedJson)
            {
                dravivioActivityTimeseries ts = ParseJsonTimeseries(item, false);
                // ParseJsonTimeseries returns null for reserved attribute ids and for empty
                // series, and these are left out.
                if (ts != null)
                    activity.Timeseries.Add(ts);
            }

            var totals = (JArray)json["totals"];
            // The common parser already stored these values on the activity itself; here the same
            // JSON values are copied onto the statistic.
            activity.Statistic.UserFTP = dravivioJsonConvertor.GetInt(json, "currentftp", 0);
            activity.Statistic.UserWeight = dravivioJsonConvertor.GetFloat(json, "currentweight", 0);
            // CountedTime is computed from the series just added, so this line must stay after the
            // timeseries loop.
            activity.Statistic.CountedTime = activity.TimeseriesDuration();

            // The normalize counter must exist before the totals loop, which writes the NP and
            // coasting values into it.
            activity.Statistic.PowerNormalizeCounter = new dravivioActivityNormalizeValue() { Attribute = dravivioAttribute.Power
        };

            // Each total id is matched on its own, and unknown ids are skipped. For example, Work
            // 250 becomes PowerSum 250000, coasting 90 becomes a 90-second TimeSpan, and a
            // coasting share of 0.15 becomes 15.
            foreach (JObject item in totals)
            {
                int id = dravivioJsonConvertor.GetInt(item, "totalid", 0);
                // 52 = Work
                if (id == 52)
                    activity.Statistic.PowerSum = dravivioJsonConvertor.GetInt(item, "value", 0) * 1000;
                // 53 = NP
                if (id == 53)
                    activity.Statistic.PowerNormalizeCounter.NormalizedValue = dravivioJsonConvertor.GetFloat(item, "value", 0);
                // 54 = Coasting
                if (id == 54)
                    activity.Statistic.PowerNormalizeCounter.ZeroValueTime = TimeSpan.FromSeconds(dravivioJsonConvertor.GetInt(item, "value", 0));
                // 55 = Coasting
                if (id == 55)
                    activity.Statistic.PowerNormalizeCounter.ZeroValueTimePercent = dravivioJsonConvertor.GetFloat(item, "value", 0) * 100;
            }

            // Only FTP tests get an FTPResult; for any other training type it is left unset.
            if (activity.TrainingType == dravivioTrainingType.FTPTest)
            {
                if (activity.Statistic?.PowerPeaks != null)
                {
                    activity.FTPResult = CreateFTPTestResult(activity, user);
                }
            }

            return activity;
        }
        /// <summary>
        /// Creates event results.
        /// </summary>
        /// <param name="json">Training results JSON.</param>
        /// <param name="user">User</param>
        /// <returns>Object with Ar training results.</returns>
        public static dravivioActivity ParseActivityFromAR(JObject json, dravivioUser user)
        {
            // Shares the common parsing with the API path, but marks the activity as an import and
            // derives its statistics instead of reading totals.
            dravivioActivity activity = ParseCommonActivityProperties(json, user);
            // Owner is assigned only on this path.
            activity.Owner = user;

            activity.State = dravivioActivityState.Import;
            // The "trainingPauses" array must be present; ParsePauses reads each of its entries.
            activity.Pauses = ParsePauses((JArray)json["trainingPauses"]);

            // Here the timeseries are a plain JSON array. They are parsed with fromUnity true, so
            // speed keeps its value and the invalid marker becomes NaN.
            foreach (JObject item in (JArray)json["timeseries"])
            {
                dravivioActivityTimeseries ts = ParseJsonTimeseries(item, true);
                if (ts != null)
                   activity.Timeseries.Add(ts);
            }

            // Runs last, so the activity it receives already carries its pauses and timeseries.
            activity.Statistic.RecomputeAll(activity);

            return activity;
        }
        /// <summary>
        /// Creates statistics from real sensers.
        /// </summary>
        /// <param name="user">User.</param>
        /// <param name="isAr">If AR training.</param>
        /// <returns>Activity statistics.</returns>
        public static dravivioActivity.dravivioStatistic CreateActivityStatistics(dravivioUser user, bool isAr)
        {
            // Describes the user's current hardware rather than parsing JSON: one sensor entry for
            // each device in the device manager, plus the trainer type id.
            dravivioActivity.dravivioStatistic result = new dravivioActivity.dravivioStatistic();

            result.IsAR = isAr;
            // Null-conditional access leaves TrainerType null when there is no trainer or when the
            // trainer has no type.
            result.TrainerType = user.DeviceManager.Trainer?.TrainerType?.Id;
            result.Sensors = new List<dravivioActivity.dravivioActivityStatisticDevice>();

            foreach (dravivioDevice item in user.DeviceManager.Devices)
            {
                dravivioActivity.dravivioActivityStatisticDevice device = new dravivioActivity.dravivioActivityStatisticDevice();
                device.Id = item.DeviceInfo.GetActivityStatisticID();
                device.DeviceName = item.DeviceInfo.Name;
                device.IsTrainer = item.DeviceInfo.IsTrainer;
                device.Protocol = item.DeviceInfo.GetActivityStatisticProtocol();
                // Supported attributes are stored as their integer enum values.
                device.Attributes = item.DeviceInfo.SupportedAttributes.Select(x => (int)x).ToArray();

                result.Sensors.Add(device);
            }

            return result;
        }
        #endregion

        #region ActivityInfo
        /// <summary>
        /// Add values to activity info from api aggregates.
        /// </summary>
        /// <param name="aggId">Aggregate id from api.</param>
        /// <param name="avgValue">Average value.</param>
        /// <param name="info">Object for update.</param>
        static void SetAggregateValue(int aggId, float avgValue, dravivioActivityInfo info)
        {
            // The aggregate id is read as an attribute: heart rate and power are copied, while
            // cadence and unknown ids change nothing.
            switch ((dravivioAttribute)aggId)
            {
                case dravivioAttribute.HeartRate:
                    info.StatisticAverageHeartRate = avgValue;
                    break;
                case dravivioAttribute.Power:
                    info.StatisticAveragePower = avgValue;
                    break;
                case dravivioAttribute.Cadence:
                    break;
                case dravivioAttribute.Speed:
                    // Speed is divided by 3.6, so an average of 36 is stored as 10.
                    info.StatisticAverageSpeed = avgValue / 3.6f;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Statistics
        /// <summary>
        /// Creates statistics from api results.
        /// </summary>
        /// <param name="json">JSon object.</param>
        /// <returns>Parse object.</returns>
        static dravivioAttributeStatistic CreateStatisticFromApiResult(JObject json)
        {
            int attrId = dravivioJsonConvertor.GetInt(json, "aggregateid", 0);
            float min = dravivioJsonConvertor.GetFloat(json, "min", 0);
            float max = dravivioJsonConvertor.GetFloat(json, "max", 0);
            float avg = dravivioJsonConvertor.GetFloat(json, "avg", 0);
            dravivioAttributeStatistic result = new dravivioAttributeStatistic()
            {
                Attribute = (dravivioAttribute)attrId,
                Min = min,
                Max = max,
                Avg = avg
            };

            // Min, max and avg of speed are all scaled the same way as the speed aggregate and
            // timeseries on the API path; for example, a max of 54 becomes 15.
            if (result.Attribute == dravivioAttribute.Speed)
            {
                result.Avg /= 3.6f;
                result.Max /= 3.6f;
                result.Min /= 3.6f;
            }

            return result;
        }
        /// <summary>
        /// Create peaks
        /// </summary>
        static List<dravivioActivityPeakValue> CreatePeakValuesFromApiResult(JArray json)
        {
            // Builds exactly seven peaks in a fixed order: 5 s, 30 s, 1 min, 5 min, 20 min, 30 min
            // and 60 min.
            List<String> peakStrings = new List<String>();
            List<dravivioActivityPeakValue> peakList = new List<dravivioActivityPeakValue>();

            // Any other array length yields seven "0 " placeholders, which parse to seven zero
            // peaks, so callers can always index up to 6.
            if (json.Count != 7)
            {
                for (int i = 0; i < 7; i++)
                {
                    peakStrings.Add("0 ");
                }
            }
            else
            {
                // Position and label must both match: element 0 is read only under "5 second PP",
                // element 1 only under "30 second PP", and so on.
                String value = dravivioJsonConvertor.GetString(json[0] as JObject, "5 second PP", null);
                peakStrings.Add(value);

                value = dravivioJsonConvertor.GetString(json[1] as JObject, "30 second PP", null);
                peakStrings.Add(value);

                value = dravivioJsonConvertor.GetString(json[2] as JObject, "1 minute PP", null);
                peakStrings.Add(value);

                value = dravivioJsonConvertor.GetString(json[3] as JObject, "5 minute PP", null);
                peakStrings.Add(value);

                value = dravivioJsonConvertor.GetString(json[4] as JObject, "20 minute PP", null);
                peakStrings.Add(value);

                value = dravivioJsonConvertor.GetString(json[5] as JObject, "30 minute PP", null);
                peakStrings.Add(value);

                value = dravivioJsonConvertor.GetString(json[6] as JObject, "60 minute PP", null);
                peakStrings.Add(value);
            }

            foreach (string item in peakStrings)
            {
                string[] subString = item.Split(' ');
                peakList.Add(new dravivioActivityPeakValue { PeakValue = Convert.ToDouble(subString[0]) });
            }

            return peakList;
        }

        /// <summary>
        /// Create surge
        /// </summary>
        static List<dravivioActivitySurge> CreateSurgesFromApiResult(JArray json)
        {
            // Always returns four surge counts, all zero when the array length is not four.
            List<dravivioActivitySurge> surgeList = new List<dravivioActivitySurge>();

            if (json.Count != 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    surgeList.Add(new dravivioActivitySurge() { SurgesCount = 0 });
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    // The key is taken from each element's first property, so the counts depend
                    // only on the order of the elements, not on the property names.
                    int value = dravivioJsonConvertor.GetInt(json[i], ((json[i].First as JProperty).Name), 0);
                    surgeList.Add(new dravivioActivitySurge() { SurgesCount = value });
                }
            }

            return surgeList;
        }
        #endregion

        #region ActivityLaps
        /// <summary>
        /// Create object from api result.
        /// </summary>
        static dravivioActivityLap CreateLapFromApiResult(JObject json)
        {
            // Only the times and title come from the JSON. Start and end distances stay 0, so the
            // lap's Distance is 0.
            return new dravivioActivityLap
            {
                StartTime = dravivioJsonConvertor.GetDouble(json, "starttime", 0),
                EndTime = dravivioJsonConvertor.GetDouble(json, "endtime", 0),
                Name = dravivioJsonConvertor.GetString(json, "laptitle", null)
            };
        }
        #endregion

        //-- event/ar

        /// <summary>
        /// Parse common Json properties for both - event and AR training.
        /// </summary>
        static dravivioActivity ParseCommonActivityProperties(JObject json, dravivioUser user)
        {
            // These fields are shared by API and AR results. Duration is read as float seconds, so
            // 90.5 becomes a TimeSpan of 1 min 30.5 s.
            var act = new dravivioActivity()
            {
                UserId = dravivioJsonConvertor.GetInt(json, "userid", 0),
                SportId = dravivioJsonConvertor.GetInt(json, "sportid", 0),
                VirtualRouteId = dravivioJsonConvertor.GetInt(json, "virtualrouteid", 0),
                IntervalId = dravivioJsonConvertor.GetInt(json, "intervalid", 0),
                StartTime = dravivioJsonConvertor.GetDateTimeLocal(json, "starttime"),
                DurationPrecise = TimeSpan.FromSeconds(dravivioJsonConvertor.GetFloat(json, "duration", 0)),
                Distance = dravivioJsonConvertor.GetFloat(json, "distance", 0),
                DeviceType = dravivioJsonConvertor.GetString(json, "devicetype", null),
                UserWeight = dravivioJsonConvertor.GetFloat(json, "currentweight", 0),
                UserFtp = dravivioJsonConvertor.GetFloat(json, "currentftp", 0),
                ActivityName = dravivioJsonConvertor.GetString(json, "title", null),
                RaceRecord = dravivioJsonConvertor.GetBool(json, "raceMode", false),
                TrainingType = (dravivioTrainingType)dravivioJsonConvertor.GetInt(json, "activitysourcetype", 0),
                NetRaceID = dravivioJsonConvertor.GetInt(json, "onlineraceid", 0),
            };

            List<dravivioActivityLap> laps = dravivioJsonConvertor.ParseList(json["laps"] as JArray, lap => CreateLapFromApiResult(lap));
            act.Laps.AddRange(laps);

            // The new statistic is tied to the user but left for the calling parser to fill.
            act.Statistic = new dravivioActivityStatistic(user);

            return act;
        }
        /// <summary>
        /// Parse pauses made during this activity.
        /// </summary>
        static List<dravivioActivityPause> ParsePauses(JArray pauses)
        {
            // Pauses keep the array order. startTime and duration are cast directly from the
            // tokens rather than read through the converter with a default.
            List<dravivioActivityPause> activityPauses = new List<dravivioActivityPause>();

            foreach (var pause in pauses)
            {
                var newPause = new dravivioActivityPause()
                {
                    Start = (int)pause["startTime"],
                    Duration = (double)pause["duration"]
                };
                activityPauses.Add(newPause);
            }

            return activityPauses;
        }
        /// <summary>
        /// Create result for FTP test.
        /// </summary>
        /// <param name="activity">Activity.</param>
        /// <param name="user">User.</param>
        /// <returns>Ftp result object.</returns>
        static dravivioActivityFTPResult CreateFTPTestResult(dravivioActivity activity, dravivioUser user)
        {
            // Index 4 is the 20-minute peak in CreatePeakValuesFromApiResult's fixed order. A peak
            // of 287.6 gives NewValue 287 and Success true, while placeholder zeros give Success
            // false. OldValue is the user's FTP at parsing time.
            return new dravivioActivityFTPResult()
            {
                Success = (activity.Statistic.PowerPeaks[4].PeakValue > 0),
                NewValue = (int)activity.Statistic.PowerPeaks[4].PeakValue,
                OldValue = user.FTP
            };
        }

        /// <summary>
        /// Converts one series object that has a "meta" part and a "data" array, or returns null
        /// when the series should be left out.
        /// </summary>
        static dravivioActivityTimeseries ParseJsonTimeseries(JObject json, bool fromUnity)
        {
            JObject meta = (JObject)json["meta"];
            dravivioActivityTimeseries ts = new dravivioActivityTimeseries();

            // The key is spelled "atributeid" in the JSON being read.
            ts.AttributeId = dravivioJsonConvertor.GetInt(meta, "atributeid", 0);

            // Attribute ids of 1000 and above are dropped.
            if (ts.AttributeId >= 1000)
                return null;

            ts.Interval = dravivioJsonConvertor.GetInt(meta, "interval", 0);
            JArray data = (JArray)json["data"];

            // A series with no samples is dropped as well.
            if (!data.Any())
                return null;

            // Each data token is read as a float on its own, with no property name. The sequence
            // is lazy and is only evaluated when AddValueRange enumerates it.
            IEnumerable<float> values = data.Select(x => dravivioJsonConvertor.GetFloat(x, null, 0));
            // API speed is divided by 3.6, so 36 becomes 10. Only the else branch maps an exact
            // -99999 to NaN; this covers every non-speed series and Unity speed.
            if (ts.Attribute == dravivioAttribute.Speed && !fromUnity)
            {
                ts.AddValueRange(values.Select(o => o / 3.6f));
            }
            else
            {
                ts.AddValueRange(values.Select(v => v == ArTrainingInvalidValue ? float.NaN : v));
            }

            return ts;
        }
    }
}
