/*
 * Payload of add_virtual_rider, built for each recorded partner by
 * RiderDataFactory.CreateVirtualRider and sent without waiting. Each samples entry holds a float
 * series tagged with its attribute.
 */
using alroVel;
using System;

namespace EvriNia.AR.Shared.Data
{
    [Serializable]
    public class AddVirtualRiderData
    {
        public int ID;
        public string name;
        public string country;
        public string avatarUrl;
        public int sex;
        public double ftp;
        public VirtualRiderSamples[] samples;
    }

    [Serializable]
    public class VirtualRiderSamples
    {
        public dravivioAttribute type;
        public float[] data;
    }
}
