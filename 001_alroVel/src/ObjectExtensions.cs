using System;
using System.Globalization;

namespace alroVel
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// The value as text in the invariant culture (1.5 is "1.5"); null stays null.
        /// </summary>
        public static string ToStringInvariant(this object value)
        {
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
