/*
 * Parses activities from two JSON shapes and checks the results. The backend's detail answer goes
 * through ParseActivityFromApiResult and CreateActivityInfoFromApiResult, and an AR ride goes
 * through ParseActivityFromAR. Each test builds its JSON inline and checks the parsed figures
 * against values traced from that JSON by hand.
 */
using System;
using System.Linq;
using alroVel;
using alroVel.Activity;
using alroVel.IO;
using alroVel.Training;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvriNia.Tests.Activities
{
    public class ActivityFactoryTests
    {
        [Fact]
        public void ApiDetail_GivesTheActivityWithItsDecodedTimeseries_AndItsInfo()
        {
            JObject json = JObject.Parse(@"{ workoutid: 12, currentftp: 240, currentweight: 70, duration: 3, starttime: '2024-05-01T10:00:00', title: 'Test',
                laps: [{ starttime: 0, endtime: 3, laptitle: 'Lap 1' }],
                aggregates: [{ aggregateid: 4, min: 18, max: 36, avg: 30 }],
                peakPower: [{ '5 second PP': '700 W' }, { '30 second PP': '500 W' }, { '1 minute PP': '450 W' }, { '5 minute PP': '320 W' },
                    { '20 minute PP': '260 W' }, { '30 minute PP': '250 W' }, { '60 minute PP': '240 W' }],
                surge: [{ a: 5 }, { b: 4 }, { c: 2 }, { d: 0 }],
                zones: [{ zoneid: 'watt', profiles: [{ time: 1 }, { time: 2 }, { time: 3 }, { time: 4 }, { time: 5 }] },
                    { zoneid: 'bpm', profiles: [{ time: 5 }, { time: 4 }, { time: 3 }, { time: 2 }, { time: 1 }] }],
                totals: [{ totalid: 52, value: 900 }, { totalid: 53, value: 255.5 }, { totalid: 54, value: 120 }, { totalid: 55, value: 0.05 },
                    { totalid: 56, value: 80.5 }, { totalid: 57, value: 1.06 }] }");
            // Marks the ride as an FTP test, which is why FTPResult is filled further down.
            json["activitysourcetype"] = (int)dravivioTrainingType.FTPTest;
            // Timeseries arrive as a compressed Base64 string of a JSON array; the series with
            // atributeid 1001 does not survive parsing, since only one series comes back.
            json["timeseries"] = dravivioEncoder.ToBase64CompressedString(@"[{ meta: { atributeid: 4, interval: 1 }, data: [36, 36, 18] },
                { meta: { atributeid: 1001, interval: 1 }, data: [1, 2, 3] }]");

            dravivioActivity activity = dravivioActivityFactory.ParseActivityFromApiResult(json, ActivityStatisticTests.Rider());
            Assert.Equal(12, activity.Id);
            Assert.Equal(dravivioActivityState.Finished, activity.State);
            Assert.Equal("Lap 1", activity.Laps.Single().Name);
            dravivioActivityTimeseries speed = Assert.Single(activity.Timeseries);
            // Speed is read in km/h and stored in m/s: 36 / 3.6 = 10 and 18 / 3.6 = 5, and the
            // average is likewise the aggregate's 30 divided by 3.6.
            Assert.Equal(new[] { 10f, 10, 5 }, speed.Values);
            Assert.Equal(30 / 3.6f, activity.GetAverageValue(dravivioAttribute.Speed), 4);
            // CountedTime comes from duration, 3 s.
            Assert.Equal(3, activity.Statistic.CountedTime.TotalSeconds);
            // Work, normalized power and zero-watt time are taken from the totals as given, and
            // the zero-watt percent is scaled by 100 (0.05 becomes 5); IF, by contrast, is
            // recomputed as 255.5 / currentftp 240.
            Assert.Equal(900, activity.Statistic.Work);
            Assert.Equal(255.5, activity.Statistic.NormalizedPower);
            Assert.Equal(255.5 / 240, activity.Statistic.IF, 5);
            Assert.Equal(120, activity.Statistic.ZeroWatsTime.TotalSeconds);
            Assert.Equal(5, activity.Statistic.ZeroWatsPercent, 4);
            // The peak strings, such as '260 W', are parsed to numbers in the order listed, so
            // index 4 is the 20 minute peak; FTPResult takes that 260 as the new value and the
            // rider's own FTP of 250 as the old one.
            Assert.Equal(260, activity.Statistic.PowerPeaks[4].PeakValue);
            Assert.Equal(new[] { 5, 4, 2, 0 }, activity.Statistic.PowerSurges.Select(s => s.SurgesCount));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, activity.Statistic.PowerZonesStatistic.TimeInZones);
            Assert.Equal(new[] { 5, 4, 3, 2, 1 }, activity.Statistic.HeartRateZonesStatistic.TimeInZones);
            // An FTP test: the new FTP is the 20 minute peak.
            Assert.Equal((true, 260, 250), (activity.FTPResult.Success, activity.FTPResult.NewValue, activity.FTPResult.OldValue));

            dravivioActivityInfo info = dravivioActivityFactory.CreateActivityInfoFromApiResult(json);
            // The info takes TSS and IF straight from the totals (80.5 and 1.06) without
            // recomputing them, and takes its duration from duration.
            Assert.Equal((12, "Test", 3.0, 80.5, 1.06), (info.Id, info.ActivityName, info.DurationPrecise, info.StatisticTSS, Math.Round(info.StatisticIF, 2)));
            Assert.Equal(30 / 3.6, info.StatisticAverageSpeed, 4);
        }

        [Fact]
        public void ArRide_KeepsItsPausesAndMissingValues_AndIsCountedHere()
        {
            // Power has a −99999 value at second 1, and there is one pause of 4.5 s starting at 2
            // s.
            JObject json = JObject.Parse(@"{ starttime: '2024-05-01T10:00:00', trainingPauses: [{ startTime: 2, duration: 4.5 }],
                timeseries: [{ meta: { atributeid: 2, interval: 1 }, data: [100, -99999, 300, 200, 200, 200] },
                    { meta: { atributeid: 4, interval: 1 }, data: [10, 10, 10, 10, 10, 10] }] }");
            alroVel.User.dravivioUser rider = ActivityStatisticTests.Rider();

            // Unlike the API parse, the AR result keeps the given user as its owner and stays in
            // the Import state.
            dravivioActivity activity = dravivioActivityFactory.ParseActivityFromAR(json, rider);
            Assert.Same(rider, activity.Owner);
            Assert.Equal(dravivioActivityState.Import, activity.State);
            Assert.Equal(4.5, activity.Pauses.Single().Duration);
            // The −99999 comes back as NaN.
            Assert.True(float.IsNaN(activity.GetTimeseries(dravivioAttribute.Power).Values[1]));
            // The average leaves out the NaN: (100 + 300 + 200 + 200 + 200) / 5 = 200.
            Assert.Equal(200, activity.GetAverageValue(dravivioAttribute.Power));
            Assert.Equal(10, activity.GetAverageValue(dravivioAttribute.Speed));
            // Recomputed here, a missing value as no power.
            Assert.Equal(1000, activity.Statistic.PowerSum);
            // Statistics count the NaN as 0 W: the sum is 1000, and the 5 second peak over seconds
            // 1–5 is (0 + 300 + 200 + 200 + 200) / 5 = 180, above the 160 of seconds 0–4.
            Assert.Equal(180, activity.Statistic.PowerPeaks[0].PeakValue);
        }
    }
}
