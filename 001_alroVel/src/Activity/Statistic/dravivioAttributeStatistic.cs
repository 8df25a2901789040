using Newtonsoft.Json;

namespace alroVel.Activity.Statistic
{
    /// <summary>
    /// Minimum, maximum and average of one attribute's values.
    /// </summary>
    public class dravivioAttributeStatistic
    {
        public dravivioAttribute Attribute { get; set; }
        public float Min { get; set; }
        public float Max { get; set; }
        public float Avg { get; set; }

        [JsonIgnore]
        public float Average
        {
            get { return Avg; }
        }
    }
}
