using System;

namespace EvriNia.AR.Shared.Data
{
    /// <summary>
    /// type is the device attribute cast to int; timestamp is in seconds since 1970.
    /// </summary>
    [Serializable]
    public class Sample
    {
        public int type;
        public double value;
        public double timestamp;
    }

    [Serializable]
    class UpdateRiderData
    {
        public int ID;
        public Sample[] samples;
    }
}
