/*
 * Carries one set's totals and averages as a fixed value: the constructor assigns every property
 * once, and their setters are private.
 */
using System;

namespace EvriNia.Activities.Messages
{
    public class SetSummaryMessage
    {
        /// <summary>
        /// Date and Time keep the caller's strings; nothing here parses or checks their format.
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
        /// Untyped and passed through unchanged; a reader must cast it to whatever type the sender
        /// stored.
        /// </summary>
        public object ViewExtension { get; private set; }

        public SetSummaryMessage(
            string date, 
            string time, 
            TimeSpan duration, 
            float distance, 
            float work, 
            float avgPower, 
            float avgCadence, 
            float avgSpeed, 
            float avgHeartRate, 
            object viewExtension)
        {
            // Values are stored as given, without range or null checks.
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
