/*
 * These tests cover workouts fetched from the backend, a workout ridden on the training loop, and
 * .zwo XML read into workouts. The backend tests sign a user in and give the manager a backend
 * with that user logged in. They then check the list, one workout's fields and segments, an
 * unknown id, and the workouts of the day. The ride test steps through workout 4 one segment at a
 * time and reads the trainer's power at each step. The .zwo tests check the segments read from a
 * file, and check that each unreadable text gives the same error prefix.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using alroVel;
using alroVel.Activity;
using alroVel.Training;
using alroVel.Training.Workout;
using alroVel.User;
using alroVel.Workout;
using EvriNia.Tests.Activities;
using EvriNia.Tests.Training;
using Xunit;

namespace EvriNia.Tests.Workouts
{
    /// <summary>
    /// The backend stand-in's workouts (Workouts.json: 1 to 5, of which 3 and 5 are the workouts of
    /// the day), a workout ridden, and .zwo files read.
    /// </summary>
    [Collection("Backend")]
    public class WorkoutTests
    {
        /// <summary>
        /// Each call builds a new backend whose LoggedUser is the given user, so a test can pair
        /// the manager with a signed-in user or with an unknown session.
        /// </summary>
        private static dravivioWorkoutManager Manager(dravivioUser user)
        {
            return new dravivioWorkoutManager(new dravivioApplicationBackend() { LoggedUser = user });
        }

        [Fact]
        public async Task Workouts_AreListed_LoadedWithTheirSegments_AndOfTheDay()
        {
            dravivioWorkoutManager manager = Manager(await ActivityManagerTests.SignIn("athlete"));
            IList<dravivioWorkout> workouts = await manager.GetWorkouts();
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, workouts.Select(w => w.Id));
            dravivioWorkout sweetSpot = await manager.GetWorkout(3);
            Assert.Equal(("Sweet Spot 3x10", 3600, 61, 4.6f, dravivioWorkoutType.dravivioWorkoutTypeFTP), (sweetSpot.Name, sweetSpot.Duration, sweetSpot.TSS, sweetSpot.Rating, sweetSpot.Type));
            // Segment values are percentages of FTP: three 55/90 pairs, then a closing 50.
            Assert.Equal(new float[] { 55, 90, 55, 90, 55, 90, 55, 50 }, sweetSpot.Segments.Select(s => s.Value));
            // The list item at index 2 is id 3, so its duration must match the 3600 of the workout
            // fetched on its own.
            Assert.Equal(3600, workouts[2].Duration);
            // An unknown id gives null rather than an exception.
            Assert.Null(await manager.GetWorkout(99));
            Assert.Equal(new[] { 3, 5 }, (await manager.GetWorkoutsOfTheDay()).Select(w => w.Id));
            // The backend refuses a session it doesn't know.
            Assert.Null(await Manager(new dravivioUser() { Session = "not a session" }).GetWorkoutsOfTheDay());
        }

        [Fact]
        public async Task Workout_OnTheSimulator_HoldsEachSegmentsShareOfTheFtp_AndRecordsItsId()
        {
            dravivioUser user = await ActivityManagerTests.SignIn("interval");
            dravivioWorkout workout = await Manager(user).GetWorkout(4);
            dravivioTrainingWorkout ride = new dravivioTrainingWorkout(workout);
            dravivioTrainingWorkoutLocalUser rider = new dravivioTrainingWorkoutLocalUser(ride, user, new dravivioActivityFileBasedManager(user));
            // The rider joins before Begin so that it takes part from the first segment.
            ride.AddMember(rider);
            ride.Begin();
            List<double> powers = new List<double>();
            foreach (dravivioWorkoutSegment segment in workout.Segments)
            {
                // One Tick brings in the current segment's target before the power is read;
                // SkipSegment then moves on, and skipping the last segment ends the ride.
                ride.Tick();
                powers.Add(TrainingTests.Trainer(user, dravivioAttribute.Power));
                ride.SkipSegment();
            }
            // The user's FTP is 200 W.
            Assert.Equal(workout.Segments.Select(s => s.Value * 2.0), powers);
            Assert.False(ride.IsStarted);
            Assert.Equal((dravivioTrainingType.Workout, 4, "VO2max 5x3"), (rider.Activity.TrainingType, rider.Activity.IntervalId, rider.Activity.ActivityName));
        }

        [Fact]
        public void ZwoFile_IsReadIntoTheSegmentsItSays()
        {
            // The file is deleted at once after Read, so the asserts rely only on the workout
            // already in memory.
            DirectoryInfo dir = Directory.CreateTempSubdirectory("zwo");
            string file = Path.Combine(dir.FullName, "Mixed.zwo");
            File.WriteAllText(file, @"<workout_file><name>Mixed</name><workout><Warmup Duration=""90"" PowerLow=""0.5"" PowerHigh=""0.8""/>
<SteadyState Duration=""300"" Power=""0.88""/><IntervalsT Repeat=""2"" OnDuration=""30"" OffDuration=""60"" OnPower=""1.2"" OffPower=""0.5""/>
<FreeRide Duration=""120""/><Cooldown Duration=""60"" PowerLow=""0.6"" PowerHigh=""0.4""/></workout></workout_file>");
            dravivioWorkout workout = dravivioWorkoutZwoReader.Read(file);
            dir.Delete(true);
            Assert.Equal(("Mixed", dravivioWorkoutType.dravivioWorkoutTypeFTP), (workout.Name, workout.Type));
            // A ramp a segment a minute at its middle's power; a free ride at 50 %.
            Assert.Equal(new (int, float)[] { (60, 60), (30, 75), (300, 88), (30, 120), (60, 50), (30, 120), (60, 50), (120, 50), (60, 50) },
                workout.Segments.Select(s => (s.Duration, s.Value)));
        }

        /// <summary>
        /// The cases are text that is not XML, no workout element, an empty workout, a SteadyState
        /// without Power, and an element the reader doesn't take.
        /// </summary>
        [Theory]
        [InlineData("not XML")]
        [InlineData("<workout_file><name>No workout</name></workout_file>")]
        [InlineData("<workout_file><workout/></workout_file>")]
        [InlineData("<workout_file><workout><SteadyState Duration=\"60\"/></workout></workout_file>")]
        [InlineData("<workout_file><workout><MaxEffort Duration=\"60\"/></workout></workout_file>")]
        public void UnreadableZwoFile_GivesTheError(string text)
        {
            // This Read overload takes a stream, so these cases need no file.
            alroVelException error = Assert.Throws<alroVelException>(() => dravivioWorkoutZwoReader.Read(new MemoryStream(Encoding.UTF8.GetBytes(text))));
            Assert.StartsWith("The workout file can't be read: ", error.Message);
        }
    }
}
