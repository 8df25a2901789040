/*
 * Bundles the summary figures of an activity into one immutable message, storing each constructor
 * argument as given.
 */
using System;

namespace EvriNia.Activities.Detail
{
    public class SetSummaryMessage
    {
        /// <summary>
        /// Date and Time arrive as strings, so any formatting is done by the sender.
        /// </summary>
        public string Date { get; private set; }
        public string Time { get; private set; }
        public TimeSpan Duration { get; private set; }
        public float Distance { get; private set; }
        public float Work { get; private set; }

        public float AveragePower { get; private set; }
        public float AverageCadence { get; private set; }
        public float AverageSpeed { get; private set; }
        public float AverageHeartRate { get; private set; }

        /// <summary>
        /// Typed as object and stored untouched, so the receiver must know what to cast it to.
        /// </summary>
        public object ViewExtension { get; private set; }

        public SetSummaryMessage(string date, string time, TimeSpan duration, float distance, float work, float avgPower, float avgCadence, float avgSpeed, float avgHeartRate, object viewExtension)
        {
            Date = date;
            Time = time;
            Duration = duration;
            Distance = distance;
            Work = work;

            AveragePower = avgPower;
            AverageCadence = avgCadence;
            AverageSpeed = avgSpeed;
            AverageHeartRate = avgHeartRate;

            ViewExtension = viewExtension;
        }
    }
}
