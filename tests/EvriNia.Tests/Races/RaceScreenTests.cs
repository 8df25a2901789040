/*
 * View-model tests of the races screens. The Screens helpers (Start, Load) sign a user in, set up
 * the IoC container and load a view model. Messages published on the container's event aggregator
 * are captured by a Seen subscriber and asserted on. The injected BackendFixture lets a test
 * change server-side data mid-test: a race's start, a user's access. The tests cover list
 * selection and order, registration with the exclusion and password checks, the countdown on the
 * server's clock, and end confirmation through the training and through the ConfirmEnd dialog with
 * its buttons and remote control.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using alroVel.Device;
using alroVel.OnlineRace;
using alroVel.Route;
using alroVel.Training.NetRace;
using alroVel.User;
using Backend;
using EvriNia.Main;
using EvriNia.OnlineRaces;
using EvriNia.Routes.Messages;
using EvriNia.Tests.Api;
using EvriNia.Tests.Routes;
using EvriNia.Training;
using EvriNia.User;
using Xunit;
using static EvriNia.Tests.Screens.Screens;

namespace EvriNia.Tests.Races
{
    /// <summary>
    /// The races page's lists, a race's detail, the countdown and the end's confirmation, through
    /// their view models (the races of the stand-in's Races.json, as OnlineRaceTests tells them).
    /// </summary>
    [Collection("Backend")]
    public class RaceScreenTests
    {
        /// <summary>
        /// Gives direct access to the server's Store, so a test can move a race's start or change a
        /// user's access and then put it back.
        /// </summary>
        private readonly BackendFixture backend;

        public RaceScreenTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// The messages published, as the main window and the ride's window get them.
        /// </summary>
        private class Seen : IHandle<object>
        {
            /// <summary>
            /// Handle runs on whichever thread publishes, which may be a background one while the
            /// test reads, so a concurrent queue holds the messages.
            /// </summary>
            public readonly ConcurrentQueue<object> Messages = new ConcurrentQueue<object>();

            public void Handle(object message)
            {
                Messages.Enqueue(message);
            }

            public string LastText
            {
                // Text of the newest NotificationMessage; LINQ's Last throws if none has been
                // published yet.
                get { return Messages.OfType<NotificationMessage>().Last().Text; }
            }
        }

        private static Seen Listen()
        {
            Seen seen = new Seen();
            // Subscribes a fresh Seen to the container's aggregator, handling on the publisher's
            // thread, so it records only what is published from now on.
            IoC.Get<IEventAggregator>().SubscribeOnPublishedThread(seen);
            return seen;
        }

        private static int[] Ids(OnlineRaceListViewModelBase list)
        {
            // Loading fills Races asynchronously, so this waits up to 5 s for the list before
            // reading its ids in displayed order.
            Load(list);
            Assert.True(SpinWait.SpinUntil(() => list.Races != null, 5000));
            return list.Races.Select(r => r.Id).ToArray();
        }

        [Fact]
        public async Task Lists_SelectTheirRaces_EarliestFirst_TheFinishedNewestFirst()
        {
            await Start("lakeclub");
            // Registering to race 4 is what puts that race into this user's own list below.
            await IoC.Get<dravivioOnlineRaceManager>().RegisterToRace(4);
            BackendRace night = backend.Store.FindRace(4);
            DateTimeOffset start = night.Start;
            try
            {
                // Moves race 4's start three hours into the past on the server so it lists as
                // finished; the finally block restores it for the other tests.
                night.Start = DateTimeOffset.UtcNow.AddHours(-3);
                // The running race 2 is still listed with the scheduled ones, ahead of race 3
                // because it starts earlier.
                Assert.Equal(new[] { 2, 3 }, Ids(new ScheduledViewModel()));
                // Finished races come newest first: race 4 (moved to three hours ago) before race
                // 1.
                Assert.Equal(new[] { 4, 1 }, Ids(new FinishedViewModel()));
                // The user's own race, and the one he registered for.
                Assert.Equal(new[] { 4, 3 }, Ids(new MyRacesViewModel()));
            }
            finally
            {
                night.Start = start;
            }
        }

        [Fact]
        public async Task Register_ExcludesAUserWithoutSubscription_AsksThePassword_RefusesAWrongOne()
        {
            await Start("clubber");
            Seen seen = Listen();
            OnlineRacesRightBarViewModel rightBar = IoC.Get<OnlineRacesRightBarViewModel>();
            // Before the server is changed this user is excluded, and the right bar holds the
            // exclusion text.
            Assert.Equal(EvriNia.User.Resources.txtUserExcluded, rightBar.UserExcluded.Message);
            rightBar.CreateOnlineRace();
            // Creating a race as an excluded user only publishes the exclusion text.
            Assert.Equal(EvriNia.User.Resources.txtUserExcluded, seen.LastText);

            // Changes the user's access on the server and starts again, after which the user is no
            // longer excluded.
            backend.Store.SetFreeAccess("clubber", false);
            dravivioUser user = (await Start("clubber")).LoggedUser;
            // A new Seen for the new session, so LastText reflects only what follows.
            seen = Listen();
            Assert.Null(new UserExcludedViewModel().Message);
            dravivioOnlineRaceManager manager = IoC.Get<dravivioOnlineRaceManager>();
            // Synchronizing brings race 3, which has a password, into OnlineRaces.
            await manager.ForceSynchronize();
            dravivioOnlineRace club = manager.OnlineRaces.Single(r => r.Id == 3);
            OnlineRaceDetailViewModel detail = new OnlineRaceDetailViewModel(club);
            // Nothing typed: the password box shows, without an error.
            detail.Register();
            Assert.True(detail.ShowPassword);
            Assert.Null(seen.LastText);
            // Differs from the right password only in case; the backend refuses it.
            detail.Password = "Lake";
            detail.Register();
            // The published error joins the registration error text and the backend's error text
            // with " - ".
            Assert.Equal(OnlineRaces.Resources.errRegistration + " - " + EvriNia.Main.BackendErrors.Resources.api4012, seen.LastText);
            // After a refusal the password is cleared and the box stays shown for another try.
            Assert.Equal(("", true), (detail.Password, detail.ShowPassword));
            detail.Password = "lake";
            detail.Register();
            // The right password hides the box at once; registration itself completes
            // asynchronously, hence the polling below.
            Assert.False(detail.ShowPassword);
            Assert.True(SpinWait.SpinUntil(() => club.IsRiderRegistered(user.Id), 5000));
            detail.Unregister();
            Assert.True(SpinWait.SpinUntil(() => !club.IsRiderRegistered(user.Id), 5000));
        }

        [Fact]
        public async Task CountDown_CountsToTheStartOnTheServersClock()
        {
            dravivioUser user = (await Start("watcher")).LoggedUser;
            // The server's clock is an hour ahead of ours.
            typeof(ServerTimeService).GetProperty("TimeOffset").SetValue(IoC.Get<ServerTimeService>(), TimeSpan.FromHours(1));
            // On the server's clock the start is 90.5 s away. The extra half second keeps the
            // shown value at 00:01:30 despite the time spent before RefreshText.
            dravivioOnlineRace race = new dravivioOnlineRace() { StartTime = DateTime.Now.AddHours(1).AddSeconds(90.5) };
            OnlineRaceCountDown countDown = new OnlineRaceCountDown(race, user.Id);
            countDown.RefreshText();
            Assert.Equal(OnlineRaces.Resources.txtStartCountdown + " 00:01:30", countDown.Text);
            // At the start there, and after it: on our clock the start is still 30 minutes away.
            race.StartTime = DateTime.Now.AddHours(1);
            countDown.RefreshText();
            Assert.Equal(OnlineRaces.Resources.txtRaceStarted, countDown.Text);
            // A start 30 minutes ahead on our clock is already 30 minutes past on the server's, so
            // the race counts as started.
            race.StartTime = DateTime.Now.AddMinutes(30);
            countDown.RefreshText();
            Assert.Equal(OnlineRaces.Resources.txtRaceStarted, countDown.Text);
        }

        /// <summary>
        /// The user's ride of race 2, begun.
        /// </summary>
        private static async Task<dravivioTrainingNetRace> Race(dravivioOnlineRaceManager manager, dravivioUser user)
        {
            // The race is fetched fresh so its rider list matches the server at the time the
            // training is built.
            dravivioOnlineRace race = await manager.GetFreshRace(2);
            // A zero clock difference; race 2 is already running, so Begin starts the ride at
            // once.
            dravivioTrainingNetRace training = new dravivioTrainingNetRace(manager, race, await IoC.Get<dravivioRouteManager>().GetOrDownloadRoute(2), TimeSpan.Zero);
            training.AddMember(new dravivioTrainingProfileNetLocalRacer(training, user, null));
            training.Begin();
            return training;
        }

        [Fact]
        public async Task RaceEnd_WaitsForTheBackendsAnswer_WhichRefusesTheFinishOfAnUnregisteredRider()
        {
            dravivioUser user = (await Start("latecomer")).LoggedUser;
            dravivioOnlineRaceManager manager = IoC.Get<dravivioOnlineRaceManager>();
            // The window closes after a confirmation, and asks for it again after a refusal.
            dravivioTrainingNetRace training = await Race(manager, user);
            RouteTests.RideToTheEnd(training);
            // This user isn't registered to race 2, so the backend refuses the finish and the
            // confirmation task gives false.
            Assert.False(await training.EndConfirmation);
            // After registering, a new ride of the same race is built, and its finish is accepted.
            await manager.RegisterToRace(2);
            training = await Race(manager, user);
            RouteTests.RideToTheEnd(training);
            Assert.True(await training.EndConfirmation);
        }

        [Fact]
        public async Task ConfirmEnd_TriesAgainUntilTheServerHasTheFinish_OrExits_FromItsButtonsOrTheRemote()
        {
            dravivioUser user = (await Start("finisher")).LoggedUser;
            dravivioOnlineRaceManager manager = IoC.Get<dravivioOnlineRaceManager>();
            await manager.RegisterToRace(2);
            dravivioTrainingNetRace training = await Race(manager, user);
            Seen seen = Listen();
            // SetData hands the dialog the training and registers the dialog as remote-control
            // handler, which shows as a published registration message.
            ConfirmEndViewModel confirm = Load(new ConfirmEndViewModel());
            confirm.SetData(training);
            Assert.Same(confirm, seen.Messages.OfType<RegisterRemoteControlActionHandlerMessage>().Single(m => m.Register).Handler);
            // Counts the ExitTraining messages published so far; each exit path adds one.
            Func<int> exits = () => seen.Messages.Count(m => m == TrainingMessage.ExitTraining);

            // Before the finish the server refuses: the dialog stays.
            confirm.TryAgain();
            // MainProgressMessage.Hide marks that the server's answer came back; it refused, so
            // nothing exits.
            Assert.True(SpinWait.SpinUntil(() => seen.Messages.Contains(MainProgressMessage.Hide), 5000));
            Assert.Equal(0, exits());
            RouteTests.RideToTheEnd(training);
            // The middle remote button tries again; now past the finish, the server accepts and
            // the training exits once.
            confirm.OnRemoteControlAction(RemoteControlActionType.Middle);
            Assert.True(SpinWait.SpinUntil(() => exits() == 1, 5000));
            Assert.True(training.EndConfirmed);
            // The right remote button and Exit each leave as well, bringing the count to three.
            confirm.OnRemoteControlAction(RemoteControlActionType.Right);
            confirm.Exit();
            Assert.Equal(3, exits());
            // Calls the non-public DoUnload through reflection; unloading publishes the handler's
            // unregistration, checked next.
            typeof(ViewModelBase).GetMethod("DoUnload", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(confirm, null);
            Assert.Same(confirm, seen.Messages.OfType<RegisterRemoteControlActionHandlerMessage>().Single(m => !m.Register).Handler);
        }
    }
}
