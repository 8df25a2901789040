using Caliburn.Micro;
using alroVel;
using alroVel.Activity;
using alroVel.Activity.Statistic;

namespace EvriNia.Training.CurrentDataPanel
{
    /// <summary>
    /// The lap ridden now in an interval ride: its number, distance and average power.
    /// </summary>
    public class LapViewModel : PropertyChangedBase
    {
        private int _number;
        private double _distance;
        private float _averagePower;

        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                NotifyOfPropertyChange("Number");
            }
        }

        /// <summary>
        /// km.
        /// </summary>
        public double Distance
        {
            get { return _distance; }
            private set
            {
                _distance = value;
                NotifyOfPropertyChange("Distance");
            }
        }

        /// <summary>
        /// W; 0 before the lap has a second of power.
        /// </summary>
        public float AveragePower
        {
            get { return _averagePower; }
            private set
            {
                _averagePower = value;
                NotifyOfPropertyChange("AveragePower");
            }
        }

        public void SetDataForIntervalTraining(dravivioActivityLap lap)
        {
            Distance = lap.Distance / 1000;
            dravivioAttributeStatistic power;
            AveragePower = lap.Statistic.AttributesStatistics.TryGetStatisticForAttribute(dravivioAttribute.Power, out power) ? power.Avg : 0;
        }
    }
}
