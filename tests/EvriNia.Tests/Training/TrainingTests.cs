/*
 * Checks the training engine without view models. Each test signs in through
 * ActivityManagerTests.SignIn, builds a training, attaches a local rider with AddMember and drives
 * the clock with Ride or Tick. Trainer reads the value the user's resistance device was last
 * given, and Power reads an activity's power series. The tests cover the FTP test, the free ride's
 * power and slope, which trainer rides are deleted, kept locally or imported, and warm-up and
 * cool-down with a BLE remote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using alroVel;
using alroVel.Activity;
using alroVel.Device;
using alroVel.Device.BLE;
using alroVel.Device.WinBLE;
using alroVel.Training;
using alroVel.Training.FTPTest;
using alroVel.Training.Freeride;
using alroVel.User;
using EvriNia.Tests.Activities;
using EvriNia.Tests.Devices;
using Xunit;

namespace EvriNia.Tests.Training
{
    /// <summary>
    /// Rides recorded by the local rider; the tests drive the seconds themselves.
    /// </summary>
    [Collection("Backend")]
    public class TrainingTests
    {
        /// <summary>
        /// One Tick is one simulated second, so hours of riding take no real time.
        /// </summary>
        internal static void Ride(dravivioTraining training, int seconds)
        {
            for (int i = 0; i < seconds; i++)
                training.Tick();
        }

        /// <summary>
        /// This reads what the training sent to the trainer device, not what the rider produced.
        /// </summary>
        internal static double Trainer(dravivioUser user, dravivioAttribute attribute)
        {
            return user.DeviceManager.Trainer.ResistanceControllerDevice.GetCurrentValueByAttribute(attribute).Value;
        }

        private static float[] Power(dravivioActivity activity)
        {
            return activity.GetTimeseries(dravivioAttribute.Power).Values.ToArray();
        }

        [Fact]
        public async Task FtpTest_OnTheSimulator_GivesTheFtpFromTheTwentyMinutePeak()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("ftp");
            dravivioActivityManager manager = new dravivioActivityFileBasedManager(user);
            // The first argument, not the user's FTP of 200, sets the held power: 240 × 1.05 = 252
            // W.
            dravivioTrainingFTPTest test = new dravivioTrainingFTPTest(240, TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60));
            dravivioTrainingFTPTestLocalUser rider = new dravivioTrainingFTPTestLocalUser(test, user, manager);
            test.AddMember(rider);
            // The workout carries exactly one instruction, and it has text.
            Assert.False(string.IsNullOrEmpty(test.Workout.Instructions.Single().Text));

            Assert.True(test.Begin());
            Ride(test, 30);
            Assert.Equal(120, Trainer(user, dravivioAttribute.Power));
            Assert.True(test.Pause());
            // A tick while paused records nothing: 30 + 1 + 60 + 1230 = 1321 ticks, but 1320
            // values.
            test.Tick();
            test.Resume();
            Ride(test, 60);
            Assert.Equal(252, Trainer(user, dravivioAttribute.Power));
            // Pausing is accepted at 30 s but refused by 90 s, once 252 W is held.
            Assert.False(test.Pause());
            test.SkipSegment();
            Assert.Same(test.Workout.Segments[1], test.CurrentSegment);

            Ride(test, 1230);
            // The test ends by itself after its last part, with no Finish call.
            Assert.False(test.IsStarted);
            dravivioActivity activity = rider.Activity;
            Assert.Equal(1320, Power(activity).Length);
            Assert.Equal(1200, Power(activity).Count(p => p == 252));
            // Each segment records its own seconds at its own power.
            Assert.Equal(60, Power(activity).TakeWhile(p => p == 120).Count());
            Assert.Equal((dravivioTrainingType.FTPTest, "FTP Test", 0), (activity.TrainingType, activity.ActivityName, activity.IntervalId));
            // 95 % of the 252 W held for the 20 minutes.
            Assert.True(activity.FTPResult.Success);
            // The old value is the user's FTP of 200, not the constructor's 240. The new one is
            // 0.95 × 252 = 239.4, kept as 239.
            Assert.Equal((239, 200), (activity.FTPResult.NewValue, activity.FTPResult.OldValue));
            // A ride on the simulator is not kept.
            Assert.Equal(dravivioActivityState.Finished, activity.State);
            // The manager lists nothing afterwards.
            Assert.Empty(manager.ActivityInfos);

            // A rider given a resumed activity rides its warm-up into the main part on it.
            dravivioActivity resumed = manager.CreateNewActivity();
            // With a 5 s warm-up, 6 ticks reach the main part.
            test = new dravivioTrainingFTPTest(240, TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60)) { WarmUpDuration = TimeSpan.FromSeconds(5) };
            rider = new dravivioTrainingFTPTestLocalUser(test, user, resumed);
            test.AddMember(rider);
            Assert.True(test.Begin());
            Ride(test, 6);
            // The rider keeps the activity it was given rather than creating another.
            Assert.Equal((true, resumed), (test.IsStarted, rider.Activity));
        }

        [Fact]
        public async Task FreeRide_PowerAndSlopeReachTheTrainer()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("free");
            dravivioTrainingFreeride ride = new dravivioTrainingFreeride();
            dravivioTrainingFreerideLocalUser rider = new dravivioTrainingFreerideLocalUser(ride, user, null);
            ride.AddMember(rider);
            // The simulator allows slope mode; the BLE trainer below does not.
            Assert.True(ride.CanSlopeMode);

            ride.Begin();
            // The new target reaches the trainer only with the next Tick.
            rider.ResistancePower = 180;
            ride.Tick();
            Assert.Equal(180, Trainer(user, dravivioAttribute.Power));

            // In slope mode the simulated rider pushes 150 W, slower uphill.
            ride.SlopeMode = true;
            ride.Tick();
            // The speed on the flat at 150 W, kept as the yardstick for the 8 % slope.
            double flat = Trainer(user, dravivioAttribute.Speed);
            rider.ResistanceSlope = 8;
            ride.Tick();
            Assert.Equal(150, Trainer(user, dravivioAttribute.Power));
            Assert.True(Trainer(user, dravivioAttribute.Speed) < flat / 2);
            Assert.True(rider.Speed > 0 && rider.Speed < flat / 2);
            Assert.True(rider.ElapsedDistance > flat);
        }

        [Fact]
        public async Task Ride_OnATrainer_IsDeletedWhenShort_SavedHereWhenCancelled_AndImportedWithItsLapsAndPauses()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("trainer");
            // A trainer that is not the simulator: a BLE sensor driver over the test double.
            FakeBleDevice trainer = new FakeBleDevice(f => new dravivioDeviceBLEController(f.Write, f.FinishCommandWithResult, f, f.Record));
            user.DeviceManager.Trainer.ResistanceControllerDevice = trainer;
            dravivioActivityManager manager = new dravivioActivityFileBasedManager(user);
            Func<dravivioTrainingFreerideLocalUser> start = () =>
            {
                // Each ride starts from a fresh 200 W reading, so every recorded second below is
                // 200 W.
                trainer.Record(dravivioAttribute.Power, 200, 0);
                dravivioTrainingFreeride ride = new dravivioTrainingFreeride();
                dravivioTrainingFreerideLocalUser rider = new dravivioTrainingFreerideLocalUser(ride, user, manager);
                ride.AddMember(rider);
                ride.Begin();
                return rider;
            };

            // A 29 s ride that is finished ends Finished but is not listed.
            dravivioTrainingFreerideLocalUser shortRide = start();
            Assert.False(shortRide.FreerideTraining.CanSlopeMode);
            Ride(shortRide.Training, 29);
            shortRide.Training.Finish();
            Assert.Equal(dravivioActivityState.Finished, shortRide.Activity.State);
            Assert.Empty(manager.ActivityInfos);

            dravivioTrainingFreerideLocalUser cancelled = start();
            Ride(cancelled.Training, 30);
            cancelled.Training.Cancel();
            // A ride cancelled at 30 s stays in the list with a negative Id: kept locally, not
            // imported.
            Assert.True(Assert.Single(manager.ActivityInfos).Id < 0);
            // It is removed so that the Single checks below count only the third ride.
            manager.DeleteActivityLocal(cancelled.Activity);

            dravivioTrainingFreerideLocalUser rider = start();
            // No lap at 0 s; after 10 s a first lap can be closed.
            Assert.False(rider.CreateLap());
            Ride(rider.Training, 10);
            Assert.True(rider.CreateLap());
            Assert.True(rider.Training.Pause());
            rider.Training.Tick();
            // The tick taken during the pause left the elapsed time at 10.
            Assert.Equal(10, rider.Training.ElapsedTime);
            Thread.Sleep(1100);
            // A new 200 W reading before resuming keeps the seconds after the pause at 200 W, as
            // the 40 values below require.
            trainer.Record(dravivioAttribute.Power, 200, 0);
            rider.Training.Resume();
            Ride(rider.Training, 30);
            // The backup of the ride, not yet in the list.
            Assert.True(File.Exists(rider.Activity.FileName));
            Assert.Empty(manager.ActivityInfos);

            rider.Training.Finish();
            dravivioActivity activity = rider.Activity;
            // Finish imports in the background. This polls up to 200 × 50 ms = 10 s for the
            // Finished state.
            for (int i = 0; i < 200 && activity.State != dravivioActivityState.Finished; i++)
                await Task.Delay(50);
            // A positive Id, unlike the cancelled ride's negative one, marks an imported ride.
            Assert.True(activity.Id > 0);
            Assert.Equal(activity.Id, Assert.Single(manager.ActivityInfos).Id);
            Assert.Equal(Enumerable.Repeat(200f, 40), Power(activity));
            Assert.Equal(10, Assert.Single(activity.Pauses).Start);
            Assert.Equal(new[] { "Lap 1", "Lap 2" }, activity.Laps.Select(l => l.Name));
            // The laps are 10 s closed by hand plus 30 s up to Finish, 40 s in all, matching the
            // 40 power values.
            Assert.Equal(new[] { 10.0, 30 }, activity.Laps.Select(l => l.Duration));
            Assert.Equal(200, activity.Laps[1].Statistic.AttributesStatistics.GetStatisticForAttribute(dravivioAttribute.Power).Avg);
            Assert.True(activity.Distance > 200);
        }

        [Fact]
        public async Task WarmUpAndCoolDown_HoldTheirPower_AndTheRemoteActsOncePerPress()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("warm");
            dravivioDeviceWinBleInfo info = new dravivioDeviceWinBleInfo() { DeviceID = new dravivioDeviceID() { IDValue = "BTHLE\\\\DEV_00000000000R" }, Name = "Remote" };
            info.SupportedServices.Add(new dravivioDeviceWinBLEService() { ServiceGUID = BleApi.GUID_REMOTECONTROL.ToString(), DeviceServicePath = "R" });
            dravivioDevice remote = user.DeviceManager.WinBleManager.CreateDevice(info);
            // The device's private controller is read through reflection so the test can feed it
            // received data directly.
            dravivioDeviceBLEController buttons = (dravivioDeviceBLEController)typeof(dravivioDeviceWinBle).GetField("_controller", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(remote);

            // Warm-up holds 120 W for 5 s and cool-down holds 90 W for 5 s.
            dravivioTrainingFreeride ride = new dravivioTrainingFreeride()
            {
                WarmUpDuration = TimeSpan.FromSeconds(5), WarmUpResistance = 120,
                CoolDownDuration = TimeSpan.FromSeconds(5), CoolDownResistance = 90
            };
            List<string> parts = new List<string>();
            ride.WarmUpStarted += t => parts.Add("warm-up");
            ride.TrainingStarted += t => parts.Add("main");
            ride.TrainingFinished += t => parts.Add("main over");
            ride.CoolDownStarted += t => parts.Add("cool-down");
            ride.CoolDownFinished += t => parts.Add("cool-down over");
            dravivioTrainingFreerideLocalUser rider = new dravivioTrainingFreerideLocalUser(ride, user, null);
            List<RemoteControlActionType> actions = new List<RemoteControlActionType>();
            rider.RemoteControlAction += (member, action) => actions.Add(action);
            ride.AddMember(rider);

            ride.Begin();
            ride.Tick();
            Assert.Equal(120, Trainer(user, dravivioAttribute.Power));
            buttons.ReceiveData(BleApi.GUID_CHAR_REMOTECONTROL_RX, new byte[] { 0x01 });
            Ride(ride, 6);
            Assert.True(ride.IsStarted);
            // 7 ticks minus the 5 s warm-up leave 2 s of main time.
            Assert.Equal(2, ride.ElapsedTime);

            // Finish ends the main part and starts the cool-down, whose power is checked after the
            // next Tick.
            ride.Finish();
            ride.Tick();
            Assert.Equal(90, Trainer(user, dravivioAttribute.Power));
            buttons.ReceiveData(BleApi.GUID_CHAR_REMOTECONTROL_RX, new byte[] { 0x04 });
            // Two received packets give exactly two actions, one per press, in this order.
            Assert.Equal(new[] { RemoteControlActionType.Right, RemoteControlActionType.Left }, actions);
            Ride(ride, 10);
            Assert.Equal(new[] { "warm-up", "main", "main over", "cool-down", "cool-down over" }, parts);
            // Ten more ticks end the cool-down, and the main time is still 2 s, so cool-down
            // seconds are not counted in it.
            Assert.Equal(2, ride.ElapsedTime);
            Assert.Equal(5, rider.RunningActivity.Timeseries[0].Values.Count);
        }
    }
}
