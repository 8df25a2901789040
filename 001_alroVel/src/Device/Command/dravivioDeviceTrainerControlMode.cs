namespace alroVel.Device.Command
{
    /// <summary>
    /// How a trainer sets its resistance: to hold a target power or to simulate a slope.
    /// </summary>
    public enum dravivioDeviceTrainerControlMode
    {
        PowerControl,
        SlopeControl
    }
}
