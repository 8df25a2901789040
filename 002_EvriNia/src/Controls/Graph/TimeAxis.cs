using System;
using OxyPlot.Axes;

namespace EvriNia.Controls.Graph
{
    /// <summary>
    /// The time axis of a ride's chart.
    /// </summary>
    public class TimeAxis : TimeSpanAxis
    {
        /// <summary>
        /// The axis can't be moved beyond this time.
        /// </summary>
        public void SetAbsoluteMaximum(TimeSpan maximum)
        {
            AbsoluteMaximum = ToDouble(maximum);
        }
    }
}
