using System;

namespace alroVel.OnlineRace
{
    /// <summary>
    /// The trainers a race admits: every trainer, or those that measure what the flags name.
    /// </summary>
    [Flags]
    public enum dravivioOnlineRaceDeviceFilter
    {
        None = 0,
        AllTrainers = 1,
        HasPower = 2,
        HasSpeed = 4
    }
}
