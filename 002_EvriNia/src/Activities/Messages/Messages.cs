/*
 * Message objects passed through the event aggregator between the activity screens. Each one
 * receives its values once, in its constructor, and has private setters, so receivers read the
 * values but do not reassign them. Some wrap an activity, one carries a route id plus a callback,
 * one bundles filter choices, and the rest carry the statistics that the peak, zone and power
 * panels show. SetZonesLapsMessage is the only one that reshapes its input, turning raw laps into
 * numbered lap values.
 */
using alroVel;
using System;
using System.Collections.Generic;
using EvriNia.Routes;

namespace EvriNia.Activities.Messages
{
    public class SetOnlineResultsMessage
    {
        public alroVel.Activity.dravivioActivity Activity { get; private set; }

        public SetOnlineResultsMessage( alroVel.Activity.dravivioActivity activity)
	    {
            Activity = activity;
	    }
    }

    public class SetRateRouteMessage
    {
        public int RouteId { get; private set; }

        /// <summary>
        /// The callback supplied by the sender alongside the route id; this class only stores it,
        /// and calling it with a string is left to whoever handles the message.
        /// </summary>
        public Action<string> RatingCompletedAction { get; private set; }

        public SetRateRouteMessage(int routeId, Action<string> ratingCompletedAction)
        {
            RouteId = routeId;
            RatingCompletedAction = ratingCompletedAction;
        }
    }

    public class FilterActivitiesMessage
    {
        public SortedBy SortedBy { get; private set; }

        public Distance Distance { get; private set; }

        public alroVel.Training.dravivioTrainingType Type { get; private set; }

        public Duration Duration { get; private set; }

        /// <summary>
        /// Bundles the four filter choices, so a receiver gets sort order, distance, training type
        /// and duration in one message.
        /// </summary>
        public FilterActivitiesMessage(SortedBy sort, Distance distance, alroVel.Training.dravivioTrainingType type, Duration duration)
        {
            SortedBy = sort;
            Distance = distance;
            Type = type;
            Duration = duration;
        }
    }

    public class SetActivityMessage
    {
        private readonly alroVel.Activity.dravivioActivity _activity;
        public alroVel.Activity.dravivioActivity Activity
        {
            get 
            {
                return _activity;
            }
        }

        public SetActivityMessage(alroVel.Activity.dravivioActivity activity)
        {
            // Unlike the other messages, this one rejects a null activity at construction, so
            // handlers can read Activity without checking for null.
            if (activity == null)
                throw new ArgumentNullException("activity");

            this._activity = activity;
        }
    }

    public class SetPeakSurgesMessage
    {
        public List<alroVel.Activity.Statistic.dravivioActivityPeakValue> PeakValues { get; private set; }

        public List<alroVel.Activity.Statistic.dravivioActivitySurge> Surges { get; private set; }

        /// <summary>
        /// The lists are stored by reference as given. PeakSurgesViewModel reads positions 0 to 6
        /// of PeakValues and 0 to 3 of Surges, so senders must supply at least that many entries.
        /// </summary>
        public SetPeakSurgesMessage(List<alroVel.Activity.Statistic.dravivioActivityPeakValue> peakValues,
            List<alroVel.Activity.Statistic.dravivioActivitySurge> surges)
        {
            this.PeakValues = peakValues;
            this.Surges = surges;
        }
    }

    public class SetZonesLapsMessage
    {
        public alroVel.Activity.Statistic.dravivioActivityZoneStatistic HeartRateZoneStatistic { get; private set; }

        public alroVel.Activity.Statistic.dravivioActivityZoneStatistic PowerZoneStatistic { get; private set; }

        public int Duration { get; private set; }

        /// <summary>
        /// A public field rather than a get-only property, filled by the constructor. It starts as
        /// an empty list, so a zero-length laps array yields an empty list, not null.
        /// </summary>
        public List<Routes.Training.dravivioLapValue> Laps = new List<Routes.Training.dravivioLapValue>(); 

        

        public SetZonesLapsMessage(
            alroVel.Activity.Statistic.dravivioActivityZoneStatistic hr,
            alroVel.Activity.Statistic.dravivioActivityZoneStatistic pwr,
            int duration,
            alroVel.Activity.dravivioActivityLap[] laps)
        {
            this.HeartRateZoneStatistic = hr;
            this.PowerZoneStatistic = pwr;
            Duration = duration;

            // Laps are numbered from 1 in array order: laps[0] becomes lap 1 and laps[2] becomes
            // lap 3. A null laps array throws NullReferenceException here, after the zone
            // statistics and duration are already stored.
            for(int i  = 0; i < laps.Length; i++)
            {
                this.Laps.Add(new EvriNia.Routes.Training.dravivioLapValue(i+1, laps[i]));
            }

            
        }
    }

    public class RequestContentMessage
    {
        public string Name { get; private set; }

        public RequestContentMessage(string name)
        {
            this.Name = name;
        }
    }

    public class SetPowerWorkMessage
    {
        public float AveragePower { get; private set; }

        public float MaximumPower { get; private set; }

        public double NormalizedPower { get; private set; }

        public float UserWeight { get; private set; }

        public TimeSpan ZeroWattsTime { get; private set; }

        public float ZeroWattsPercent { get; private set; }

        public double Work { get; private set; }

        public double IF { get; private set; }

        public double TSS { get; private set; }

        /// <summary>
        /// Stores the power metrics unchanged; PowerWorkViewModel computes the derived figures such
        /// as per-kilogram power, not this class.
        /// </summary>
        public SetPowerWorkMessage(
            float avgPower, float maxPower, double normPower, float userWeight, 
            TimeSpan zeroWtime, float zeroWpercent, double work, double iF, double tss)
        {
            this.AveragePower = avgPower;
            this.MaximumPower = maxPower;
            this.NormalizedPower = normPower;
            this.UserWeight = userWeight;
            this.ZeroWattsTime = zeroWtime;
            this.ZeroWattsPercent = zeroWpercent;
            this.Work = work;
            this.IF = iF;
            this.TSS = tss;

        }
    }
}
