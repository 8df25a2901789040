namespace alroVel
{
    /// <summary>
    /// Small numeric helpers.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// The value limited to the range min..max.
        /// </summary>
        public static double Clamp(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// The value limited to the range min..max.
        /// </summary>
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }
}
