using System;

namespace alroVel.Device
{
    /// <summary>
    /// Turns the readings "pedalling" and "not pedalling" into changes: pedalling counts at once,
    /// a stop only after no pedalling for STOP_DELAY seconds of training time.
    /// </summary>
    public class dravivioPedalingChangeChecker
    {
        private const double STOP_DELAY = 3;
        private double notPedalingSince = double.NaN;

        public bool IsPedaling { get; private set; }

        /// <summary>
        /// The rider pedals at that time; returns the change, or null when already pedalling.
        /// </summary>
        public dravivioPedalingChange CheckPedaling(DateTime time)
        {
            notPedalingSince = double.NaN;
            if (IsPedaling)
                return null;
            IsPedaling = true;
            return new dravivioPedalingChange(true);
        }

        /// <summary>
        /// The rider does not pedal at the given training time (s); returns the change once the
        /// delay has passed, else null.
        /// </summary>
        public dravivioPedalingChange CheckNotPedaling(double elapsedTime)
        {
            if (!IsPedaling)
                return null;
            if (double.IsNaN(notPedalingSince))
                notPedalingSince = elapsedTime;
            if (elapsedTime - notPedalingSince < STOP_DELAY)
                return null;
            IsPedaling = false;
            return new dravivioPedalingChange(false);
        }
    }
}
