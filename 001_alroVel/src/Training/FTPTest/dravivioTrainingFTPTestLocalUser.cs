/*
 * Specializes local-user recording for an FTP test. It relabels the warm-up, main and cool-down
 * activities with the test name and interval id 0. When the training finishes, it turns the main
 * activity's best power over the measuring interval into a new FTP estimate and stores it on the
 * activity before the base finish handler runs.
 */
using alroVel.Activity;
using alroVel.Activity.Statistic;
using alroVel.Device;
using alroVel.Properties;
using alroVel.Training.Workout;
using alroVel.User;
using System;
using System.Linq;

namespace alroVel.Training.FTPTest
{
    public class dravivioTrainingFTPTestLocalUser : dravivioTrainingWorkoutLocalUser
    {
        const String ACTIVITY_NAME = "FTP Test";

        public dravivioTrainingFTPTestLocalUser(dravivioTrainingFTPTest training, dravivioUser user, dravivioActivityManager activityManager) : base(training, user, activityManager)
        {
        }

        public dravivioTrainingFTPTestLocalUser(dravivioTrainingFTPTest training, dravivioUser user, dravivioActivity activity) : base(training, user, activity)
        {
        }
        
        protected override void training_CoolDownStarted(dravivioTraining training)
        {
            base.training_CoolDownStarted(training);
            
            coolDownActivity.IntervalId = 0;
            coolDownActivity.ActivityName = String.Format("{0} - {1}", "Cool Down", ACTIVITY_NAME);
        }

        protected override void training_WarmUpStarted(dravivioTraining training)
        {
            base.training_WarmUpStarted(training);

            warmUpActivity.IntervalId = 0;
            warmUpActivity.ActivityName = String.Format("{0} - {1}", "Warm Up", ACTIVITY_NAME);
        }

        protected override void training_TrainingStarted(dravivioTraining training)
        {
            if (DeviceController != null)
            {
                DeviceController.TrainingDisplayText = ACTIVITY_NAME;
            }

            base.training_TrainingStarted(training);

            // The FTP type, interval id and name are set only when warm-up is not active at the
            // moment the training start is handled.
            if(!training.WarmUpActive)
            {
                mainActivity.TrainingType = dravivioTrainingType.FTPTest;
                mainActivity.IntervalId = 0;
                mainActivity.ActivityName = ACTIVITY_NAME;
            }
        }

        protected override void training_TrainingFinished(dravivioTraining training)
        {
            //calculate outcome of ftp test
            bool calculateOk = false;
            int newFTPValue = 0;
            // Looks for the peak whose interval equals the measuring segment's length. If there is
            // none, FirstOrDefault gives null and the result is stored as unsuccessful. A peak of
            // zero or less also counts as a failed test.
            dravivioActivityPeakValue power20Min = mainActivity.Statistic.PowerPeaks.FirstOrDefault(d => d.Interval == TimeSpan.FromSeconds(dravivioTrainingFTPTest.FTP_MAIN_SEGMENT_DURATION_IN_SEC));
            if(power20Min != null && power20Min.PeakValue > 0)
            {
                calculateOk = true;
                // The new FTP is 95% of the peak, rounded. Example: a 20-minute peak of 200 W
                // gives 190.
                newFTPValue = (int)Math.Round(power20Min.PeakValue * 0.95f);
            }

            if(calculateOk)
                mainActivity.FTPResult = new dravivioActivityFTPResult() { Success = true, NewValue = newFTPValue, OldValue = user.FTP };
            else
                mainActivity.FTPResult = new dravivioActivityFTPResult() { Success = false };

            base.training_TrainingFinished(training);
        }
    }
}
