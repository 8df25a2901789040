using System;
using System.Linq;
using System.Threading.Tasks;
using alroVel.OnlineRace;
using alroVel.Route;
using alroVel.Training.Profile;

namespace alroVel.Training.NetRace
{
    /// <summary>
    /// An online race ridden along its route: the warm-up lasts until the race's start on the
    /// server's clock, then the main part runs; the local racer's progress goes to the backend,
    /// and at the end its result, which the backend confirms.
    /// </summary>
    public class dravivioTrainingNetRace : dravivioTrainingProfile
    {
        private readonly dravivioOnlineRaceManager manager;

        /// <param name="serverTimeDiff">The server's clock less this computer's.</param>
        public dravivioTrainingNetRace(dravivioOnlineRaceManager manager, dravivioOnlineRace race, dravivioRoute route, TimeSpan serverTimeDiff) : base(route, true)
        {
            this.manager = manager;
            Race = race;
            LocalStartTime = race.StartTime - serverTimeDiff;
            if (LocalStartTime > DateTime.Now)
                WarmUpDuration = LocalStartTime - DateTime.Now;
            TrainingFinished += training => EndConfirmation = ConfirmEnd();
        }

        public new dravivioOnlineRace Race { get; private set; }

        /// <summary>
        /// The race's start on this computer's clock.
        /// </summary>
        public DateTime LocalStartTime { get; private set; }

        /// <summary>
        /// The backend has taken the racer's finish.
        /// </summary>
        public bool EndConfirmed { get; private set; }

        /// <summary>
        /// The backend's answer to the result sent at the end of the main part.
        /// </summary>
        public Task<bool> EndConfirmation { get; private set; }

        public override dravivioTrainingType TrainingType
        {
            get { return dravivioTrainingType.dravivioTrainingTypeOnlineRace; }
        }

        /// <summary>
        /// Sends the racer's result; true when the backend has the racer as finished.
        /// </summary>
        public async Task<bool> ConfirmEnd()
        {
            dravivioOnlineRider rider = await SendProgress();
            if (rider != null && rider.Status == dravivioOnlineRiderStatus.StatusFinished)
                EndConfirmed = true;
            return EndConfirmed;
        }

        /// <summary>
        /// Sends the local racer's distance and ride time; the rider as the backend keeps it, null
        /// when it refuses or can't be reached.
        /// </summary>
        internal async Task<dravivioOnlineRider> SendProgress()
        {
            dravivioTrainingProfileNetLocalRacer racer = Members.OfType<dravivioTrainingProfileNetLocalRacer>().FirstOrDefault();
            if (racer == null)
                return null;
            return await manager.SendRiderProgress(Race.Id, racer.ElapsedDistance, racer.RideTime, racer.InFinish);
        }

        /// <summary>
        /// The warm-up ends at the race's start.
        /// </summary>
        protected override bool IsPartOver()
        {
            if (WarmUpActive)
                return DateTime.Now >= LocalStartTime;
            return base.IsPartOver();
        }
    }
}
