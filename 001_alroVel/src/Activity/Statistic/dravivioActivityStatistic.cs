using System;
using System.Collections.Generic;
using System.Linq;
using alroVel.User;

namespace alroVel.Activity.Statistic
{
    /// <summary>
    /// Statistics of an activity or of one lap, computed from its time series (which share one
    /// interval) with the user's FTP and zones.
    /// </summary>
    public class dravivioActivityStatistic
    {
        /// <summary>
        /// Lengths of the 7 power peaks in seconds: the backend's "5 second PP" … "60 minute PP".
        /// </summary>
        public static readonly int[] PeakSeconds = { 5, 30, 60, 300, 1200, 1800, 3600 };

        /// <summary>
        /// Levels of the 4 surge counts, in % of the FTP.
        /// </summary>
        public static readonly int[] SurgeLevels = { 100, 120, 150, 200 };

        /// <summary>
        /// Seconds of the rolling average that the normalized power is computed from.
        /// </summary>
        private const int NormalizeWindow = 30;

        private readonly dravivioUser user;

        /// <summary>
        /// The user's FTP, weight and zones; without a user (a loaded file), the activity owner's
        /// zones.
        /// </summary>
        public dravivioActivityStatistic(dravivioUser user)
        {
            this.user = user;
            if (user != null)
            {
                UserFTP = user.FTP;
                UserWeight = user.Weight;
            }
        }

        public dravivioAttributesStatistics AttributesStatistics { get; } = new dravivioAttributesStatistics();
        public List<dravivioActivityPeakValue> PowerPeaks { get; } = new List<dravivioActivityPeakValue>();
        public List<dravivioActivitySurge> PowerSurges { get; } = new List<dravivioActivitySurge>();
        public dravivioActivityZoneStatistic PowerZonesStatistic { get; set; }
        public dravivioActivityZoneStatistic HeartRateZonesStatistic { get; set; }
        public int UserFTP { get; set; }
        public float UserWeight { get; set; }
        /// <summary>
        /// Length of the time series counted.
        /// </summary>
        public TimeSpan CountedTime { get; set; }
        public dravivioActivityNormalizeValue PowerNormalizeCounter { get; set; } = new dravivioActivityNormalizeValue() { Attribute = dravivioAttribute.Power };
        /// <summary>
        /// J: the power summed over the seconds.
        /// </summary>
        public double PowerSum { get; set; }

        /// <summary>
        /// kJ.
        /// </summary>
        public double Work
        {
            get { return PowerSum / 1000; }
        }

        public double NormalizedPower
        {
            get { return PowerNormalizeCounter.NormalizedValue; }
        }

        public TimeSpan ZeroWatsTime
        {
            get { return PowerNormalizeCounter.ZeroValueTime; }
        }

        public float ZeroWatsPercent
        {
            get { return PowerNormalizeCounter.ZeroValueTimePercent; }
        }

        /// <summary>
        /// Intensity factor: normalized power / FTP.
        /// </summary>
        public double IF
        {
            get { return UserFTP > 0 ? NormalizedPower / UserFTP : 0; }
        }

        /// <summary>
        /// Training stress score: hours × IF² × 100.
        /// </summary>
        public double TSS
        {
            get { return CountedTime.TotalHours * IF * IF * 100; }
        }

        public void RecomputeAll(dravivioActivity act)
        {
            Refresh(act, true);
        }

        /// <summary>
        /// The statistic of the whole activity; final (a finished ride) adds the surges.
        /// </summary>
        public void Refresh(dravivioActivity act, bool final)
        {
            Compute(act, 0, double.MaxValue, final);
        }

        /// <summary>
        /// The statistic of the lap of the activity.
        /// </summary>
        public void Refresh(dravivioActivity act, dravivioActivityLap lap, bool final)
        {
            Compute(act, lap.StartTime, lap.EndTime, final);
        }

