/*
 * View-model tests of a route's pre-training and of the ride window. Shown records the
 * notification texts the main window is asked to show. The pre-training test checks which refusal
 * comes first: a route without GPS or video, then a premium route for a free user. The ride-window
 * test checks that the load target follows the slope under the rider, and that the on-screen
 * partner's trainer is stopped together with the ride.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using alroVel;
using alroVel.Route;
using alroVel.Training.Profile;
using alroVel.User;
using EvriNia.Main;
using EvriNia.Routes.Messages;
using EvriNia.Routes.PreTraining;
using EvriNia.Routes.Training;
using EvriNia.Tests.Activities;
using EvriNia.Tests.Api;
using EvriNia.Tests.Training;
using Xunit;
using static EvriNia.Tests.Screens.Screens;

namespace EvriNia.Tests.Routes
{
    /// <summary>
    /// The route's pre-training and the ride's window, through their view models.
    /// </summary>
    [Collection("Backend")]
    public class RouteScreenTests
    {
        /// <summary>
        /// The texts the main window is asked to show.
        /// </summary>
        private class Shown : IHandle<NotificationMessage>
        {
            /// <summary>
            /// Only NotificationMessage texts are kept, in arrival order.
            /// </summary>
            public readonly List<string> Texts = new List<string>();

            public void Handle(NotificationMessage message)
            {
                Texts.Add(message.Text);
            }
        }

        [Fact]
        public async Task Pretraining_RefusesARouteWithoutGpsOrVideo_ThenAPremiumRouteToAFreeUser()
        {
            dravivioUsersManager users = await Start("freebie");
            Shown shown = new Shown();
            IoC.Get<IEventAggregator>().SubscribeOnPublishedThread(shown);
            // Searching by name finds exactly one route, and that route is premium.
            dravivioRouteOverview premium = Assert.Single(await IoC.Get<dravivioRouteManager>().FindRoutes(new dravivioRouteManagerFindRequest() { Name = "summit" }));
            Assert.True(premium.Premium);

            // An overview with only an id and the premium flag has no GPS or video, and that
            // refusal is shown first.
            new PretrainingViewModel(new dravivioRouteOverview() { ID = 9, Premium = true }).Handle(new StartRouteTrainingRequest(false));
            Assert.Equal(EvriNia.Routes.Resources.errRouteNoGpsNoVideo, shown.Texts.Last());
            PretrainingViewModel pretraining = new PretrainingViewModel(premium);
            // The checker holds the premium refusal before any start is asked for.
            Assert.Equal(EvriNia.Training.Resources.errPremiumRoute, pretraining.PretrainingChecker.Message);
            pretraining.Handle(new StartRouteTrainingRequest(false));
            // The start request is handled asynchronously, so this polls for up to 5 s for the
            // premium refusal.
            Assert.True(SpinWait.SpinUntil(() => shown.Texts.Last() == EvriNia.Training.Resources.errPremiumRoute, 5000));
        }

        [Fact]
        public async Task RideWindow_TargetsTheSlopeUnderTheRider_AndItsScreenMemberLeavesWithIt()
        {
            dravivioUser user = (await Start("windowed")).LoggedUser;
            dravivioUser partner = await ActivityManagerTests.SignIn("neighbour");
            // Flat for 500 m, then 6 %.
            dravivioTrainingProfile training = new dravivioTrainingProfile(await IoC.Get<dravivioRouteManager>().GetOrDownloadRoute(2), false);
            dravivioTrainingProfileLocalUser rider = new dravivioTrainingProfileLocalUser(training, user, null);
            dravivioTrainingProfileLocalUser member = new dravivioTrainingProfileLocalUser(training, partner, null);
            training.AddMember(rider);
            training.AddMember(member);
            // The window is for the rider, with the partner passed in as a member shown on the
            // same screen.
            RouteRiderViewModel window = new RouteRiderViewModel(rider, new List<dravivioTrainingProfileLocalUser>() { member });
            training.Begin();
            // Ticks past 600 m, beyond the change of slope at 500 m, plus one more tick.
            while (rider.ElapsedDistance < 600)
                training.Tick();
            training.Tick();
            // The load target follows the 6 % slope, within three decimals, in percent.
            Assert.Equal(6, window.LoadControl.TargetLoad, 3);
            Assert.Equal("%", window.LoadControl.Unit);
            // The single on-screen member gets its own rider view model.
            RouteRiderViewModel shown = Assert.Single(window.ScreenMembers);
            // The trainer's values come on its own timer.
            Assert.True(SpinWait.SpinUntil(() => shown.Power == 150, 5000));
            // The member's distance is shown in kilometres, and the partner's trainer really reads
            // 150 W.
            Assert.Equal((member.ElapsedDistance / 1000, 150.0), (shown.Distance, TrainingTests.Trainer(partner, dravivioAttribute.Power)));

            // Calls the non-public DoUnload through reflection: the ride stops and the partner's
            // trainer goes back to 100 W.
            typeof(ViewModelBase).GetMethod("DoUnload", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, null);
            Assert.False(training.IsStarted);
            Assert.Equal(100, TrainingTests.Trainer(partner, dravivioAttribute.Power));
        }
    }
}
