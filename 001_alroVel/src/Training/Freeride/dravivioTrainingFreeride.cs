using System.Linq;
using alroVel.Device;
using alroVel.Training.Member;

namespace alroVel.Training.Freeride
{
    /// <summary>
    /// A ride without a route or plan; the trainer holds a power, or in slope mode simulates a
    /// slope.
    /// </summary>
    public class dravivioTrainingFreeride : dravivioTraining
    {
        /// <summary>
        /// Slope mode needs the trainer of each local rider to take a slope.
        /// </summary>
        public bool CanSlopeMode
        {
            get
            {
                return Members.OfType<dravivioTrainingLocalUser>().All(m => m.User.DeviceManager.Trainer.ResistanceControllerDevice != null
                    && m.User.DeviceManager.Trainer.ResistanceControllerDevice.SupportCommandType(dravivioDeviceCommandType.SetSlope));
            }
        }

        public bool SlopeMode { get; set; }
    }
}
