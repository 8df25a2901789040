using alroVel.User;
using Newtonsoft.Json;

namespace alroVel.Activity.Statistic
{
    /// <summary>
    /// Seconds and metres ridden in each of the user's zones.
    /// </summary>
    public class dravivioActivityZoneStatistic
    {
        [JsonConstructor]
        private dravivioActivityZoneStatistic() { }

        public dravivioActivityZoneStatistic(dravivioUserZonesSettings settings)
        {
            TimeInZones = new int[settings.Zones.Count];
            DistanceInZones = new float[settings.Zones.Count];
        }

        public int[] TimeInZones { get; set; }
        public float[] DistanceInZones { get; set; }
    }
}
