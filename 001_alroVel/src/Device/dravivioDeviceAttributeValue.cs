using System;

namespace alroVel.Device
{
    /// <summary>
    /// A value recorded by a device; it stays valid for a few seconds after it was measured.
    /// </summary>
    public class dravivioDeviceAttributeValue : dravivioAttributeValue
    {
        public delegate void dravivioDeviceAttributeValueAction(dravivioDeviceAttributeValue value);

        /// <summary>
        /// A device that sends nothing for this long no longer counts as measuring.
        /// </summary>
        public static readonly TimeSpan ValidityTimeout = TimeSpan.FromSeconds(5);

        public dravivioDeviceAttributeValue(dravivioAttribute attribute, double value) : base(attribute, value)
        {
            Timestamp = DateTime.Now;
        }

        public DateTime Timestamp { get; private set; }

        public bool IsValid
        {
            get { return IsValidValue(Value) && DateTime.Now - Timestamp < ValidityTimeout; }
        }

        public override double GetValidValue()
        {
            return IsValid ? Value : double.NaN;
        }
    }
}
