namespace alroVel.Device.Controller
{
    /// <summary>
    /// States and kinds of a trainer's roll-down calibration.
    /// </summary>
    public static class dravivioDeviceRollDownCalibrationController
    {
        /// <summary>
        /// None: no calibration ran since the driver started.
        /// </summary>
        public enum dravivioDeviceRollDownCalibrationStatus
        {
            None,
            Calibration_Init,
            Calibration_Progress,
            Calibration_Coast,
            Calibration_Success,
            Calibration_Failed
        }

        /// <summary>
        /// KeepSpeed: the rider holds the required speed for the required time, then coasts.
        /// </summary>
        public enum dravivioDeviceRollDownCalibrationType
        {
            KeepSpeed
        }
    }
}
