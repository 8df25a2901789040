/*
 * Drives the activity screens through their view models with the backend. Once an
 * ActivityDetailViewModel is loaded for a ride, tab view models created afterwards show that
 * ride's figures. The tests compare those figures with values derived from Ride's power pattern.
 * The list test checks the default order and the filters, and the results test seeds a race in the
 * fixture's store and checks the ranking.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using alroVel;
using alroVel.Activity;
using alroVel.User;
using EvriNia.Activities;
using EvriNia.Activities.Detail;
using EvriNia.Tests.Api;
using Xunit;
using static EvriNia.Tests.Screens.Screens;

namespace EvriNia.Tests.Activities
{
    /// <summary>
    /// The activity detail's tabs and the activities list, through their view models.
    /// </summary>
    [Collection("Backend")]
    public class ActivityScreenTests
    {
        /// <summary>
        /// The shared fixture of the Backend collection, used here to seed the race's riders in its
        /// store.
        /// </summary>
        private readonly BackendFixture backend;

        public ActivityScreenTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        [Fact]
        public async Task Detail_AnswersEachTabWithTheActivitysOwnFigures()
        {
            dravivioUsersManager users = await Start("tabs");
            dravivioActivity ride = ActivityManagerTests.Ride(users.ActivityManager, DateTime.Now, 200);
            ride.Timeseries.Add(ActivityStatisticTests.Series(dravivioAttribute.Cadence, Enumerable.Repeat(90f, 600)));
            ride.Timeseries.Add(ActivityStatisticTests.Series(dravivioAttribute.HeartRate, Enumerable.Repeat(140f, 600)));
            ride.Statistic.Refresh(ride, true);
            // The detail is loaded first; each tab created afterwards shows this ride's figures
            // once it is subscribed or loaded.
            Load(new ActivityDetailViewModel(ride));

            SummaryViewModel summary = new SummaryViewModel();
            summary.Subscribe();
            // Ride's 200 W pattern averages 200 × 7/6 ≈ 233.3, shown as 233; cadence and heart
            // rate are constant at 90 and 140.
            Assert.Equal((233, 90, 140), (summary.AveragePower, summary.AverageCadence, summary.AverageHeartRate));
            // Speed is shown in km/h, which is the stored m/s times 3.6.
            Assert.Equal(ride.GetAverageValue(dravivioAttribute.Speed) * 3.6f, summary.AverageSpeed);
            PowerWorkViewModel power = new PowerWorkViewModel();
            power.Subscribe();
            // The maximum power is the sprint's 2 × 200 W.
            Assert.Equal((400f, ride.Statistic.NormalizedPower, ride.Statistic.TSS), (power.MaximumPower, power.NormalizedPower, power.TSS));
            PeakSurgesViewModel peaks = new PeakSurgesViewModel();
            peaks.Subscribe();
            Assert.Equal((400, ride.Statistic.PowerSurges[3].SurgesCount), (peaks.Peak1, peaks.Surge4));
            GraphPageViewModel graph = Load(new GraphPageViewModel());
            // One graph point for each of the 600 values of the ride.
            Assert.Equal(600, graph.Graph.PowerData.Count());
        }

        [Fact]
        public async Task List_IsNewestFirst_AndAFilterChoiceChangesItAsTheFilterSays()
        {
            dravivioUsersManager users = await Start("lister");
            foreach (int days in new[] { 3, 1, 2 })
                await users.ActivityManager.ImportActivity(ActivityManagerTests.Ride(users.ActivityManager, DateTime.Now.AddDays(-days), 100 * days));
            ActivitiesViewModel list = Load(new ActivitiesViewModel());
            // Newest first: the ride 1 day old (100 W), then 2 days, then 3 days.
            Assert.Equal(new[] { "100 W", "200 W", "300 W" }, list.Activities.Select(a => a.Name));

            list.Filter.SortedBy = EvriNia.Routes.SortedBy.TSS;
            // With every ride the same length, TSS grows with power, so the highest power comes
            // first.
            Assert.Equal(new[] { "300 W", "200 W", "100 W" }, list.Activities.Select(a => a.Name));
            // Every ride is 10 minutes and 4.8 km long.
            list.Filter.Duration = EvriNia.Routes.Duration.Half;
            // All three rides are 10 minutes long, and Duration.Half keeps all of them.
            Assert.Equal(3, list.Activities.Count);
            list.Filter.Distance = EvriNia.Routes.Distance.Twenty;
            // At 4.8 km, no ride passes Distance.Twenty.
            Assert.Empty(list.Activities);
        }

        [Fact]
        public async Task OnlineResults_RankFinishersByTime_ThenRidersOnTheRoadByDistance_ThenDnf()
        {
            dravivioUsersManager users = await Start("chaser");
            // Builds one rider entry of the race in the backend's JSON form.
            Func<int, string, string, double, double, JsonObject> rider = (id, name, status, distance, time) => new JsonObject
                { ["userId"] = id, ["userName"] = name, ["status"] = status, ["distance"] = distance, ["rideTime"] = time };
            // The race is over: the rider who never rode it did not finish.
            backend.Store.FindRace(1).Riders.AddRange(new[] {
                rider(-1, "slow", "StatusFinished", 2000, 3700), rider(-2, "sleeper", "StatusRegistered", 0, 0), rider(-3, "fast", "StatusFinished", 2000, 3600),
                rider(-4, "near", "StatusAlmostLive", 1500, 3000), rider(-5, "far", "StatusAlmostLive", 500, 1000),
                rider(users.LoggedUser.Id, "chaser", "StatusAlmostLive", 600, 1000) });
            // An empty ride with NetRaceID 1 is enough for the results tab to look up race 1.
            dravivioActivity ride = users.ActivityManager.CreateNewActivity();
            ride.NetRaceID = 1;
            Load(new ActivityDetailViewModel(ride));

            OnlineResultsViewModel results = Load(new OnlineResultsViewModel());
            // Results arrive asynchronously, so the test polls for up to 5 s.
            Assert.True(SpinWait.SpinUntil(() => results.Results != null, 5000));
            // Finishers come first by ride time (fast 3600 s, slow 3700 s), then riders on the
            // road by distance (near 1500 m, chaser 600 m, far 500 m), then the registered rider
            // who never started.
            Assert.Equal(new[] { "fast", "slow", "near", "chaser", "far", "sleeper" }, results.Results.Select(r => r.UserName));
            // The logged user ranks 4th, and slow's delta to the leader is 3700 − 3600 = 100 s.
            Assert.Equal((4, TimeSpan.FromSeconds(100)), (results.UserResult.Rank, results.Results.ElementAt(1).Delta));
        }
    }
}
