using alroVel.Activity;
using alroVel.Device.Command;
using alroVel.Training.Member;
using alroVel.User;

namespace alroVel.Training.Freeride
{
    /// <summary>
    /// The local rider of a free ride: in the main part the trainer gets the chosen power, or in
    /// slope mode the chosen slope, each second.
    /// </summary>
    public class dravivioTrainingFreerideLocalUser : dravivioTrainingLocalUser
    {
        public dravivioTrainingFreerideLocalUser(dravivioTrainingFreeride training, dravivioUser user, dravivioActivityManager activityManager) : base(training, user, activityManager)
        {
        }

        public dravivioTrainingFreeride FreerideTraining
        {
            get { return (dravivioTrainingFreeride)training; }
        }

        /// <summary>
        /// %.
        /// </summary>
        public float ResistanceSlope { get; set; }

        /// <summary>
        /// W; the trainer's default power to begin with.
        /// </summary>
        public float ResistancePower { get; set; } = 100;

        protected override void TrainingChanged()
        {
            if (training.IsStarted)
            {
                if (FreerideTraining.SlopeMode)
                {
                    trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.SlopeControl);
                    trainer.SetSlope(ResistanceSlope);
                }
                else
                {
                    trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.PowerControl);
                    trainer.SetPower(ResistancePower);
                }
                UpdateSpeedAndDistance(FreerideTraining.SlopeMode ? ResistanceSlope : 0);
            }

            base.TrainingChanged();
        }
    }
}
