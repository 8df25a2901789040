using System.Collections.Generic;
using Newtonsoft.Json;

namespace alroVel.Activity
{
    /// <summary>
    /// The values of one attribute, one every Interval seconds; NaN where there was none.
    /// </summary>
    public class dravivioActivityTimeseries
    {
        public dravivioActivityTimeseries() { }

        public dravivioActivityTimeseries(dravivioAttribute attribute)
        {
            AttributeId = (int)attribute;
        }

        public int AttributeId { get; set; }

        [JsonIgnore]
        public dravivioAttribute Attribute
        {
            get { return (dravivioAttribute)AttributeId; }
        }

        /// <summary>
        /// Seconds between two values.
        /// </summary>
        public int Interval { get; set; } = 1;

        public List<float> Values { get; } = new List<float>();

        [JsonIgnore]
        public float[] SerializeValues
        {
            get { return Values.ToArray(); }
        }

        public void AddValue(float value)
        {
            Values.Add(value);
        }

        public void AddValueRange(IEnumerable<float> values)
        {
            Values.AddRange(values);
        }
    }
}
