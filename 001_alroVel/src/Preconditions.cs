/*
 * Guard helpers that throw at the first failed check: bad arguments raise ArgumentNullException or
 * ArgumentException, and a null state raises InvalidOperationException; a passed check has no
 * effect.
 */
using System;

namespace alroVel
{
    /// <summary>
    /// Argument and state checks that throw at once.
    /// </summary>
    public static class Preconditions
    {
        public static void CheckArgumentNotNull(object argument, string name)
        {
            if (argument == null)
                throw new ArgumentNullException(name);
        }

        public static void CheckArgument(bool condition, string message)
        {
            if (!condition)
                throw new ArgumentException(message);
        }

        /// <summary>
        /// For state rather than arguments: the name labels the value in the message, so "route"
        /// gives "route is null".
        /// </summary>
        public static void CheckNotNull(object value, string name)
        {
            if (value == null)
                throw new InvalidOperationException(name + " is null");
        }
    }
}
