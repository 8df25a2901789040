/*
 * Tests notification, career-task and challenge loading for signed-in users against the backend
 * fixture shared by the Backend collection. Each test signs in a user of its own, so their server
 * data stay apart. The career and challenge tests import rides first and check the progress
 * reported for them. The notification test follows a read mark from a local save to the server's
 * store and back through reloads.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using alroVel;
using alroVel.Activity;
using alroVel.Challenge;
using alroVel.Notification;
using alroVel.Training;
using alroVel.User;
using Backend;
using EvriNia.Tests.Activities;
using EvriNia.Tests.Api;
using Xunit;

namespace EvriNia.Tests.Notifications
{
    /// <summary>
    /// The user's notifications and career tasks from the backend stand-in.
    /// </summary>
    [Collection("Backend")]
    public class NotificationTests
    {
        private readonly BackendFixture backend;

        public NotificationTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        [Fact]
        public async Task Notifications_Load_AndAReadMarkIsKeptHereAndOnTheServer()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("reader");
            dravivioApplicationBackend app = new dravivioApplicationBackend() { LoggedUser = user };
            // The race registration comes before the first load, which must return exactly one
            // EventRouteScheduled and one RouteReady notification.
            await app.OnlineRaceManager.RegisterToRace(4);
            dravivioNotificationManager manager = new dravivioNotificationManager(app);
            dravivioNotification[] loaded = await manager.LoadNotifications();
            Assert.Equal(new[] { dravivioNotificationType.EventRouteScheduled, dravivioNotificationType.RouteReady }, loaded.Select(n => n.Type).OrderBy(t => t));
            dravivioNotification race = loaded.Single(n => n.Type == dravivioNotificationType.EventRouteScheduled);
            // The route notification carries the value "2", has neither read mark set, and was
            // created within the last five minutes.
            Assert.Equal(("2", false, false), (race.Value, race.IsReadAny, race.IsReadLocal));
            Assert.InRange((DateTime.Now - race.Created).TotalMinutes, 0, 5);

            bool readAnyChanged = false;
            // Setting the local mark must also raise a change of IsReadAny.
            race.PropertyChanged += (sender, e) => readAnyChanged |= e.PropertyName == "IsReadAny";
            race.IsReadLocal = true;
            race.Save();
            Assert.True(readAnyChanged);
            BackendUser backendUser = backend.Store.FindSession(user.Session);
            // Polls for up to five seconds for the store's read flag, since Save is not awaited.
            Assert.True(SpinWait.SpinUntil(() => (bool)backend.Store.FindNotifications(backendUser).Single(n => (int)n["id"] == race.Id)["read"], 5000));
            dravivioNotification[] again = await manager.LoadNotifications();
            // A reload keeps both marks on the read notification and leaves the other one unread.
            Assert.Equal((true, true), (again.Single(n => n.Id == race.Id).IsReadLocal, again.Single(n => n.Id == race.Id).IsReadAny));
            Assert.False(again.Single(n => n.Id != race.Id).IsReadAny);

            // Read elsewhere: without the mark here, the server's still counts.
            File.Delete(Path.Combine(user.DataDir.FullName, "Notifications.json"));
            dravivioNotification elsewhere = (await manager.LoadNotifications()).Single(n => n.Id == race.Id);
            Assert.Equal((false, true), (elsewhere.IsReadLocal, elsewhere.IsReadAny));
        }

        [Fact]
        public async Task CareerTasks_Load_WithTheProgressOfTheUploadedRides()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("careerist");
            dravivioUsersManager users = new dravivioUsersManager(new dravivioApplicationBackend() { LoggedUser = user });
            Assert.DoesNotContain(await users.GetCareerTasks(), t => t.IsFinished);

            dravivioActivityManager activities = new dravivioActivityFileBasedManager(user);
            // The FTP-test ride has distance 25400 and the route ride 1500. Together they make
            // 26900, which the multi-task reports as UserValue 26 against a Value of 100.
            dravivioActivity test = ActivityManagerTests.Ride(activities, DateTime.Now.AddDays(-1), 200);
            test.TrainingType = dravivioTrainingType.FTPTest;
            test.Distance = 25400;
            dravivioActivity lake = ActivityManagerTests.Ride(activities, DateTime.Now, 150);
            lake.VirtualRouteId = 1;
            // Not the whole route: no record of it that other tests would see.
            lake.Distance = 1500;
            await activities.ImportActivity(test);
            await activities.ImportActivity(lake);

            dravivioUserCareerTask[] tasks = await users.GetCareerTasks();
            Assert.Equal(new[]
            {
                (dravivioUserCareerTaskType.FtpTest, true), (dravivioUserCareerTaskType.Route, true), (dravivioUserCareerTaskType.ChallengeDistance, true),
                (dravivioUserCareerTaskType.ChallengeDistanceTotal, false), (dravivioUserCareerTaskType.ChallengePower, false),
            }, tasks.Select(t => (t.Type, t.IsFinished)));
            dravivioUserCareerTask total = tasks.Single(t => t.IsMultiTask);
            Assert.Equal((26, 100), (total.UserValue, total.Value));
            // The Route task's Value equals the ride's VirtualRouteId of 1.
            Assert.Equal(1, tasks.Single(t => t.Type == dravivioUserCareerTaskType.Route).Value);
        }

        [Fact]
        public async Task Challenges_Load_WithTheProgressOfTheUploadedRides()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("challenger");
            dravivioChallengeManager manager = new dravivioChallengeManager(new dravivioApplicationBackend() { LoggedUser = user });
            dravivioActivityManager activities = new dravivioActivityFileBasedManager(user);
            dravivioActivity lake = ActivityManagerTests.Ride(activities, DateTime.Now, 150);
            lake.VirtualRouteId = 1;
            lake.Distance = 1500;
            await activities.ImportActivity(lake);

            // Challenges are compared in the order returned, each as a pair of UserValue and
            // Value.
            Assert.Equal(new[] { (1, 300), (2, 1000), (1, 10) }, (await manager.GetChallenges()).Select(c => (c.UserValue, c.Value)));
            dravivioChallenge climb = await manager.GetChallenge(2);
            Assert.Equal("Monthly climb", climb.Name);
            // Challenge 2, fetched by itself, has a window that includes the current time.
            Assert.InRange(DateTime.Now, climb.Start, climb.End);
        }
    }
}
