/*
 * Tests the AR rider that a separate viewer controls. The rider sets the simulated trainer's slope
 * and power and reads the ride the viewer recorded into MainActivityFile. Init removes a file
 * already present, Start begins sending values to the trainer, and Stop reads the file then
 * written into MainActivity and deletes it.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using alroVel;
using alroVel.Activity;
using alroVel.Device;
using alroVel.Training.AR;
using alroVel.User;
using EvriNia.Tests.Activities;
using EvriNia.Tests.Training;
using Xunit;

namespace EvriNia.Tests.Routes
{
    [Collection("Backend")]
    public class ARLocalUserTests
    {
        /// <summary>
        /// A main part as the viewer records it: -99999 where it had no value.
        /// </summary>
        private const string RecordedRide = "{\"userid\": 1, \"virtualrouteid\": 1, \"starttime\": \"2026-01-01T10:00:00\", \"trainingPauses\": [],"
            + " \"timeseries\": [{\"meta\": {\"atributeid\": 2, \"interval\": 1}, \"data\": [200, -99999, 210]}]}";

        [Fact]
        public async Task ARRider_TakesTheSlopeAndPowerTheViewerSets_AndReadsTheRideTheViewerRecorded()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("viewer");
            dravivioActivityManager manager = new dravivioActivityFileBasedManager(user);
            dravivioTrainingARLocalUser rider = new dravivioTrainingARLocalUser(user, manager);
            // A file already there before Init is removed by Init.
            File.WriteAllText(rider.MainActivityFile, RecordedRide);
            rider.Init();
            Assert.False(File.Exists(rider.MainActivityFile));
            // Filled from the trainer's timer thread as well.
            ConcurrentQueue<dravivioDeviceAttributeValue> values = new ConcurrentQueue<dravivioDeviceAttributeValue>();
            // Collects every value the rider reports, power among them.
            rider.ValueChanged += (sender, value) => values.Enqueue(value);

            rider.Start();
            // The simulated speed on the flat, to compare with the speed after the slope is set.
            double flat = TrainingTests.Trainer(user, dravivioAttribute.Speed);
            rider.SetSlope(8);
            // An 8 % slope more than halves the simulated speed, showing the slope reaches the
            // trainer.
            Assert.True(TrainingTests.Trainer(user, dravivioAttribute.Speed) < flat / 2);
            rider.SetPower(250);
            // SetPower is reported back through ValueChanged as a power value of 250.
            Assert.Contains(values, v => v.Attribute == dravivioAttribute.Power && v.Value == 250);

            // The viewer's recording is written before Stop, which reads it.
            File.WriteAllText(rider.MainActivityFile, RecordedRide);
            rider.Stop();
            // A second Stop is called on purpose; the assertions below hold after it.
            rider.Stop();
            // After Stop the trainer reads 100 W again, not the 250 W set.
            Assert.Equal(100, TrainingTests.Trainer(user, dravivioAttribute.Power));
            // The recorded -99999 in the middle is read as NaN, while the real samples keep their
            // values.
            Assert.Equal(new[] { 200f, float.NaN, 210f }, rider.MainActivity.GetTimeseries(dravivioAttribute.Power).Values);
            Assert.False(File.Exists(rider.MainActivityFile));
            // Ridden on the simulator: not kept.
            Assert.Empty(manager.ActivityInfos);
        }
    }
}
