using System;
using System.Linq;

using alroVel.Synchronization;
using alroVel.Training;
using System.Xml.Serialization;

namespace alroVel.Activity
{
    /// <summary>
    /// Lightweight summary of an activity kept in the synced list; the full detail lives in a
    /// separate file.
    /// </summary>
    public class dravivioActivityInfo
    {
        #region Life cycle
        public dravivioActivityInfo() { }
        public dravivioActivityInfo(dravivioActivity activity) : this()
        {
            // The constructor fills this info from the activity and then links it back as the
            // activity's Info.
            activity.SetAndUpdateInfo(this);
            activity.Info = this;
        }
        #endregion

        #region Properties
        public int Id { get; set; }
        /// <summary>
        /// Check if this activity was created locally or was downloaded from server.
        /// </summary>
        [XmlIgnore]
        public bool CreatedLocally
        {
            // Local activities carry negative ids until the server assigns one.
            get { return Id < 0; }
        }
        public string ActivityName { get; set; }
        /// <summary>
        /// File on disk to which should be saved detail for this activity. This file can be empty and detail file can be create on demand.
        /// </summary>
        [dravivioSynchronizationMark(false)]
        public string DetailFileName { get; set; }

        #region Practicial information
        // training type
        public dravivioTrainingType TrainingType { get; set; }
        // start time
        public DateTime StartTime { get; set; }
        // duration precise to seconds
        public double DurationPrecise { get; set; }
        // ride distance
        public float Distance { get; set; }
        #endregion
        #region Main statistic
        public double StatisticTSS { get; set; }
        public double StatisticIF { get; set; }
        public double StatisticAverageHeartRate { get; set; }
        public double StatisticAveragePower { get; set; }
        public double StatisticAverageSpeed { get; set; }
        #endregion
        #endregion

        #region Public methods
        /// <summary>
        /// Check if activity duration is shorter than 30 seconds.
        /// </summary>
        /// <returns>True if duration is below minimum.</returns>
        public bool IsDurationBelowMin()
        {
            // The threshold of 30 is in seconds.
            return DurationPrecise < 30;
        }
        /// <summary>
        /// Check if this activity info seem to be about same time. This display that it should be combined in one activity instance.
        /// </summary>
        /// <param name="other">Activity info from another source.</param>
        /// <returns>Return If start times differ by at most two seconds.</returns>
        public bool IsAboutSame(dravivioActivityInfo other)
        {
            // Two seconds of tolerance lets a local record be matched with its server copy.
            return Math.Abs(StartTime.Subtract(other.StartTime).TotalSeconds) <= 2;
        }

        #region Updating object
        /// <summary>
        /// Update this instance from other object.
        /// </summary>
        /// <param name="downloaded">Parsed activity info to update.</param>
        public void Update(dravivioActivityInfo downloaded)
        {
            dravivioUpdateHelper.UpdateFromObject(this, downloaded);
        }
        /// <summary>
        /// Update this instance values from full activity.
        /// </summary>
        /// <param name="activity">Activity.</param>
        public void UpdateFromActivity(dravivioActivity activity)
        {
            // update from activity
            dravivioUpdateHelper.UpdateFromObject(this, activity);

            // update local duration
            DurationPrecise = activity.AnyDuration.TotalSeconds;
            // The detail file path is taken from the activity, so this info points at that
            // activity's saved file.
            DetailFileName = activity.FileName;

            // update statistics from activity
            if (activity.Statistic == null)
                return;
            // Zero counts as "not yet set"; any nonzero value already present is kept and not
            // recomputed.
            if (StatisticTSS == 0)
                StatisticTSS = activity.Statistic.TSS;
            if (StatisticIF == 0)
                StatisticIF = activity.Statistic.IF;
            if (StatisticAverageHeartRate == 0)
                StatisticAverageHeartRate = activity.GetAverageValue(dravivioAttribute.HeartRate);
            if (StatisticAveragePower == 0)
                StatisticAveragePower = activity.GetAverageValue(dravivioAttribute.Power);
            if (StatisticAverageSpeed == 0)
                StatisticAverageSpeed = activity.GetAverageValue(dravivioAttribute.Speed);
        }
        #endregion
        #endregion
    }
}
