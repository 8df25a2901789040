/*
 * Uploads rides of route 1 with constant speeds and checks the records the partner manager builds
 * from them. It then rides route 1 with one record as a virtual partner. Upload builds one sample
 * per second for power, speed and distance and computes the ride's statistics before importing it.
 * The records keep each user's best whole ride; the route's single split at 1000 m ranks the
 * records' times, and a partner replays its record at the recorded pace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using alroVel;
using alroVel.Activity;
using alroVel.Route;
using alroVel.Route.RouteRecords;
using alroVel.Training.Profile;
using alroVel.Training.VirtualPartner;
using alroVel.User;
using EvriNia.Tests.Activities;
using EvriNia.Tests.Training;
using Xunit;
using Filter = alroVel.Route.RouteRecords.dravivioApiOperationGetRouteRecords.Filter;

namespace EvriNia.Tests.Routes
{
    /// <summary>
    /// Records of the 2 km route 1, from rides uploaded on it, and partners that ride them again.
    /// </summary>
    [Collection("Backend")]
    public class VirtualPartnerTests
    {
        /// <summary>
        /// Uploads the user's ride of route 1 at a steady speed (m/s) over the distance (m).
        /// </summary>
        private static async Task<dravivioActivityManager> Upload(string userName, float speed, float distance)
        {
            // Each upload signs the user in and uses a file-based manager for that user.
            dravivioActivityManager manager = new dravivioActivityFileBasedManager(await ActivityManagerTests.SignIn(userName));
            dravivioActivity ride = manager.CreateNewActivity();
            ride.VirtualRouteId = 1;
            ride.Distance = distance;
            // One sample per second until the distance is covered: 2000 m at 6 m/s gives
            // ceil(333.3) = 334 seconds.
            IEnumerable<int> seconds = Enumerable.Range(1, (int)Math.Ceiling(distance / speed));
            ride.Timeseries.Add(ActivityStatisticTests.Series(dravivioAttribute.Power, seconds.Select(s => 200f)));
            ride.Timeseries.Add(ActivityStatisticTests.Series(dravivioAttribute.Speed, seconds.Select(s => speed)));
            // Distance is capped at the full distance, so the last second (334 × 6 = 2004 m) reads
            // 2000 m.
            ride.Timeseries.Add(ActivityStatisticTests.Series(dravivioAttribute.Dest, seconds.Select(s => Math.Min(distance, s * speed))));
            // The duration and statistics are computed before the import.
            ride.ComputeDurationPrecise();
            ride.Statistic.Refresh(ride, true);
            await manager.ImportActivity(ride);
            // The import assigns a server id.
            Assert.True(ride.Id > 0);
            return manager;
        }

        [Fact]
        public async Task Records_AreEachRidersBestWholeRide_AndPartnersRideThemAlongTheRoute()
        {
            // Two whole rides by alda, 200 s and 400 s, one by borek (334 s), and a half ride by
            // cyril.
            await Upload("alda", 10, 2000);
            await Upload("alda", 5, 2000);
            dravivioActivityManager borek = await Upload("borek", 6, 2000);
            await Upload("cyril", 10, 1000);
            dravivioVirtualPartnerManager partners = new dravivioVirtualPartnerManager(1, borek.User);
            Func<Filter, int, Task<string[]>> search = async (filter, start) => (await partners.SearchAsync(filter, start, 10)).Select(r => r.UserName).ToArray();
            IList<dravivioRouteRecord> records = await partners.SearchAsync(new Filter(), 0, 100);
            // The half ride gives no record, and alda, with two rides, gets a single record.
            Assert.Equal(new[] { "alda", "borek" }, records.Select(r => r.UserName));
            // alda's record is the faster ride, at 10 m/s.
            Assert.Equal((10f, "CZ"), (records[0].AverageSpeed, records[0].UserCountryCode));
            // The name search matches "BOR" regardless of case.
            Assert.Equal(new[] { "borek" }, await search(new Filter() { UserName = "BOR" }, 0));
            // SortUserName false reverses the name order.
            Assert.Equal(new[] { "borek", "alda" }, await search(new Filter() { SortUserName = false }, 0));
            // A start of 1 skips the first of the two records.
            Assert.Equal(new[] { "borek" }, await search(new Filter(), 1));

            // The split at 1000 m holds the records' times to it; the rider is placed among them.
            dravivioRoute route = await new dravivioApplicationBackend() { LoggedUser = borek.User }.Routes.GetOrDownloadRoute(1);
            // The time to 1000 m: alda at 10 m/s gives 100 s; borek first reaches 1000 m in second
            // 167 (167 × 6 = 1002 m), giving 167000 ms.
            Assert.Equal(new[] { ("alda", 100000L, 1), ("borek", 167000L, 2) }, route.Splits.Single().UserResults.Select(r => (r.UserName, r.TimeMs, r.Position)));
            dravivioTrainingProfile training = new dravivioTrainingProfile(route, false);
            // The rider is borek himself, with his activity manager.
            dravivioTrainingProfileLocalUser rider = new dravivioTrainingProfileLocalUser(training, borek.User, borek);
            // The partner replays the first record, alda's.
            dravivioTrainingProfileVirtualPartner partner = new dravivioTrainingProfileVirtualPartner(training, records[0], borek);
            training.AddMember(rider);
            training.AddMember(partner);
            // Race numbers follow the order the members were added.
            Assert.Equal((1, 2), (rider.RaceNumber, partner.RaceNumber));
            // Waits up to 5 s, in 50 ms steps, for the partner's activity to arrive.
            for (int i = 0; i < 100 && partner.Activity == null; i++)
                await Task.Delay(50);

            training.Begin();
            TrainingTests.Ride(training, 50);
            // After 50 s the partner is at 500 m, moving at the record's 10 m/s.
            Assert.Equal((500.0, 10.0), (partner.ElapsedDistance, partner.Speed));
            RouteTests.RideToTheEnd(training);
            Assert.Equal((2000.0, true), (partner.ElapsedDistance, partner.InFinish));
            // The rider's time to the split ranks second among the records' times.
            Assert.Equal(2, Assert.Single(rider.SplitResults).Position);
        }
    }
}
