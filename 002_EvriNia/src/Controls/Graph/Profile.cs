using System.Collections;
using System.Collections.Generic;
using alroVel.Workout;
using OxyPlot;

namespace EvriNia.Controls.Graph
{
    /// <summary>
    /// The planned power of a workout over its time, in W: a step for each segment.
    /// </summary>
    public class Profile : IEnumerable<DataPoint>
    {
        private readonly List<DataPoint> _points;

        public Profile(dravivioWorkoutType workoutType, double maxSize, List<DataPoint> points)
        {
            WorkoutType = workoutType;
            MaxSize = maxSize;
            _points = points;
        }

        public dravivioWorkoutType WorkoutType { get; private set; }

        /// <summary>
        /// The highest planned power, W.
        /// </summary>
        public double MaxSize { get; private set; }

        public IEnumerator<DataPoint> GetEnumerator()
        {
            return _points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
