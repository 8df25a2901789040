using System;
using Caliburn.Micro;
using alroVel;
using alroVel.Training.FTPTest;
using EvriNia.Training;

namespace EvriNia.OtherRides
{
    /// <summary>
    /// The core's FTP test on the user's trainer: a warm-up at half the user's FTP, 20 minutes at
    /// 105 % and a cool-down at half, each part with its target power and the time left. At the
    /// end the activity's detail shows the FTP before and the new one.
    /// </summary>
    public class FtpTestViewModel : WorkoutTrainingViewModelBase<dravivioTrainingFTPTestLocalUser>
    {
        private static readonly TimeSpan WARM_UP = TimeSpan.FromMinutes(10);
        private static readonly TimeSpan COOL_DOWN = TimeSpan.FromMinutes(5);

        public FtpTestViewModel() : base(CreateLocalTraining())
        {
        }

        /// <summary>
        /// Ends the test at once; the core keeps the ride only here.
        /// </summary>
        public void Cancel()
        {
            _training.Cancel();
        }

        private static dravivioTrainingFTPTestLocalUser CreateLocalTraining()
        {
            dravivioTrainingFTPTest test = new dravivioTrainingFTPTest(IoC.Get<dravivioApplicationBackend>().LoggedUser.FTP, WARM_UP, COOL_DOWN);
            return Ride(test, (user, manager) => new dravivioTrainingFTPTestLocalUser(test, user, manager));
        }
    }
}
