using System;
using System.Collections.Generic;
using System.Linq;
using alroVel.Activity;
using alroVel.Workout;
using OxyPlot;
using OxyPlot.Axes;

namespace EvriNia.Controls.Graph
{
    /// <summary>
    /// Builds the planned profile of a workout ride.
    /// </summary>
    public class ProfileFactory
    {
        private readonly dravivioWorkout _workout;
        private readonly double _ftp;

        private ProfileFactory(dravivioWorkout workout, double ftp)
        {
            _workout = workout;
            _ftp = ftp;
        }

        /// <summary>
        /// Null when the activity's workout is not known: it is kept with the activity during the
        /// ride only.
        /// </summary>
        public static ProfileFactory CreateFromActivity(dravivioActivity activity)
        {
            return activity.Workout == null ? null : new ProfileFactory(activity.Workout, activity.UserFtp);
        }

        /// <summary>
        /// A segment in % of the FTP is planned at that share of the rider's FTP.
        /// </summary>
        public Profile Build()
        {
            List<DataPoint> points = new List<DataPoint>();
            double start = 0;
            foreach (dravivioWorkoutSegment segment in _workout.Segments)
            {
                double power = _workout.Type == dravivioWorkoutType.dravivioWorkoutTypeFTP ? segment.Value * _ftp / 100 : segment.Value;
                points.Add(new DataPoint(TimeSpanAxis.ToDouble(TimeSpan.FromSeconds(start)), power));
                start += segment.Duration;
                points.Add(new DataPoint(TimeSpanAxis.ToDouble(TimeSpan.FromSeconds(start)), power));
            }
            return new Profile(_workout.Type, points.Select(p => p.Y).DefaultIfEmpty(0).Max(), points);
        }
    }
}
