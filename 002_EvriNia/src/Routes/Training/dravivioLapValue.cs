using System;
using alroVel.Activity;

namespace EvriNia.Routes.Training
{
    /// <summary>
    /// A lap of a ride with its number, as the lap lists show it.
    /// </summary>
    public class dravivioLapValue
    {
        public dravivioLapValue(int number, dravivioActivityLap lap)
        {
            Number = number;
            Lap = lap;
        }

        public int Number { get; private set; }

        public dravivioActivityLap Lap { get; private set; }

        public TimeSpan Duration
        {
            get { return TimeSpan.FromSeconds(Math.Round(Lap.Duration)); }
        }

        /// <summary>
        /// Km.
        /// </summary>
        public double Distance
        {
            get { return Lap.Distance / 1000; }
        }
    }
}
