using System.IO;

namespace alroVel
{
    /// <summary>
    /// The application's core: owns the logged user and the managers. The program creates one at
    /// its start.
    /// </summary>
    public class dravivioApplicationBackend
    {
        /// <summary>
        /// The instance created last, for code that has no container at hand.
        /// </summary>
        public static dravivioApplicationBackend LastInstance { get; private set; }

        public dravivioApplicationBackend()
        {
            LastInstance = this;
            Routes = new Route.dravivioRouteManager(this);
            OnlineRaceManager = new OnlineRace.dravivioOnlineRaceManager(this);
        }

        /// <summary>
        /// The trainer catalog.
        /// </summary>
        public Device.Trainer.dravivioTrainerManager TrainerManager { get; } = new Device.Trainer.dravivioTrainerManager();

        /// <summary>
        /// The signed-in user; null before sign-in.
        /// </summary>
        public User.dravivioUser LoggedUser { get; set; }

        public Route.dravivioRouteManager Routes { get; private set; }

        public OnlineRace.dravivioOnlineRaceManager OnlineRaceManager { get; private set; }

        private Training.dravivioTraining training;

        /// <summary>
        /// Holds the training that runs now, in place of the one before.
        /// </summary>
        public void SetTraining(Training.dravivioTraining training)
        {
            this.training = training;
        }

        /// <summary>
        /// The subdirectory of the data folder with the given name, created when missing.
        /// </summary>
        public static DirectoryInfo CreateDataSubdir(string name)
        {
            return dravivioApplicationBackendConfig.DataDir.CreateSubdirectory(name);
        }
    }
}
