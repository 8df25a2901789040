/*
 * Integration tests of the online-race layer against the backend. Each test signs a user in
 * through ActivityManagerTests.SignIn, wraps that user in a dravivioApplicationBackend and drives
 * its OnlineRaceManager. They cover synchronizing the race list and registering, the server-time
 * offset and its reset when the server can't be reached, and a net race's warm-up and start
 * against a given clock difference. They also cover a full net race whose progress and finish land
 * on the server, and the trainer device filter. Tests in the "Backend" collection run one at a
 * time, which matters because they change the server's registrations and the static ServerUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using alroVel;
using alroVel.Device;
using alroVel.OnlineRace;
using alroVel.Route;
using alroVel.Training;
using alroVel.Training.NetRace;
using alroVel.User;
using EvriNia.Tests.Activities;
using EvriNia.Tests.Api;
using EvriNia.Tests.Routes;
using EvriNia.Tests.Training;
using EvriNia.OnlineRaces;
using Xunit;

namespace EvriNia.Tests.Races
{
    /// <summary>
    /// The backend stand-in's races (Races.json): 1 is over, 2 (on route 2) started a minute before
    /// the stand-in and runs for hours, 3 starts 30 minutes after it (with a password), 4 a day
    /// after. Route 1 is left to the records tests, which download it.
    /// </summary>
    [Collection("Backend")]
    public class OnlineRaceTests
    {
        /// <summary>
        /// Builds a separate backend per call, whose LoggedUser is the freshly signed-in user, so
        /// two users (racer and pacer below) can act side by side with their own managers.
        /// </summary>
        private static async Task<dravivioApplicationBackend> SignIn(string userName)
        {
            return new dravivioApplicationBackend() { LoggedUser = await ActivityManagerTests.SignIn(userName) };
        }

        [Fact]
        public async Task Races_Synchronize_AndARegistrationAppearsOnTheFreshRace()
        {
            dravivioApplicationBackend app = await SignIn("entrant");
            dravivioOnlineRaceManager manager = app.OnlineRaceManager;
            // Left null when SynchronizationFinished never fires, so the Assert.True below fails
            // both on a false result and on no event at all.
            bool? synchronized = null;
            manager.SynchronizationFinished += (sender, success) => synchronized = success;
            await manager.ForceSynchronize();
            Assert.True(synchronized);
            // Ordering by Id lines the statuses up with races 1 to 4 whatever order the manager
            // lists them in.
            Assert.Equal(new[] { dravivioOnlineRaceStatus.Finished, dravivioOnlineRaceStatus.Running, dravivioOnlineRaceStatus.Scheduled, dravivioOnlineRaceStatus.Scheduled },
                manager.OnlineRaces.OrderBy(r => r.Id).Select(r => r.Status));
            dravivioOnlineRace club = manager.OnlineRaces.Single(r => r.Id == 3);
            // The tuple compares route id, route name and device filter in one assertion.
            Assert.Equal((1, "Lakeside Road", dravivioOnlineRaceDeviceFilter.HasPower), (club.Route.ID, club.Route.Name, club.DeviceFilter));
            // DeviceFilter is a flags value: race 4 asks for both power and speed at once.
            Assert.Equal(dravivioOnlineRaceDeviceFilter.HasPower | dravivioOnlineRaceDeviceFilter.HasSpeed, manager.OnlineRaces.Single(r => r.Id == 4).DeviceFilter);
            Assert.False(string.IsNullOrEmpty(club.Password));
            // The start is local time.
            Assert.InRange((club.StartTime - DateTime.Now).TotalMinutes, 25, 30);

            // Registered: the fresh race is the listed one, updated; a new synchronization keeps it.
            List<string> changed = new List<string>();
            // Collects property names raised by the listed race object, to show that registering
            // updates that very object rather than replacing it.
            club.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            await manager.RegisterToRace(3);
            // GetFreshRace hands back the instance already held in OnlineRaces, not a new copy.
            Assert.Same(club, await manager.GetFreshRace(3));
            Assert.Contains("Riders", changed);
            Assert.True(club.IsRiderRegistered(app.LoggedUser.Id));
            await manager.ForceSynchronize();
            // After a new synchronization the list still holds the same object, so handlers
            // attached to it, like the one above, keep firing.
            Assert.Same(club, manager.OnlineRaces.Single(r => r.Id == 3));
            await manager.UnregisterFromRace(3);
            // Refreshing the race is what brings the server's rider list into club, so
            // IsRiderRegistered can reflect the unregistration.
            await manager.GetFreshRace(3);
            Assert.False(club.IsRiderRegistered(app.LoggedUser.Id));

            // A finished race takes nobody, a running one lets nobody go; an unknown race is null.
            await Assert.ThrowsAnyAsync<alroVelException>(() => manager.RegisterToRace(1));
            // Registering to the running race 2 succeeds; the refused unregistration on the next
            // line needs this registration to exist.
            await manager.RegisterToRace(2);
            await Assert.ThrowsAnyAsync<alroVelException>(() => manager.UnregisterFromRace(2));
            // An id the server doesn't know gives null rather than an exception.
            Assert.Null(await manager.GetFreshRace(99));
        }

        [Fact]
        public async Task ServerTime_IsOurClockPlusTheServersDiff_AndAnUnreachableServerResetsIt()
        {
            dravivioOnlineRaceManager manager = (await SignIn("timekeeper")).OnlineRaceManager;
            // Refresh asks the manager for the server's clock difference and reports success as a
            // bool, storing the difference in TimeOffset.
            ServerTimeService service = new ServerTimeService(manager);
            Assert.True(await service.Refresh());
            // With the server's clock agreeing with ours, the offset stays within a second, and
            // GetServerTime, our clock plus that offset, is within a second of DateTime.Now.
            Assert.InRange(service.TimeOffset.TotalSeconds, -1, 1);
            Assert.InRange((service.GetServerTime() - DateTime.Now).TotalSeconds, -1, 1);
            // ServerUrl is static configuration read by every backend, so its value is saved here
            // and put back in the finally block even when an assertion fails.
            string url = dravivioApplicationBackendConfig.ServerUrl;
            try
            {
                // An address the requests cannot reach, so every call to the server fails.
                dravivioApplicationBackendConfig.ServerUrl = "http://127.0.0.1:1";
                await Assert.ThrowsAnyAsync<alroVelException>(() => manager.GetServerTimeDiff());
                // A failed refresh reports false and puts the offset back to zero instead of
                // keeping the last known one.
                Assert.False(await service.Refresh());
                Assert.Equal(TimeSpan.Zero, service.TimeOffset);
            }
            finally
            {
                dravivioApplicationBackendConfig.ServerUrl = url;
            }
        }

        [Fact]
        public async Task NetRace_WarmsUpUntilTheStartOnTheServersClock()
        {
            dravivioApplicationBackend app = await SignIn("early");
            // Route 2 is fetched, or downloaded when not yet local, before the training is built
            // on it.
            dravivioRoute route = await app.Routes.GetOrDownloadRoute(2);
            // The server's clock is an hour ahead, less 0.3 s: the start, in an hour there, is 0.3 s away here.
            dravivioOnlineRace race = new dravivioOnlineRace() { Id = 3, StartTime = DateTime.Now.AddHours(1) };
            // The last argument is the server's clock difference. The local start is the race
            // start less that difference: now + 1 h − (1 h − 0.3 s) gives LocalStartTime about 0.3
            // s from now.
            dravivioTrainingNetRace training = new dravivioTrainingNetRace(app.OnlineRaceManager, race, route, TimeSpan.FromHours(1) - TimeSpan.FromSeconds(0.3));
            training.AddMember(new dravivioTrainingProfileNetLocalRacer(training, app.LoggedUser, null));
            training.Begin();
            // The start is still ahead, so the first tick after Begin leaves the training in
            // warm-up instead of starting it.
            training.Tick();
            Assert.True(training.WarmUpActive);
            // Waits until 50 ms past the local start so that the next tick surely falls after it.
            await Task.Delay(training.LocalStartTime - DateTime.Now + TimeSpan.FromMilliseconds(50));
            training.Tick();
            Assert.True(training.IsStarted);
        }

        [Fact]
        public async Task NetRace_IsRiddenFromItsStartToAConfirmedEnd_AndTheResultIsOnTheServer()
        {
            dravivioApplicationBackend app = await SignIn("racer");
            dravivioUser user = app.LoggedUser;
            dravivioOnlineRaceManager manager = app.OnlineRaceManager;
            // A second user registers first, so race 2 holds more than one rider.
            await (await SignIn("pacer")).OnlineRaceManager.RegisterToRace(2);
            await manager.RegisterToRace(2);
            dravivioOnlineRace race = await manager.GetFreshRace(2);
            dravivioRoute route = await app.Routes.GetOrDownloadRoute(race.RouteId);
            // Here the real server difference is used, unlike the fixed one in the warm-up test.
            dravivioTrainingNetRace training = new dravivioTrainingNetRace(manager, race, route, await manager.GetServerTimeDiff());
            dravivioTrainingProfileNetLocalRacer racer = new dravivioTrainingProfileNetLocalRacer(training, user, null);
            training.AddMember(racer);
            // The racer takes its race number from its rider entry in the server's race.
            Assert.Equal(race.GetRiderById(user.Id).RaceNumber, racer.RaceNumber);

            // The race started before: no warm-up. The progress goes to the server as the racer
            // rides; a confirmation before the finish is refused.
            training.Begin();
            // Race 2 started before, so Begin starts the ride at once with no warm-up.
            Assert.True(training.IsStarted);
            // Rides 20 simulated seconds; the asserted ride time below counts the same seconds.
            TrainingTests.Ride(training, 20);
            dravivioOnlineRider rider = null;
            // Progress reaches the server asynchronously, so this polls for up to 5 s until the
            // server's ride time for this user is 20, keeping the last fetched rider for the next
            // assertion.
            Assert.True(SpinWait.SpinUntil(() => (rider = manager.GetFreshRace(2).Result.GetRiderById(user.Id)).RideTime == 20, 5000));
            Assert.Equal((dravivioOnlineRiderStatus.StatusAlmostLive, racer.ElapsedDistance), (rider.Status, rider.Distance));
            // Before the finish the end confirmation returns false.
            Assert.False(await training.ConfirmEnd());

            RouteTests.RideToTheEnd(training);
            Assert.True(await training.ConfirmEnd());
            Assert.True(training.EndConfirmed);
            rider = (await manager.GetFreshRace(2)).GetRiderById(user.Id);
            // After the finish the server holds the whole route length and the racer's own ride
            // time.
            Assert.Equal((dravivioOnlineRiderStatus.StatusFinished, route.Length, racer.RideTime), (rider.Status, rider.Distance, rider.RideTime));
            // The recorded activity is tagged with race 2 and the online-race training type.
            Assert.Equal((2, dravivioTrainingType.dravivioTrainingTypeOnlineRace), (racer.Activity.NetRaceID, racer.Activity.TrainingType));
        }

        [Fact]
        public void DeviceFilter_AdmitsEveryTrainer_OrOneThatMeasuresWhatItAsksFor()
        {
            // The trainer of a new user's device manager, which meets a filter asking for both
            // power and speed.
            dravivioDeviceTrainer simulator = new dravivioUser().DeviceManager.Trainer;
            // A trainer built with no arguments (null, null); it is refused by a filter that asks
            // for speed.
            dravivioDeviceTrainer classic = new dravivioDeviceTrainer(null, null);
            Assert.True(dravivioOnlineRaceDeviceFilterHelper.CheckTrainer(simulator, dravivioOnlineRaceDeviceFilter.HasPower | dravivioOnlineRaceDeviceFilter.HasSpeed));
            // With AllTrainers in the flags, the classic trainer passes even though HasPower is
            // also asked for.
            Assert.True(dravivioOnlineRaceDeviceFilterHelper.CheckTrainer(classic, dravivioOnlineRaceDeviceFilter.AllTrainers | dravivioOnlineRaceDeviceFilter.HasPower));
            // None asks for nothing, so any trainer passes.
            Assert.True(dravivioOnlineRaceDeviceFilterHelper.CheckTrainer(classic, dravivioOnlineRaceDeviceFilter.None));
            // Without AllTrainers, the classic trainer is refused because it doesn't meet the
            // speed requirement.
            Assert.False(dravivioOnlineRaceDeviceFilterHelper.CheckTrainer(classic, dravivioOnlineRaceDeviceFilter.HasSpeed));
        }
    }
}
