using System;
using alroVel.Activity;
using alroVel.Training;

namespace EvriNia.Activities
{
    /// <summary>
    /// An activity of the user's list, with the values the list shows, filters and sorts by.
    /// </summary>
    public class dravivioActivityListItem
    {
        public dravivioActivityListItem(dravivioActivityInfo activity)
        {
            Activity = activity;
        }

        public dravivioActivityInfo Activity { get; private set; }

        public string Name
        {
            get { return Activity.ActivityName; }
        }

        public DateTime StartTime
        {
            get { return Activity.StartTime; }
        }

        public dravivioTrainingType TrainingType
        {
            get { return Activity.TrainingType; }
        }

        public TimeSpan DurationPrecise
        {
            get { return TimeSpan.FromSeconds(Math.Round(Activity.DurationPrecise)); }
        }

        /// <summary>
        /// Km.
        /// </summary>
        public float Distance
        {
            get { return Activity.Distance / 1000f; }
        }
    }
}
