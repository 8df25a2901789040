using System;

namespace alroVel.Activity.Statistic
{
    /// <summary>
    /// The normalized value of an attribute (normalized power) and the time at zero (coasting).
    /// </summary>
    public class dravivioActivityNormalizeValue
    {
        public dravivioAttribute Attribute { get; set; }
        public float NormalizedValue { get; set; }
        public TimeSpan ZeroValueTime { get; set; }
        /// <summary>
        /// % of the counted time.
        /// </summary>
        public float ZeroValueTimePercent { get; set; }
    }
}
