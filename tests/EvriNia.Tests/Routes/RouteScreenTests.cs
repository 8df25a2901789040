using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using alroVel.Route;
using alroVel.User;
using EvriNia.Main;
using EvriNia.Routes.Messages;
using EvriNia.Routes.PreTraining;
using EvriNia.Tests.Api;
using Xunit;
using static EvriNia.Tests.Screens.Screens;

namespace EvriNia.Tests.Routes
{
    /// <summary>
    /// The route's pre-training, through its view model.
    /// </summary>
    [Collection("Backend")]
    public class RouteScreenTests
    {
        /// <summary>
        /// The texts the main window is asked to show.
        /// </summary>
        private class Shown : IHandle<NotificationMessage>
        {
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
            dravivioRouteOverview premium = Assert.Single(await IoC.Get<dravivioRouteManager>().FindRoutes(new dravivioRouteManagerFindRequest() { Name = "summit" }));
            Assert.True(premium.Premium);

            new PretrainingViewModel(new dravivioRouteOverview() { ID = 9, Premium = true }).Handle(new StartRouteTrainingRequest(false));
            Assert.Equal(EvriNia.Routes.Resources.errRouteNoGpsNoVideo, shown.Texts.Last());
            PretrainingViewModel pretraining = new PretrainingViewModel(premium);
            Assert.Equal(EvriNia.Training.Resources.errPremiumRoute, pretraining.PretrainingChecker.Message);
            pretraining.Handle(new StartRouteTrainingRequest(false));
            Assert.True(SpinWait.SpinUntil(() => shown.Texts.Last() == EvriNia.Training.Resources.errPremiumRoute, 5000));
        }
    }
}
