using System;
using alroVel.User;

namespace EvriNia.Helper
{
    /// <summary>
    /// Values in the units of the user's unit system, and times as texts.
    /// </summary>
    public static class UnitHelper
    {
        private const double FEET_PER_METRE = 3.2808399;

        public enum Quantity
        {
            /// <summary>
            /// A length in metres; imperial in feet.
            /// </summary>
            LengthM
        }

        public static float ConvertMpsToKmph(float metresPerSecond)
        {
            return metresPerSecond * 3.6f;
        }

        public static double ConvertUnitFromMetric(Quantity quantity, double value, dravivioUser.dravivioUserUnitSystem unitSystem)
        {
            if (unitSystem == dravivioUser.dravivioUserUnitSystem.Metric)
                return value;
            return value * FEET_PER_METRE;
        }

        /// <summary>
        /// The unit after a value, with its space, e.g. " m".
        /// </summary>
        public static string GetUnitSymbol(Quantity quantity, dravivioUser.dravivioUserUnitSystem unitSystem)
        {
            return unitSystem == dravivioUser.dravivioUserUnitSystem.Metric ? " m" : " ft";
        }

        /// <summary>
        /// A time left, e.g. 01:05:09, or 2.03:04:05 with its days.
        /// </summary>
        public static string TimeSpanStr(TimeSpan time)
        {
            return time.ToString(time.Days > 0 ? @"d\.hh\:mm\:ss" : @"hh\:mm\:ss");
        }

        /// <summary>
        /// How long ago something happened, in its largest whole unit.
        /// </summary>
        public static string TimeSpanAgo(TimeSpan time)
        {
            if (time.TotalDays >= 1)
                return string.Format(Resources.txtDaysAgo, (int)time.TotalDays);
            if (time.TotalHours >= 1)
                return string.Format(Resources.txtHoursAgo, (int)time.TotalHours);
            if (time.TotalMinutes >= 1)
                return string.Format(Resources.txtMinutesAgo, (int)time.TotalMinutes);
            return Resources.txtJustNow;
        }
    }
}
