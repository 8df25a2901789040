/*
 * Checks the workout list, the pre-training and workout ride, and the TrainingPeaks list through
 * their view models. Loaded runs DoLoad and waits up to 5 s for the given condition. The injected
 * BackendFixture's Store is edited in one test and set back afterwards. Published messages land in
 * error, which keeps only the latest text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using alroVel;
using alroVel.Activity;
using alroVel.Training;
using alroVel.User;
using alroVel.Workout;
using Backend;
using EvriNia.Main;
using EvriNia.Tests.Api;
using EvriNia.Workouts;
using Xunit;
using static EvriNia.Tests.Screens.Screens;
using static EvriNia.Tests.Training.TrainingTests;

namespace EvriNia.Tests.Workouts
{
    /// <summary>
    /// Menu › AllWorkouts, the workouts' pre-training and ride, and Menu › TrainingPeaksWOD, through
    /// their view models on the stand-in's workouts (WorkoutTests says which).
    /// </summary>
    [Collection("Backend")]
    public class WorkoutScreenTests : IHandle<NotificationMessage>
    {
        private readonly BackendFixture backend;
        private string error;

        public WorkoutScreenTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        void IHandle<NotificationMessage>.Handle(NotificationMessage message)
        {
            // Replaces rather than appends: each test checks one message at a time.
            error = message.Text;
        }

        private class WorkoutRide : WorkoutTrainingViewModel
        {
            public dravivioActivity Detail;
            public WorkoutRide(dravivioWorkout workout) : base(workout) { }
            public dravivioTraining Training { get { return _training; } }
            protected override void ShowActivityDetail(dravivioActivity activity) { Detail = activity; }
        }

        /// <summary>
        /// The condition lets each screen name its own sign of having loaded, such as a list or a
        /// message.
        /// </summary>
        private static T Loaded<T>(T viewModel, Func<T, bool> loaded) where T : ViewModelBase
        {
            Load(viewModel);
            Assert.True(SpinWait.SpinUntil(() => loaded(viewModel), 5000));
            return viewModel;
        }

        [Fact]
        public async Task List_IsSortedAndFilteredAsChosen()
        {
            await Start("picker");
            WorkoutsViewModel list = Loaded(new WorkoutsViewModel(), l => l.Workouts != null);
            Func<IEnumerable<int>> ids = () => list.Workouts.Select(w => w.Id);
            // The default order, before any sort is chosen.
            Assert.Equal(new[] { 2, 1, 3, 5, 4 }, ids());
            list.SortedBy = SortedBy.Duration;
            Assert.Equal(new[] { 1, 4, 3, 5, 2 }, ids());
            list.SortedBy = SortedBy.TSS;
            Assert.Equal(new[] { 1, 3, 4, 5, 2 }, ids());
            list.SortedBy = SortedBy.Rating;
            Assert.Equal(new[] { 3, 5, 2, 1, 4 }, ids());
            // Half an hour is in Half, an hour in One.
            list.Duration = Duration.Half;
            Assert.Equal(new[] { 1 }, ids());
            list.Duration = Duration.One;
            Assert.Equal(new[] { 3, 4 }, ids());
            // The filters combine: with Duration One still set, no workout is also under the TSS
            // limit.
            list.TSS = TSS.Fifty;
            Assert.Empty(ids());
            list.Duration = Duration.All;
            // Duration All lifts the duration filter, so only TSS filters now.
            list.TSS = TSS.TwoHundred;
            Assert.Equal(new[] { 2 }, ids());
        }

        [Fact]
        public async Task Pretraining_ShowsTheWorkout_AndTheRideHoldsItsTargetsInW()
        {
            dravivioUser user = (await Start("prepper")).LoggedUser;
            PretrainingWorkoutViewModel pretraining = Loaded(new PretrainingWorkoutViewModel(4), p => p.Workout != null);
            // Targets are shown in % FTP, and no trainer warning is shown.
            Assert.Equal(("VO2max 5x3", TimeSpan.FromMinutes(50), "% FTP", null), (pretraining.Workout.Name, pretraining.Duration, pretraining.Unit, pretraining.TrainerWarning));
            IoC.Get<IEventAggregator>().SubscribeOnPublishedThread(this);
            // "four" is no number, so the starter reports it instead of opening the pre-training.
            new PretrainingWorkoutStarter().Start("four");
            Assert.Equal("Workout id=four", error);

            // The user's FTP is 200 W: the hard part is 115 % of it.
            WorkoutRide ride = new WorkoutRide(pretraining.Workout);
            ride.Training.Begin();
            Ride(ride.Training, 700);
            // 700 s in, the ride is in the Hard part with 80 s left. Both the target and the
            // trainer hold 1.15 × 200 = 230 W.
            Assert.Equal(("Hard", 230f, TimeSpan.FromSeconds(80), 230.0), (ride.Part, ride.LoadControl.TargetLoad, ride.TimeLeft, Trainer(user, dravivioAttribute.Power)));
            ride.Finish();
            Assert.Same(pretraining.Workout, ride.Detail.Workout);
        }

        [Fact]
        public async Task Ride_PausedByItsButton_GoesOnWhenItIsPressedAgain()
        {
            await Start("pauser");
            WorkoutRide ride = new WorkoutRide(Loaded(new PretrainingWorkoutViewModel(4), p => p.Workout != null).Workout);
            ride.Training.Begin();
            Ride(ride.Training, 10);
            // The button toggles: the first press freezes Time at 10 s through 5 ticks, and the
            // second lets the next 5 ticks count, giving 15 s.
            ride.Pause();
            Ride(ride.Training, 5);
            Assert.Equal((true, TimeSpan.FromSeconds(10)), (ride.IsPaused, ride.Time));
            ride.Pause();
            Ride(ride.Training, 5);
            Assert.Equal((false, TimeSpan.FromSeconds(15)), (ride.IsPaused, ride.Time));
        }

        [Fact]
        public async Task TrainingPeaks_ListsTheWorkoutsOfTheDay_OrSaysWhyNone()
        {
            dravivioUsersManager users = await Start("peaker");
            // A load ends either with workouts or with a message, so both count as loaded.
            Func<TrainingPeaksViewModel, bool> loaded = t => t.Workouts != null || t.Message != null;
            TrainingPeaksViewModel peaks = Loaded(new TrainingPeaksViewModel(), loaded);
            Assert.Equal(new[] { 3, 5 }, peaks.Workouts.Select(w => w.Id));
            peaks.Open(peaks.Workouts[1]);
            Assert.Equal("Threshold 2x20", peaks.Pretraining.Workout.Name);

            // This is the private array the store serves from, so setting the flags on its nodes
            // changes what the next load receives.
            JsonArray workouts = (JsonArray)typeof(BackendStore).GetField("workouts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(backend.Store);
            foreach (JsonNode workout in workouts)
                workout["ofTheDay"] = false;
            // The finally sets the flags back even if the assertion fails, because other tests
            // share this store.
            try
            {
                Assert.Equal("No structured workout.", Loaded(new TrainingPeaksViewModel(), loaded).Message);
            }
            finally
            {
                // Only the two entries at indices 2 and 4 are set back to being of the day.
                workouts[2]["ofTheDay"] = true;
                workouts[4]["ofTheDay"] = true;
            }
            // An unknown session makes the next load report that it is not connected.
            users.LoggedUser.Session = "not a session";
            Assert.Equal("Not connected to TrainingPeaks.", Loaded(new TrainingPeaksViewModel(), loaded).Message);
        }
    }
}
