using System.Collections.Generic;

namespace alroVel.Activity.Statistic
{
    /// <summary>
    /// The statistic of each attribute that has values.
    /// </summary>
    public class dravivioAttributesStatistics : Dictionary<dravivioAttribute, dravivioAttributeStatistic>
    {
        public bool TryGetStatisticForAttribute(dravivioAttribute attribute, out dravivioAttributeStatistic statistic)
        {
            return TryGetValue(attribute, out statistic);
        }

        /// <summary>
        /// An empty statistic (zeros) for an attribute without values.
        /// </summary>
        public dravivioAttributeStatistic GetStatisticForAttribute(dravivioAttribute attribute)
        {
            dravivioAttributeStatistic statistic;
            return TryGetValue(attribute, out statistic) ? statistic : new dravivioAttributeStatistic() { Attribute = attribute };
        }
    }
}
