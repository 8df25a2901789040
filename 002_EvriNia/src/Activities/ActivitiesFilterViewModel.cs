/*
 * Holds the four activity-list choices: sort order, distance band, training type and duration
 * band. Every setter stores its value and calls Filter, which publishes a FilterActivitiesMessage
 * carrying all four current values through the event aggregator on the UI thread.
 */
using Caliburn.Micro;
using System;
using alroVel.Device;
using EvriNia.Activities.Messages;

namespace EvriNia.Activities
{
    public class ActivitiesFilterViewModel : ViewAware
    {
        public Routes.SortedBy SortedBy
        {
            get
            {
                return _sortedBy;
            }
            // Any assignment, even of the current value, republishes at once.
            set
            {
                _sortedBy = value;
                Filter();
            }
        }
        public Routes.Distance Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                _distance = value;
                Filter();
            }
        }
        public alroVel.Training.dravivioTrainingType ActivityType
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                Filter();
            }
        }
        public Routes.Duration Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
                Filter();
            }
        }

        private Routes.SortedBy _sortedBy;
        private Routes.Distance _distance;
        private alroVel.Training.dravivioTrainingType _type;
        private Routes.Duration _duration;
        private readonly IEventAggregator messenger;

        public ActivitiesFilterViewModel()
        {
            // Resolved first because each property assignment below calls Filter, which publishes
            // through messenger.
            messenger = IoC.Get<IEventAggregator>();

            // Each assignment publishes, so construction sends four filter messages. The last one
            // carries Date and All for the other three.
            SortedBy = Routes.SortedBy.Date;
            Distance = Routes.Distance.All;
            ActivityType = alroVel.Training.dravivioTrainingType.All;
            Duration = Routes.Duration.All;
        }

        public void Filter()
        {
            messenger.PublishOnUIThread(new FilterActivitiesMessage(SortedBy, Distance, ActivityType, Duration));
        }

        public void Subscribe()
        {
            messenger.Subscribe(this);
        }

        public void Unsubscribe()
        {
            messenger.Unsubscribe(this);
        }
    }
}
