/*
 * Carries an activity's heart-rate and power zone statistics together with its laps in one
 * message.
 */
using alroVel.Activity;
using alroVel.Activity.Statistic;

namespace EvriNia.Activities.Detail
{
    public class SetZonesLapsMessage
    {
        public dravivioActivityZoneStatistic HeartRateZoneStatistic { get; private set; }
        public dravivioActivityZoneStatistic PowerZoneStatistic { get; private set; }
        /// <summary>
        /// The array is stored by reference, so changes the sender makes to it later are seen by
        /// the receiver.
        /// </summary>
        public dravivioActivityLap[] Laps { get; private set; }

        public SetZonesLapsMessage(dravivioActivityZoneStatistic hr, dravivioActivityZoneStatistic pwr, dravivioActivityLap[] laps)
        {
            HeartRateZoneStatistic = hr;
            PowerZoneStatistic = pwr;
            Laps = laps;
        }
    }
}
