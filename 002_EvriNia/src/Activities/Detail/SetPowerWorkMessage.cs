/*
 * Bundles the power and work figures of an activity into one message. It stores each constructor
 * argument unchanged, without checks or conversion, and exposes it through a read-only property.
 */
using System;

namespace EvriNia.Activities.Detail
{
    public class SetPowerWorkMessage
    {
        public float AveragePower { get; private set; }
        public float MaximumPower { get; private set; }
        public double NormalizedPower { get; private set; }
        public float UserWeight { get; private set; }
        public TimeSpan ZeroWattsTime { get; private set; }
        public float ZeroWattsPercent { get; private set; }
        public double Work { get; private set; }
        public double IF { get; private set; }
        public double TSS { get; private set; }

        /// <summary>
        /// Each argument is copied straight into the property of matching position. ZeroWattsTime
        /// and ZeroWattsPercent are passed separately, so this message does not derive one from the
        /// other.
        /// </summary>
        public SetPowerWorkMessage(float avgPower, float maxPower, double normPower, float userWeight, TimeSpan zeroWtime, float zeroWpercent, double work, double iF, double tss)
        {
            AveragePower = avgPower;
            MaximumPower = maxPower;
            NormalizedPower = normPower;
            UserWeight = userWeight;
            ZeroWattsTime = zeroWtime;
            ZeroWattsPercent = zeroWpercent;
            Work = work;
            IF = iF;
            TSS = tss;
        }
    }
}
