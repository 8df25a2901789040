/*
 * A named lap of an activity, bounded by start and end times and distances, with derived duration
 * and distance and an optional statistic.
 */
using Newtonsoft.Json;
using System.ComponentModel;

using alroVel.Activity.Statistic;

namespace alroVel.Activity
{
    public class dravivioActivityLap
    {
        private double _startTime;
        private double _endTime;
        private double _startDistance;
        private double _endDistance;
        private string _name;
        private dravivioActivityStatistic _statistic;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public dravivioActivityStatistic Statistic
        {
            get { return _statistic; }
            set { _statistic = value; }
        }

        /// <summary>
        /// DefaultValue marks 0 as the default for serializers that honor this attribute.
        /// </summary>
        [DefaultValue(0d)]
        public double EndDistance
        {
            get { return _endDistance; }
            set { _endDistance = value; }
        }

        [DefaultValue(0d)]
        public double StartDistance
        {
            get { return _startDistance; }
            set { _startDistance = value; }
        }

        public double EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        public double StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// Both derived values are computed, not stored. A lap from 120 to 300 has Duration 180,
        /// and Distance stays 0 while both distances keep their default.
        /// </summary>
        public double Distance
        {
            get { return _endDistance - _startDistance; }
        }

        public double Duration
        {
            get { return _endTime - _startTime; }
        }
    }
}