        /// <summary>
        /// from and to are seconds of the time series.
        /// </summary>
        private void Compute(dravivioActivity act, double from, double to, bool final)
        {
            AttributesStatistics.Clear();
            double counted = 0;
            foreach (dravivioActivityTimeseries ts in act.Timeseries)
            {
                float[] values = Slice(ts, from, to);
                counted = Math.Max(counted, values.Length * ts.Interval);
                float[] valid = values.Where(v => !float.IsNaN(v)).ToArray();
                if (valid.Length > 0)
                    AttributesStatistics[ts.Attribute] = new dravivioAttributeStatistic() { Attribute = ts.Attribute, Min = valid.Min(), Max = valid.Max(), Avg = valid.Average() };
            }
            CountedTime = TimeSpan.FromSeconds(counted);

            int interval = act.Timeseries.Count > 0 ? act.Timeseries[0].Interval : 1;
            float[] power = Slice(act.GetTimeseries(dravivioAttribute.Power), from, to);
            float[] speed = Slice(act.GetTimeseries(dravivioAttribute.Speed), from, to);
            // A missing value counts as no power in the work, the normalized power and the peaks, but
            // not as coasting.
            float[] watts = power.Select(w => float.IsNaN(w) ? 0 : w).ToArray();
            int zero = power.Count(w => w <= 0);
            PowerSum = watts.Sum(w => (double)w) * interval;
            PowerNormalizeCounter = new dravivioActivityNormalizeValue()
            {
                Attribute = dravivioAttribute.Power,
                NormalizedValue = (float)Math.Pow(RollingAverages(watts, NormalizeWindow / interval).Select(a => Math.Pow(a, 4)).DefaultIfEmpty(0).Average(), 0.25),
                ZeroValueTime = TimeSpan.FromSeconds(zero * interval),
                ZeroValueTimePercent = power.Length > 0 ? 100f * zero / power.Length : 0
            };

            dravivioUser zonesUser = user ?? act.Owner;
            PowerZonesStatistic = ComputeZones(zonesUser?.GetPowerZones(), power, speed, interval);
            HeartRateZonesStatistic = ComputeZones(zonesUser?.GetHeartRateZones(), Slice(act.GetTimeseries(dravivioAttribute.HeartRate), from, to), speed, interval);
            PowerPeaks.Clear();
            foreach (int seconds in PeakSeconds)
                PowerPeaks.Add(new dravivioActivityPeakValue() { Interval = TimeSpan.FromSeconds(seconds), PeakValue = RollingAverages(watts, seconds / interval).DefaultIfEmpty(0).Max() });
            if (!final)
                return;

            // A surge is a rise of the power from below a level to the level or above, counted for
            // each level of SurgeLevels; without an FTP there are none.
            PowerSurges.Clear();
            foreach (int level in SurgeLevels)
            {
                double limit = UserFTP * level / 100.0;
                int count = UserFTP <= 0 ? 0 : watts.Where((w, i) => w >= limit && (i == 0 || watts[i - 1] < limit)).Count();
                PowerSurges.Add(new dravivioActivitySurge() { SurgesCount = count });
            }
        }

        private static float[] Slice(dravivioActivityTimeseries ts, double from, double to)
        {
            if (ts == null)
                return new float[0];
            int start = (int)(from / ts.Interval);
            int end = (int)Math.Min(ts.Values.Count, to / ts.Interval);
            return ts.Values.Skip(start).Take(end - start).ToArray();
        }

        /// <summary>
        /// The average of each run of window values; none when there are fewer values.
        /// </summary>
        private static IEnumerable<double> RollingAverages(float[] values, int window)
        {
            window = Math.Max(1, window);
            double sum = 0;
            for (int i = 0; i < values.Length; i++)
            {
                sum += values[i];
                if (i >= window)
                    sum -= values[i - window];
                if (i >= window - 1)
                    yield return sum / window;
            }
        }

        /// <summary>
        /// Time and distance (from the speed) in each zone; null without zones.
        /// </summary>
        private static dravivioActivityZoneStatistic ComputeZones(dravivioUserZonesSettings settings, float[] values, float[] speed, int interval)
        {
            if (settings == null || settings.Zones.Count == 0)
                return null;
            dravivioActivityZoneStatistic result = new dravivioActivityZoneStatistic(settings);
            for (int i = 0; i < values.Length; i++)
            {
                if (float.IsNaN(values[i]))
                    continue;
                int zone = settings.GetZoneIndex(values[i]);
                result.TimeInZones[zone] += interval;
                if (i < speed.Length && !float.IsNaN(speed[i]))
                    result.DistanceInZones[zone] += speed[i] * interval;
            }
            return result;
        }
    }
}
