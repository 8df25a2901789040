using alroVel.Activity;
using alroVel.Training.Profile;
using alroVel.User;

namespace alroVel.Training.NetRace
{
    /// <summary>
    /// The local rider of an online race: rides the route, sends the progress every few seconds
    /// of the race, and records the race as the main activity's race.
    /// </summary>
    public class dravivioTrainingProfileNetLocalRacer : dravivioTrainingProfileLocalUser
    {
        private const int PROGRESS_PERIOD_IN_SEC = 5;

        public dravivioTrainingProfileNetLocalRacer(dravivioTrainingNetRace training, dravivioUser user, dravivioActivityManager activityManager) : base(training, user, activityManager)
        {
        }

        public dravivioTrainingNetRace NetRace
        {
            get { return (dravivioTrainingNetRace)training; }
        }

        /// <summary>
        /// s of the race until the rider reached the finish, or until now.
        /// </summary>
        public double RideTime { get; private set; }

        /// <summary>
        /// The rider's number in the online race.
        /// </summary>
        public override int RaceNumber
        {
            get { return NetRace.Race.GetRiderById(user.Id)?.RaceNumber ?? base.RaceNumber; }
        }

        protected override void training_TrainingStarted(dravivioTraining training)
        {
            base.training_TrainingStarted(training);
            mainActivity.NetRaceID = NetRace.Race.Id;
        }

        protected override void training_TrainingTimeChanged(dravivioTraining training)
        {
            bool wasInFinish = InFinish;
            base.training_TrainingTimeChanged(training);
            if (!training.IsStarted || wasInFinish)
                return;
            RideTime = training.ElapsedTime;
            // The result at the finish goes with the end (ConfirmEnd).
            if (!InFinish && (int)RideTime % PROGRESS_PERIOD_IN_SEC == 0)
                NetRace.SendProgress();
        }
    }
}
