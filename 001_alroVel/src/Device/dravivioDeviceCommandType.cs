namespace alroVel.Device
{
    /// <summary>
    /// Commands a device may support. The parameter of SetPower is an int (watts), of SetSlope and
    /// SetDislaySpeed a float (percent, m/s), of SetResistanceControlType a control mode.
    /// </summary>
    public enum dravivioDeviceCommandType
    {
        SetPower,
        SetSlope,
        GetResistanceControlType,
        SetResistanceControlType,
        SupportGearing,
        SetDislaySpeed,
        StartRollDownCalibration,
        StopRollDownCalibration,
        GetRollDownCalibrationTimeToFinish,
        GetRollDownCalibrationStatus,
        GetRollDownCalibrationRequiredSpeed,
        GetRollDownCalibrationSpeed,
        GetRollDownCalibrationRequiredTime,
        GetRollDownCalibrationFailInstruction,
        GetRollDownCalibrationType,
        GetRollDownCalibrationRollDownTime
    }
}
