/*
 * Rides route 2 from the backend on the simulated trainer, with each Tick a second the tests drive
 * themselves. The first test covers finding, downloading and synchronizing the route, the slope
 * and video time along the ride, and the recorded activity. The second test covers comments stored
 * on the server. RideToTheEnd is shared with the race tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using alroVel;
using alroVel.Device;
using alroVel.Route;
using alroVel.Training;
using alroVel.Training.Profile;
using alroVel.User;
using EvriNia.Tests.Activities;
using EvriNia.Tests.Api;
using EvriNia.Tests.Training;
using Xunit;

namespace EvriNia.Tests.Routes
{
    /// <summary>
    /// Routes from the backend, ridden on the simulator; the tests drive the seconds themselves.
    /// </summary>
    [Collection("Backend")]
    public class RouteTests
    {
        private readonly BackendFixture backend;

        public RouteTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// Ticks up to 2000 times while the training runs, so a ride that never ends fails the
        /// assertion below instead of hanging the test.
        /// </summary>
        internal static void RideToTheEnd(dravivioTraining training)
        {
            for (int i = 0; i < 2000 && training.IsStarted; i++)
                training.Tick();
            Assert.False(training.IsStarted);
        }

        [Fact]
        public async Task Route_IsFoundDownloadedAndSynchronized_AndItsRideSendsTheSlopeUnderTheRiderToTheTrainer()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("climber");
            dravivioRouteManager routes = new dravivioApplicationBackend() { LoggedUser = user }.Routes;
            dravivioRouteOverview overview = Assert.Single(await routes.FindRoutes(new dravivioRouteManagerFindRequest() { Name = "castle" }));
            dravivioRoute route = await routes.GetOrDownloadRoute(overview.ID);
            // Route 2 is 1500 m long with 7 geometry points.
            Assert.Equal((2, 1500.0, 7), (route.Id, route.Length, route.GeometryPoints.Count));
            // The download is kept as route_2.json under the data directory's Routes folder.
            Assert.True(File.Exists(Path.Combine(dravivioApplicationBackendConfig.DataDir.FullName, "Routes", "route_2.json")));
            // Taken today: synchronizing leaves it; once its time is cleared, it is taken again.
            route.Splits.Clear();
            Assert.True(await routes.SynchronizeRoute(route));
            Assert.Empty(route.Splits);
            route.ClearLastSynchronizationTimestamp();
            Assert.True(await routes.SynchronizeRoute(route));
            Assert.Equal(new[] { "Foot of the climb", "Castle gate" }, route.Splits.Select(s => s.SplitName));

            // Flat for 500 m, then 6 % up to the end at 1500 m; the simulated rider pushes 150 W.
            dravivioTrainingProfile training = new dravivioTrainingProfile(route, false);
            dravivioTrainingProfileLocalUser rider = new dravivioTrainingProfileLocalUser(training, user, null);
            training.AddMember(rider);
            training.Begin();
            TrainingTests.Ride(training, 20);
            double flat = TrainingTests.Trainer(user, dravivioAttribute.Speed);
            Assert.Equal(0, rider.Slope);
            // On the flat video time is distance / 10: at 200 m the video is at 20 s.
            Assert.Equal(rider.ElapsedDistance / 10, rider.VideoTime, 6);
            // Ticks past 600 m, beyond the change of slope at 500 m, plus one more tick.
            while (rider.ElapsedDistance < 600)
                training.Tick();
            training.Tick();
            Assert.Equal(6, rider.Slope, 3);
            // The 6 % slope more than halves the simulated speed.
            Assert.True(TrainingTests.Trainer(user, dravivioAttribute.Speed) < flat / 2);
            // Past 500 m the video runs 50 s plus 350 s per 1000 m: at 600 m it is at 85 s, and at
            // 1500 m it is at 400 s, as asserted after the finish.
            Assert.Equal(50 + 350 * (rider.ElapsedDistance - 500) / 1000, rider.VideoTime, 6);

            while (!rider.InFinish)
                training.Tick();
            // The ride ends, and records its time, on the second the rider reaches the end.
            Assert.False(training.IsStarted);
            // One power sample was recorded per elapsed second.
            Assert.Equal(training.ElapsedTime, rider.Activity.GetTimeseries(dravivioAttribute.Power).Values.Count);
            Assert.Equal((1500.0, 400.0), (rider.ElapsedDistance, rider.VideoTime));
            Assert.Equal(new[] { 1, 1 }, rider.SplitResults.Select(r => r.Position));
            // More than 300 s separate the two splits, for the 6 % climb between them.
            Assert.True(rider.SplitResults[1].TimeMs > rider.SplitResults[0].TimeMs + 300000);
            // The activity is tagged with route 2, the route's name and the route training type.
            Assert.Equal((2, "Castle Climb", dravivioTrainingType.dravivioTrainingTypeRoute), (rider.Activity.VirtualRouteId, rider.Activity.ActivityName, rider.Activity.TrainingType));
        }

        [Fact]
        public async Task Comment_ReachesTheServer_AndOneOnAnUnknownRouteIsRefused()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("critic");
            dravivioRouteManager routes = new dravivioApplicationBackend() { LoggedUser = user }.Routes;
            // Comment on route 1 with a rating of 4; success is reported as true.
            Assert.True(await routes.AddComment(1, 4, "A lovely lake."));
            // The server's store holds the comment with the user, route, rating and text.
            Assert.Contains(backend.Store.Comments, c => (int)c["userid"] == user.Id && (int)c["routeid"] == 1 && (int)c["rating"] == 4 && (string)c["comment"] == "A lovely lake.");
            // An unknown route gives false rather than an exception.
            Assert.False(await routes.AddComment(99, 5, "Where?"));
        }
    }
}
