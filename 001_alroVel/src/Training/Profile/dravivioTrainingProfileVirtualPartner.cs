using System;
using System.Reflection;
using alroVel.Activity;
using alroVel.Device;
using alroVel.Route.RouteRecords;
using log4net;

namespace alroVel.Training.Profile
{
    /// <summary>
    /// A rider's recorded ride of the route, ridden again: each second of the main part the partner
    /// is where the recording was at that second (its distance series, else its speeds added up),
    /// until the route's end or the recording's end.
    /// </summary>
    public class dravivioTrainingProfileVirtualPartner : dravivioTrainingMember, dravivioITrainingProfileMember
    {
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        /// <summary>
        /// Downloads the record's activity; the partner stays at the start until it is there.
        /// </summary>
        public dravivioTrainingProfileVirtualPartner(dravivioTrainingProfile training, dravivioRouteRecord record, dravivioActivityManager activityManager) : base(training)
        {
            Record = record;
            Download(activityManager);
        }

        public dravivioRouteRecord Record { get; private set; }

        /// <summary>
        /// The recorded ride; null until it is downloaded.
        /// </summary>
        public dravivioActivity Activity { get; private set; }

        public int RaceNumber
        {
            get { return Array.IndexOf(training.Members, this) + 1; }
        }

        /// <summary>
        /// m from the start.
        /// </summary>
        public double ElapsedDistance { get; private set; }

        /// <summary>
        /// m/s.
        /// </summary>
        public double Speed { get; private set; }

        /// <summary>
        /// The partner has reached the route's end or the end of the recording.
        /// </summary>
        public bool InFinish { get; private set; }

        private async void Download(dravivioActivityManager activityManager)
        {
            try
            {
                Activity = await activityManager.DownloadVirtualPartnerActivity(Record.ActivityID);
            }
            catch (Exception e)
            {
                log.Error($"Virtual partner activity {Record.ActivityID} not downloaded.", e);
            }
        }

        protected override void training_TrainingTimeChanged(dravivioTraining training)
        {
            if (!training.IsStarted || InFinish || Activity == null)
                return;

            int second = (int)training.ElapsedTime - 1;
            dravivioActivityTimeseries distances = Activity.GetTimeseries(dravivioAttribute.Dest);
            dravivioActivityTimeseries speeds = Activity.GetTimeseries(dravivioAttribute.Speed);
            Speed = Value(speeds, second);
            ElapsedDistance = distances != null ? Math.Max(ElapsedDistance, Value(distances, second)) : ElapsedDistance + Speed;
            double length = ((dravivioTrainingProfile)training).Route.Length;
            if (ElapsedDistance >= length || second >= Activity.TimeseriesDuration().TotalSeconds - 1)
            {
                ElapsedDistance = Math.Min(ElapsedDistance, length);
                InFinish = true;
            }

            CallEvent(_ValueChanged, this, new dravivioAttributeValue(dravivioAttribute.Dest, ElapsedDistance));
            CallEvent(_ValueChanged, this, new dravivioAttributeValue(dravivioAttribute.Speed, Speed));
        }

        /// <summary>
        /// The series' value at the second; 0 where it has none.
        /// </summary>
        private static double Value(dravivioActivityTimeseries series, int second)
        {
            float value = series != null && second < series.Values.Count ? series.Values[second] : float.NaN;
            return float.IsNaN(value) ? 0 : value;
        }
    }
}
