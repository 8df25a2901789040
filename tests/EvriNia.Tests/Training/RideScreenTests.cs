/*
 * Checks the free-ride and FTP-test screens through their view models on the simulator trainer.
 * The nested subclasses expose the protected _training and take over ShowActivityDetail, so a
 * ride's end records its activity instead of opening a view. The tests call Begin and Tick on that
 * training themselves, using TrainingTests' Ride and Trainer to read what the simulated resistance
 * device was given.
 */
using System;
using System.Threading.Tasks;
using alroVel;
using alroVel.Activity;
using alroVel.Route;
using alroVel.Training;
using alroVel.User;
using EvriNia.Activities;
using EvriNia.Activities.Detail;
using EvriNia.OtherRides;
using EvriNia.OtherRides.Training;
using Xunit;
using static EvriNia.Tests.Screens.Screens;
using static EvriNia.Tests.Training.TrainingTests;

namespace EvriNia.Tests.Training
{
    /// <summary>
    /// The free ride's and the FTP test's screens, through their view models on the simulator; the
    /// tests drive the seconds, and the detail that a ride's end opens is only noted.
    /// </summary>
    [Collection("Backend")]
    public class RideScreenTests
    {
        /// <summary>
        /// Detail stays null until the screen would open the ride's detail, which lets the tests
        /// see exactly when that happens.
        /// </summary>
        private class FreeRide : TrainingViewModel
        {
            public dravivioActivity Detail;
            public dravivioTraining Ride { get { return _training; } }
            protected override void ShowActivityDetail(dravivioActivity activity) { Detail = activity; }
            // The view's video player is a WPF type, which the tests can't load.
            protected override void OnStateChanged(dravivioTraining training) { }
        }

        private class FtpTest : FtpTestViewModel
        {
            public dravivioActivity Detail;
            public dravivioTraining Ride { get { return _training; } }
            protected override void ShowActivityDetail(dravivioActivity activity) { Detail = activity; }
        }

        [Fact]
        public async Task FreeRide_TheLoadKeepsWithinItsLimits_AndReachesTheTrainer()
        {
            dravivioUser user = (await Start("loader")).LoggedUser;
            FreeRide ride = new FreeRide();
            ride.ShowSettings();
            ride.Settings.SlopeMode = false;
            ride.Ride.Begin();
            // A step is FreeRideSettings.ChangeOffset, 1 W, whatever the offset: 100 W down to 0 W.
            for (int i = 0; i < 101; i++)
                ride.ChangeLoad(-1);
            // The Tick passes the target on to the trainer, which is why the trainer's value is
            // read only after it.
            ride.Ride.Tick();
            Assert.Equal((0f, 0.0), (ride.LoadControl.TargetLoad, Trainer(user, dravivioAttribute.Power)));
            ride.ChangeLoad(0.5f);
            ride.Ride.Tick();
            Assert.Equal((1f, "W", 1.0), (ride.LoadControl.TargetLoad, ride.LoadControl.Unit, Trainer(user, dravivioAttribute.Power)));

            ride.Settings.SlopeMode = true;
            // Switching to slope mode resets the target to 0 and the unit to %, and a step down
            // from 0 % stays at 0 %.
            ride.ChangeLoad(-1);
            Assert.Equal((0f, "%"), (ride.LoadControl.TargetLoad, ride.LoadControl.Unit));
            // 31 steps up stop at 30 %, one step past the top.
            for (int i = 0; i < 31; i++)
                ride.ChangeLoad(1);
            ride.Ride.Tick();
            // The simulated rider pushes 150 W up the 30 % slope.
            Assert.Equal(30f, ride.LoadControl.TargetLoad);
            // The last argument compares to 6 decimal places, the speed being computed from 150 W
            // and the rider's plus bike's weight.
            Assert.Equal(dravivioRouteMath.GetSpeedFromWat(150, user.Weight + user.Bike.Weight, 30), Trainer(user, dravivioAttribute.Speed), 6);
            ride.Settings.SlopeMode = false;
        }

        [Fact]
        public async Task FreeRide_OfAFreeAccount_StopsAfterAnHour_AndItsEndOpensTheDetail()
        {
            await Start("hour");
            FreeRide ride = new FreeRide();
            ride.Ride.Begin();
            // 3610 ticks run past the hour, but only 3601 seconds are counted.
            Ride(ride.Ride, 3610);
            Assert.True(ride.IsTimeLimitOver && ride.IsPaused && !ride.AllowAutoResume);
            // Its Pause button doesn't take it on.
            ride.Pause();
            Assert.True(ride.IsPaused);
            Assert.Equal(TimeSpan.FromSeconds(3601), ride.Time);
            Assert.True(ride.Power > 0 && ride.Distance > 10);
            Assert.Null(ride.Detail);

            ride.Finish();
            // One value per counted second: 3601. Detail is set only once Finish runs.
            Assert.Equal(3601, ride.Detail.Timeseries[0].Values.Count);
        }

        [Fact]
        public async Task FtpTest_RiddenToItsEnd_OpensTheDetail_WhichShowsTheNewFtp()
        {
            dravivioUser user = (await Start("tester")).LoggedUser;
            user.FTP = 240;
            FtpTest test = new FtpTest();
            test.Ride.Begin();
            Ride(test.Ride, 700);
            // After 700 s the test is in its measuring part, holding 240 × 1.05 = 252 W with 1100
            // s left.
            Assert.Equal(("FTP measuring", 240 * 1.05f, TimeSpan.FromSeconds(1100)), (test.Part, test.LoadControl.TargetLoad, test.TimeLeft));
            Assert.Equal(252, Trainer(user, dravivioAttribute.Power));
            Assert.NotNull(test.Instruction);
            // The remaining ticks take the test to its end by itself, which fills Detail.
            Ride(test.Ride, 1400);

            Load(new ActivityDetailViewModel(test.Detail));
            SummaryViewModel summary = new SummaryViewModel();
            // The summary is built and subscribed only after the detail has loaded. It is then
            // expected to show an FtpTestResultViewModel as its extension.
            summary.Subscribe();
            FtpTestResultViewModel result = Assert.IsType<FtpTestResultViewModel>(summary.ViewExtension);
            // 95 % of the 252 W held for the 20 minutes.
            Assert.Equal((true, 240, 239), (result.Success, result.OldValue, result.NewValue));
        }
    }
}
