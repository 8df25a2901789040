using System;

namespace alroVel.Activity.Statistic
{
    /// <summary>
    /// The best average power over Interval.
    /// </summary>
    public class dravivioActivityPeakValue
    {
        public double PeakValue { get; set; }
        public TimeSpan Interval { get; set; }
    }
}
