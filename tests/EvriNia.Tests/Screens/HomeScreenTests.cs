/*
 * Checks the home screens' view models against a freshly registered backend. Each test signs a
 * user in through Start or AppServices.Register and runs the view's DoLoad through Load. It then
 * polls with SpinWait until the asynchronous load fills the property under test. The class also
 * subscribes itself to the IoC event aggregator, so every NotificationMessage text is appended to
 * error, which the tests compare with the texts they expect. Tests in the "Backend" collection
 * share it and are not run in parallel with each other.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using alroVel.Activity;
using alroVel.Device.Trainer;
using alroVel.Notification;
using alroVel.User;
using EvriNia.Activities;
using EvriNia.Challenges;
using EvriNia.Main;
using EvriNia.RightBar;
using EvriNia.Settings;
using EvriNia.User;
using EvriNia.Tests.Activities;
using Xunit;
using static EvriNia.Tests.Screens.Screens;

namespace EvriNia.Tests.Screens
{
    /// <summary>
    /// Menu › Dashboard, the notifications, Menu › Career, Menu › Challenges and Menu › Settings,
    /// through their view models. Opening a screen makes a WPF view, which the tests can't load:
    /// they follow the ways that end without one.
    /// </summary>
    [Collection("Backend")]
    public class HomeScreenTests : IHandle<NotificationMessage>
    {
        /// <summary>
        /// Null means no message has arrived. Because C# treats null + text as the text, the first
        /// message gives exactly its own text.
        /// </summary>
        private string error;

        void IHandle<NotificationMessage>.Handle(NotificationMessage message)
        {
            // Appending instead of replacing lets the dashboard test count the failures: two
            // identical texts in a row prove exactly two messages. SubscribeOnPublishedThread runs
            // this on the publisher's thread, which is why the tests poll for it.
            error += message.Text;
        }

        [Fact]
        public async Task Shell_ShowsTheMenuOnlyWhileAUserIsSignedIn()
        {
            // The shell is fetched only after Register, so it comes from this fresh registration,
            // in which no user is signed in yet.
            dravivioUsersManager users = AppServices.Register(new SimpleContainer(), new alroVel.dravivioApplicationBackend());
            ShellViewModel shell = IoC.Get<ShellViewModel>();
            Assert.Null(shell.Menu);
            Assert.True(await users.SignIn("shell", "secret"));
            // Same, not merely equal: the shell's menu is the container's MenuViewModel instance.
            Assert.Same(IoC.Get<MenuViewModel>(), shell.Menu);
            // What Menu › Logout does before it shows the sign-in.
            users.SignOut();
            Assert.Null(shell.Menu);
        }

        [Fact]
        public async Task Dashboard_ShowsTheNewestTwenty_AndStartsOneAtATime()
        {
            dravivioUsersManager users = await Start("dasher");
            DateTime start = DateTime.Now.AddDays(-1);
            // Since 8 and 21 share no factor, i * 8 % 21 visits every hour 0..20 exactly once in a
            // scrambled order (0, 8, 16, 3, 11, ...). The list must therefore sort the rides
            // itself rather than keep the order in which they were saved.
            for (int i = 0; i < 21; i++)
            {
                dravivioActivity ride = users.ActivityManager.CreateNewActivity();
                ride.StartTime = start.AddHours(i * 8 % 21);
                ride.Save();
            }
            LatestActivitiesViewModel latest = Load(new LatestActivitiesViewModel());
            // h = 1..20 gives start+20 h down to start+1 h: the twenty newest rides, newest first.
            // The ride at hour 0 falls off.
            Assert.Equal(Enumerable.Range(1, 20).Select(h => start.AddHours(21 - h)), latest.Activities.Select(a => a.StartTime));
            users.ActivityManager.CreateNewActivity().Save();
            // No second Load: saving a new ride is expected to refresh the list in place. The list
            // keeps 20 items, and the newest of all the stored rides is now first.
            Assert.Equal((20, users.ActivityManager.ActivityInfos.Max(a => a.StartTime)), (latest.Activities.Length, latest.Activities[0].StartTime));

            // A second click while the first loads starts nothing; after a failed load one may try again.
            IoC.Get<IEventAggregator>().SubscribeOnPublishedThread(this);
            // An Id the backend doesn't have, so the download fails. Its name "gone" reappears in
            // the expected message.
            dravivioActivityInfo gone = new dravivioActivityInfo() { Id = 9999, ActivityName = "gone" };
            latest.Start(gone);
            latest.Start(gone);
            // After the first of the two quick starts fails, one message is there. The 5000 ms is
            // only an upper bound on waiting.
            Assert.True(SpinWait.SpinUntil(() => error != null, 5000));
            latest.Start(gone);
            string text = "The activity gone could not be downloaded. Check your internet connection and try again.";
            Assert.True(SpinWait.SpinUntil(() => error.Length >= 2 * text.Length, 5000));
            // The pause gives a stray third message time to arrive, so that the exact comparison
            // below can catch it.
            Thread.Sleep(200);
            Assert.Equal(text + text, error);
        }

        [Fact]
        public async Task Notifications_ReadKeepsTheMark_AndGoesWhereTheTypeSays()
        {
            dravivioUsersManager users = await Start("noticer");
            NotificationsViewModel bar = Load(new NotificationsViewModel());
            // DoLoad fetches the notifications in the background, so the list starts null.
            Assert.True(SpinWait.SpinUntil(() => bar.Notifications != null, 5000));
            // Single: a new user is expected to have exactly one notification, an unread
            // RouteReady.
            NotificationViewModel welcome = bar.Notifications.Single();
            Assert.Equal((dravivioNotificationType.RouteReady, false), (welcome.Notification.Type, welcome.IsReadAny));

            // Ids that are no numbers: the starters say so instead of opening the pre-training. The
            // item's handler of the notification's changes names the WPF-typed icon: taken off.
            IoC.Get<IEventAggregator>().SubscribeOnPublishedThread(this);
            welcome.Notification.Value = "one";
            // A field-like event is stored in a private field of the same name. Setting that field
            // to null drops every subscriber at once, the item's handler included.
            typeof(dravivioNotification).GetField("PropertyChanged", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(welcome.Notification, null);
            welcome.Read();
            Assert.True(welcome.IsReadAny);
            // Reloading through the manager shows that the read mark was stored, not only kept on
            // the item.
            Assert.True((await IoC.Get<dravivioNotificationManager>().LoadNotifications()).Single().IsReadLocal);
            foreach (dravivioNotificationType type in new[] { dravivioNotificationType.WorkoutReady, dravivioNotificationType.ChallengeWon })
                new NotificationViewModel(new dravivioNotification() { Type = type, Value = "x", IsReadLocal = true }, users.LoggedUser, IoC.Get<IEventAggregator>()).Read();
            Assert.Equal("Route id=oneWorkout id=xChallenge id=x", error);
        }

        [Fact]
        public async Task Career_ShowsTheTasks_InTheUsersUnits()
        {
            dravivioUsersManager users = await Start("climber");
            // The unit system is set before the load, so the task texts come out in feet.
            users.LoggedUser.UnitSystem = dravivioUser.dravivioUserUnitSystem.Imperial;
            MyCareerViewModel career = Load(new MyCareerViewModel());
            Assert.True(SpinWait.SpinUntil(() => career.Tasks != null, 5000));
            // Five tasks; the last one has no name.
            Assert.Equal(new[] { "FTP test", "Route", "Challenge", "Challenge", null }, career.Tasks.Select(t => t.Name));
            // The fourth task shows a "done / total" progress, while the third has none.
            Assert.Equal(("0 / 100", null), (career.Tasks[3].Progress, career.Tasks[2].Progress));
            Assert.Equal(("Ride Lakeside Road.", "Climb 1641 ft in one ride."), (career.Tasks[1].Description, career.Tasks[4].Description));
            // The climbing task opens nothing.
            IoC.Get<IEventAggregator>().SubscribeOnPublishedThread(this);
            career.Tasks[4].Open();
            // Still null: opening the climbing task published no message.
            Assert.Null(error);
        }

        [Fact]
        public async Task Challenges_ListTheUsersOnes_WithTheChosenOne()
        {
            dravivioUsersManager users = await Start("rival");
            dravivioActivity lake = ActivityManagerTests.Ride(users.ActivityManager, DateTime.Now, 150);
            lake.VirtualRouteId = 1;
            lake.Distance = 1500;
            // The ride is imported before the screen loads, so the user values listed below
            // include it.
            await users.ActivityManager.ImportActivity(lake);

            ChallengesViewModel challenges = Load(new ChallengesViewModel(2));
            Assert.True(SpinWait.SpinUntil(() => challenges.Challenges != null, 5000));
            Assert.Equal(new[] { 1, 2, 1 }, challenges.Challenges.Select(c => c.UserValue));
            // Before any Open, the selected challenge is the one named Monthly climb. Open then
            // replaces it with the listed one whose Id is 1.
            Assert.Equal(("Monthly climb", 1000), (challenges.Challenge.Name, challenges.Challenge.Value));
            challenges.Open(challenges.Challenges[0]);
            Assert.Equal(1, challenges.Challenge.Id);

            IoC.Get<IEventAggregator>().SubscribeOnPublishedThread(this);
            // "two" is no number, so the starter reports it instead of opening the detail.
            new ChallengeDetailStarter().Start("two");
            Assert.Equal("Challenge id=two", error);
        }

        [Fact]
        public async Task Settings_KeepTheChosenTrainer_AndShowThePlainVersion()
        {
            dravivioUsersManager users = await Start("fitter");
            SettingsViewModel settings = new SettingsViewModel();
            // With no trainer chosen yet, the Simulator entry is selected.
            Assert.Equal(SettingsViewModel.Simulator, settings.Trainer);
            // Trainers also holds the Simulator entry, so OfType keeps only the real trainer types
            // before the search.
            dravivioTrainerType kickr = settings.Trainers.OfType<dravivioTrainerType>().First(t => t.TrainerClass == dravivioTrainerTypeClass.WAHOO_SMART1);
            settings.Trainer = kickr;
            // Resume builds a new signed-in user from the session, so the fresh SettingsViewModel
            // below can only see the choice if it was stored. The check compares Ids because the
            // objects differ, and as/?. turn a Simulator answer into a failed match instead of an
            // exception.
            Assert.True(await users.Resume(users.LoggedUser.Session));
            Assert.Equal(kickr.Id, (new SettingsViewModel().Trainer as dravivioTrainerType)?.Id);

            // Only the part before '+' is kept, the semantic-version build metadata being dropped.
            Assert.Equal("1.2.3", AboutViewModel.VersionToHuman("1.2.3+5f0c1e9"));
        }
    }
}
