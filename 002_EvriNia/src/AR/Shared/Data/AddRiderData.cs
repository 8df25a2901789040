/*
 * Payload of add_rider. ProcessConnected builds one per local rider through RiderDataFactory and
 * sends it as JSON after the route data. Zones groups power or heart rate limits with colors given
 * as four float channels.
 */
using alroVel.Device;

namespace EvriNia.AR.Shared.Data
{
    public class AddRiderData
    {
        public int ID;
        public string name;
        public string country;
        public string avatarUrl;
        public double weight;
        public int sex;
        public double bikeWeight;
        public double ftp;
        public Zones powerZones;
        public Zones heartRateZones;
        public string warmupFilePath;
        public string cooldownFilePath;
        public string mainTrainingFilePath;
        public int bikeGearCount;
        public int bikeGear; 
    }

    public class Zones
    {
        public class Color
        {
            public float r;
            public float g;
            public float b;
            public float a;
        }

        public double[] limits;
        public Color[] colors;
    }
}
