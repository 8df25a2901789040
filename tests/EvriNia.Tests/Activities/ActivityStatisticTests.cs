/*
 * Checks dravivioActivityStatistic against a 40 minute ride whose figures can be worked out by
 * hand. Rider and Series are shared with the other activity tests. Rider sets FTP 250 and the zone
 * thresholds, and Series wraps a sequence of values as a timeseries of one attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using alroVel;
using alroVel.Activity;
using alroVel.Activity.Statistic;
using alroVel.User;
using Xunit;
using ZoneType = alroVel.User.dravivioUserZonesSettings.dravivioUserZonesSettingsType;

namespace EvriNia.Tests.Activities
{
    public class ActivityStatisticTests
    {
        /// <summary>
        /// FTP 250 W; power zones up to 150, 200, 250, 300, 400 W; heart-rate zones up to 120 … 200.
        /// </summary>
        internal static dravivioUser Rider()
        {
            return new dravivioUser()
            {
                FTP = 250,
                ZonesSettings = { Zones(ZoneType.Power, 150, 200, 250, 300, 400), Zones(ZoneType.HeartRate, 120, 140, 160, 180, 200) },
            };
        }

        private static dravivioUserZonesSettings Zones(ZoneType type, params double[] thresholds)
        {
            // Each threshold becomes one zone's ThresholdValue, in the order given.
            return new dravivioUserZonesSettings() { Type = type, Zones = thresholds.Select(t => new dravivioUserZone() { ThresholdValue = t }).ToList() };
        }

        internal static dravivioActivityTimeseries Series(dravivioAttribute attribute, IEnumerable<float> values)
        {
            dravivioActivityTimeseries series = new dravivioActivityTimeseries(attribute);
            series.AddValueRange(values);
            return series;
        }

        [Fact]
        public void Statistic_OfAKnownRide_GivesWorkNpIfTssPeaksSurgesAndZones()
        {
            // 20 min at 300 W, 19 min at 100 W with three 10 s sprints at 400 W and one missing
            // value, 1 min at 0 W; 10 m/s throughout.
            float[] power = Enumerable.Repeat(300f, 1200).Concat(Enumerable.Repeat(100f, 1140)).Concat(Enumerable.Repeat(0f, 60)).ToArray();
            foreach (int sprint in new[] { 1500, 1800, 2100 })
                Array.Fill(power, 400f, sprint, 10);
            // Second 1300 is missing; it counts as 0 W in sums and windows and is left out of
            // averages and zones.
            power[1300] = float.NaN;
            dravivioActivity ride = new dravivioActivity() { Statistic = new dravivioActivityStatistic(Rider()) };
            ride.Timeseries.Add(Series(dravivioAttribute.Power, power));
            ride.Timeseries.Add(Series(dravivioAttribute.Speed, Enumerable.Repeat(10f, 2400)));
            ride.Timeseries.Add(Series(dravivioAttribute.HeartRate, Enumerable.Repeat(150f, 1200).Concat(Enumerable.Repeat(130f, 1200))));
            dravivioActivityStatistic statistic = ride.Statistic;
            statistic.Refresh(ride, true);

            // Work in kJ: 1200 × 300 + 30 × 400 + 1109 × 100 = 482 900 J.
            Assert.Equal(482.9, statistic.Work, 3);
            Assert.Equal(253.467, statistic.NormalizedPower, 3);
            Assert.Equal(253.467 / 250, statistic.IF, 5);
            // TSS = 40/60 h × IF² × 100 = 0.6667 × 1.0279 × 100 ≈ 68.529.
            Assert.Equal(68.529, statistic.TSS, 3);
            Assert.Equal(60, statistic.ZeroWatsTime.TotalSeconds);
            // 60 zero-watt seconds out of 2400 is 2.5 %.
            Assert.Equal(2.5f, statistic.ZeroWatsPercent);
            // The sixth peak, at 235.5, is a 30 minute window from second 10 to 1809: (1190 × 300
            // + 20 × 400 + 589 × 100) / 1800; the seventh window is longer than the 40 minute ride
            // and gives 0.
            Assert.Equal(new double[] { 400, 300, 300, 300, 300, 235.5, 0 }, statistic.PowerPeaks.Select(p => Math.Round(p.PeakValue, 3)));
            Assert.Equal(TimeSpan.FromMinutes(20), statistic.PowerPeaks[4].Interval);
            Assert.Equal(new[] { 4, 4, 3, 0 }, statistic.PowerSurges.Select(s => s.SurgesCount));
            // Zone i runs from threshold i−1 up to, but not including, threshold i, and the top
            // zone is open upward: 100 W and 0 W give 1109 + 60 = 1169 s below 150, while 300 W
            // and 400 W give 1200 + 30 = 1230 s; distance is time × 10 m/s.
            Assert.Equal(new[] { 1169, 0, 0, 0, 1230 }, statistic.PowerZonesStatistic.TimeInZones);
            Assert.Equal(new[] { 11690f, 0, 0, 0, 12300 }, statistic.PowerZonesStatistic.DistanceInZones);
            // A heart rate of 150 falls in the 140–160 zone and 130 in the 120–140 zone, 1200 s
            // each.
            Assert.Equal(new[] { 0, 1200, 1200, 0, 0 }, statistic.HeartRateZonesStatistic.TimeInZones);
            // The average leaves out the NaN: 482 900 / 2399 ≈ 201.292.
            Assert.Equal(201.292f, ride.GetAverageValue(dravivioAttribute.Power), 3);
            Assert.Equal(400, ride.GetMaxValue(dravivioAttribute.Power));

            // A lap counts its own seconds; an attribute without values averages 0.
            dravivioActivityLap lap = new dravivioActivityLap() { StartTime = 1200, EndTime = 1800, Statistic = new dravivioActivityStatistic(Rider()) };
            // The lap covers seconds 1200 to 1800, which is 600 s, where the heart rate is 130.
            lap.Statistic.Refresh(ride, lap, false);
            Assert.Equal(600, lap.Statistic.CountedTime.TotalSeconds);
            Assert.Equal(130, lap.Statistic.AttributesStatistics.GetStatisticForAttribute(dravivioAttribute.HR_CALC).Average);
            Assert.Equal(0, lap.Statistic.AttributesStatistics.GetStatisticForAttribute(dravivioAttribute.Cadence).Average);
            Assert.Empty(lap.Statistic.PowerSurges);
        }
    }
}
