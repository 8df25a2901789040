/*
 * Builds the heart rate and power zone tables and the lap list for an activity. After Subscribe
 * registers with the event aggregator and asks for "zones" content, the first SetZonesLapsMessage
 * is turned into zone items. Each zone's time and distance are paired with the logged-in user's
 * zone colour and id, and dravivioZoneItem converts those raw numbers into display values. Once
 * either zone list exists, later messages are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using alroVel;
using alroVel.User;
using System.Windows.Media;
using alroVel.Activity.Statistic;
using EvriNia.Activities.Messages;
using EvriNia.Routes.Training;

namespace EvriNia.Activities
{
    public class ZonesLapsViewModel : ViewAware,
        IHandle<SetZonesLapsMessage>
    {
        #region Properties

        private List<dravivioZoneItem> _hrZoneValues;
        public List<dravivioZoneItem> HeartRateZoneValues
        {
            get { return _hrZoneValues; }
            set { _hrZoneValues = value; NotifyOfPropertyChange("HeartRateZoneValues"); }
        }

        private List<dravivioZoneItem> _pwrZoneValues;
        public List<dravivioZoneItem> PowerZoneValues
        {
            get { return _pwrZoneValues; }
            set { _pwrZoneValues = value; NotifyOfPropertyChange("PowerZoneValues"); }
        }

        private List<dravivioLapValue> _laps;
        public List<dravivioLapValue> Laps
        {
            get { return this._laps; }
            set { this._laps = value; NotifyOfPropertyChange("Laps"); }
        }

        readonly IEventAggregator _messenger;

        public dravivioUser User { get; private set; }

        #endregion

        public ZonesLapsViewModel()
        {
            _messenger = IoC.Get<IEventAggregator>();
            // The user is taken from dravivioUsersManager, whereas SummaryViewModel reads it from
            // dravivioApplicationBackend.
            this.User = IoC.Get<dravivioUsersManager>().LoggedUser;
        }

        public void Subscribe()
        {
            _messenger.Subscribe(this);

            _messenger.PublishOnUIThread(new RequestContentMessage("zones"));
        }

        public void Unsubscribe()
        {
            _messenger.Unsubscribe(this);
        }

        public void Handle(SetZonesLapsMessage message)
        {
            // Only the first message is applied. Once either list is set, later messages leave the
            // zones and laps untouched, even after Unsubscribe and a fresh Subscribe.
            if (_hrZoneValues != null || _pwrZoneValues != null)
                return;

            this.HeartRateZoneValues = CreateZoneValues(message.HeartRateZoneStatistic, this.User.GetHeartRateZones().Zones, message.Duration);
            this.PowerZoneValues = CreateZoneValues(message.PowerZoneStatistic, this.User.GetPowerZones().Zones, message.Duration);

            this.Laps = message.Laps;

        }

        private List<dravivioZoneItem> CreateZoneValues(dravivioActivityZoneStatistic activityStats, IList<dravivioUserZone> userZones, int duration)
        {
            // The activity's zone count drives the loop, and DistanceInZones must be at least as
            // long as TimeInZones. Missing user zones fall back to gray and id 0, so an activity
            // with six zones against five user zones shows the sixth as Z0.
            int count = activityStats.TimeInZones.Length;
            List<dravivioZoneItem> list = new List<dravivioZoneItem>(count);
            for(int i = 0; i < count; i++)
            {
                dravivioUserZone uz = userZones.ElementAtOrDefault(i);

                // The percent is zone time over the whole duration: 900 out of 3600 gives 0.25.
                list.Add(new dravivioZoneItem(
                    activityStats.TimeInZones[i],
                    activityStats.DistanceInZones[i],
                    ((float) activityStats.TimeInZones[i]) / duration,
                    uz == null ? Colors.Gray : uz.Color,
                    uz == null ? 0 : uz.Id));
            }
            return list;
        }
    }


    public class dravivioZoneItem
    {
        public TimeSpan TimeValue { get; private set; }

        public float DistanceValue { get; private set; }

        public float PercentValue { get; private set; }

        /// <summary>
        /// Scales the share to a bar of 200 units: a PercentValue of 0.25 gives 50.
        /// </summary>
        public float GridHeight { get { return 200f * PercentValue; } }

        public SolidColorBrush ZoneColor { get; private set; }

        public string ZoneName { get; private set; }

        public dravivioZoneItem(int time, float distance, float percent, Color color, int index)
        {
            // The time is read as seconds and the distance is divided by 1000, so 2500 becomes
            // 2.5. The zone name is Z followed by the id, such as Z3.
            this.TimeValue = TimeSpan.FromSeconds(time);
            this.DistanceValue = distance / 1000f;
            this.PercentValue = percent;
            this.ZoneColor = new SolidColorBrush(color);
            this.ZoneName = $"Z{index}";
        }

    }
}
