namespace alroVel.Device
{
    /// <summary>
    /// One measured value of an attribute.
    /// </summary>
    public class dravivioAttributeValue
    {
        public dravivioAttributeValue(dravivioAttribute attribute, double value)
        {
            Attribute = attribute;
            Value = value;
        }

        public dravivioAttribute Attribute { get; private set; }

        public double Value { get; private set; }

        /// <summary>
        /// The value, or NaN when it is not valid.
        /// </summary>
        public virtual double GetValidValue()
        {
            return IsValidValue(Value) ? Value : double.NaN;
        }

        public static bool IsValidValue(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }
}
