using System;
using System.Collections.Generic;
using System.Linq;
using alroVel.Activity.Statistic;
using alroVel.Training;
using alroVel.User;
using alroVel.Workout;
using Newtonsoft.Json;

namespace alroVel.Activity
{
    /// <summary>
    /// One ride: its data, time series, laps, pauses and statistics. Kept as a JSON file
    /// (FileName) by the activity manager of its owner.
    /// </summary>
    public class dravivioActivity
    {
        public enum dravivioActivityType
        {
            main,
            warmUp,
            coolDown
        }

        /// <summary>
        /// The devices the ride was recorded with.
        /// </summary>
        public class dravivioStatistic
        {
            public bool IsAR { get; set; }
            public int? TrainerType { get; set; }
            public List<dravivioActivityStatisticDevice> Sensors { get; set; }
        }

        public class dravivioActivityStatisticDevice
        {
            public string Id { get; set; }
            public string DeviceName { get; set; }
            public bool IsTrainer { get; set; }
            public string Protocol { get; set; }
            public int[] Attributes { get; set; }
        }

        /// <summary>
        /// Negative while only kept here; the backend's id once imported.
        /// </summary>
        public int Id { get; set; }
        public int UserId { get; set; }
        public int SportId { get; set; }
        public int VirtualRouteId { get; set; }
        public int IntervalId { get; set; }
        public int NetRaceID { get; set; }
        public DateTime StartTime { get; set; }
        public TimeSpan DurationPrecise { get; set; }
        /// <summary>
        /// m.
        /// </summary>
        public float Distance { get; set; }
        public float UserWeight { get; set; }
        public float UserFtp { get; set; }
        public string DeviceType { get; set; }
        public string ActivityName { get; set; }
        public bool RaceRecord { get; set; }
        public dravivioTrainingType TrainingType { get; set; }
        public dravivioActivityType ActivityType { get; set; }
        public dravivioActivityState State { get; set; }
        public dravivioActivityStatistic Statistic { get; set; }
        public dravivioStatistic ActivityStatistic { get; set; }
        public dravivioActivityFTPResult FTPResult { get; set; }
        public List<dravivioActivityLap> Laps { get; } = new List<dravivioActivityLap>();
        public List<dravivioActivityPause> Pauses { get; set; } = new List<dravivioActivityPause>();
        public List<dravivioActivityTimeseries> Timeseries { get; } = new List<dravivioActivityTimeseries>();

        /// <summary>
        /// Recorded during the ride; not stored.
        /// </summary>
        [JsonIgnore]
        public dravivioActivityPedalData PedalData { get; } = new dravivioActivityPedalData();

        /// <summary>
        /// The planned workout of a workout ride; kept during the ride only, not stored.
        /// </summary>
        [JsonIgnore]
        public dravivioWorkout Workout { get; set; }

        [JsonIgnore]
        public dravivioUser Owner { get; set; }

        [JsonIgnore]
        public dravivioActivityInfo Info { get; set; }

        [JsonIgnore]
        public string FileName { get; set; }

        [JsonIgnore]
        internal dravivioActivityManager Manager { get; set; }

        /// <summary>
        /// DurationPrecise once computed, else the length of the time series.
        /// </summary>
        [JsonIgnore]
        public TimeSpan AnyDuration
        {
            get { return DurationPrecise > TimeSpan.Zero ? DurationPrecise : TimeseriesDuration(); }
        }

        [JsonIgnore]
        public TimeSpan Duration
        {
            get { return AnyDuration; }
        }

        public TimeSpan TimeseriesDuration()
        {
            return TimeSpan.FromSeconds(Timeseries.Select(t => t.Values.Count * t.Interval).DefaultIfEmpty(0).Max());
        }

        public void ComputeDurationPrecise()
        {
            DurationPrecise = TimeseriesDuration();
        }

        /// <summary>
        /// Shorter than 30 seconds.
        /// </summary>
        public bool IsDurationBelowMin()
        {
            return AnyDuration.TotalSeconds < 30;
        }

        public dravivioActivityTimeseries GetTimeseries(dravivioAttribute attribute)
        {
            return Timeseries.FirstOrDefault(t => t.Attribute == attribute);
        }

        /// <summary>
        /// 0 when the statistic has no value of the attribute.
        /// </summary>
        public float GetAverageValue(dravivioAttribute attribute)
        {
            return Statistic.AttributesStatistics.GetStatisticForAttribute(attribute).Avg;
        }

        public float GetMaxValue(dravivioAttribute attribute)
        {
            return Statistic.AttributesStatistics.GetStatisticForAttribute(attribute).Max;
        }

        public void SetAndUpdateInfo(dravivioActivityInfo info)
        {
            Info = info;
            info.UpdateFromActivity(this);
        }

        /// <summary>
        /// Writes the file only (the backup during the ride).
        /// </summary>
        public void SaveWithoutSynchronization()
        {
            dravivioFileLoader<dravivioActivity>.SaveJsonToFile(FileName, this);
        }

        /// <summary>
        /// Writes the file and brings the activity into its manager's list.
        /// </summary>
        public void Save()
        {
            SaveWithoutSynchronization();
            Manager.AddOrUpdateInfo(this);
        }
    }
}
