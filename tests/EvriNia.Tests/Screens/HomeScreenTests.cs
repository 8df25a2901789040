using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using alroVel.Activity;
using alroVel.Device.Trainer;
using alroVel.User;
using EvriNia.Challenges;
using EvriNia.Main;
using EvriNia.Settings;
using EvriNia.Tests.Activities;
using Xunit;
using static EvriNia.Tests.Screens.Screens;

namespace EvriNia.Tests.Screens
{
    /// <summary>
    /// Menu › Challenges and Menu › Settings, through their view models.
    /// </summary>
    [Collection("Backend")]
    public class HomeScreenTests : IHandle<NotificationMessage>
    {
        private string error;

        void IHandle<NotificationMessage>.Handle(NotificationMessage message)
        {
            error = message.Text;
        }

        [Fact]
        public async Task Challenges_ListTheUsersOnes_WithTheChosenOne()
        {
            dravivioUsersManager users = await Start("rival");
            dravivioActivity lake = ActivityManagerTests.Ride(users.ActivityManager, DateTime.Now, 150);
            lake.VirtualRouteId = 1;
            lake.Distance = 1500;
            await users.ActivityManager.ImportActivity(lake);

            ChallengesViewModel challenges = Load(new ChallengesViewModel(2));
            Assert.True(SpinWait.SpinUntil(() => challenges.Challenges != null, 5000));
            Assert.Equal(new[] { 1, 2, 1 }, challenges.Challenges.Select(c => c.UserValue));
            Assert.Equal(("Monthly climb", 1000), (challenges.Challenge.Name, challenges.Challenge.Value));
            challenges.Open(challenges.Challenges[0]);
            Assert.Equal(1, challenges.Challenge.Id);

            IoC.Get<IEventAggregator>().SubscribeOnPublishedThread(this);
            new ChallengeDetailStarter().Start("two");
            Assert.Equal("Challenge id=two", error);
        }

        [Fact]
        public async Task Settings_KeepTheChosenTrainer_AndShowThePlainVersion()
        {
            dravivioUsersManager users = await Start("fitter");
            SettingsViewModel settings = new SettingsViewModel();
            Assert.Equal(SettingsViewModel.Simulator, settings.Trainer);
            dravivioTrainerType kickr = settings.Trainers.OfType<dravivioTrainerType>().First(t => t.TrainerClass == dravivioTrainerTypeClass.WAHOO_SMART1);
            settings.Trainer = kickr;
            Assert.True(await users.Resume(users.LoggedUser.Session));
            Assert.Equal(kickr.Id, (new SettingsViewModel().Trainer as dravivioTrainerType)?.Id);

            Assert.Equal("1.2.3", AboutViewModel.VersionToHuman("1.2.3+5f0c1e9"));
        }
    }
}
