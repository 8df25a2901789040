/*
 * Holds the summary figures for an activity. Subscribe registers with the event aggregator and
 * requests "summary" content. The SetSummaryMessage that answers is copied into bindable
 * properties: distance and speed are rescaled, the averages are cast to int, and the message's
 * view extension object is handed on for binding. The logged-in user is captured once, at
 * construction.
 */
using Caliburn.Micro;
using alroVel;
using alroVel.User;
using System;
using System.Linq.Expressions;
using EvriNia.Activities.Messages;

namespace EvriNia.Activities
{
    public class SummaryViewModel : ViewAware,
        IHandle<SetSummaryMessage>
    {
        #region Properties

        private string _date;
        public string Date
        {
            get { return this._date; }
            // The lambda form of NotifyOfPropertyChange takes the property name from the
            // expression, so a renamed property keeps its notification in step, unlike the string
            // names used in the other view models.
            set { this._date = value; this.NotifyOfPropertyChange(()=> this.Date); }
        }

        private string _time;
        public string Time
        {
            get { return this._time; }
            set { this._time = value; this.NotifyOfPropertyChange(() => this.Time); }
        }

        private TimeSpan _duration;
        public TimeSpan Duration
        {
            get { return this._duration; }
            set { this._duration = value; this.NotifyOfPropertyChange(() => this.Duration); }
        }

        private float _distance;
        public float Distance
        {
            get { return this._distance; }
            set { this._distance = value; this.NotifyOfPropertyChange(() => this.Distance); }
        }

        private float _work;
        public float Work
        {
            get { return this._work; }
            set { this._work = value; this.NotifyOfPropertyChange(() => this.Work); }
        }

        private int _avgPower;
        public int AveragePower
        {
            get { return this._avgPower; }
            set { this._avgPower = value; this.NotifyOfPropertyChange(() => this.AveragePower); }
        }

        private int _avgCadence;
        public int AverageCadence
        {
            get { return this._avgCadence; }
            set { this._avgCadence = value; this.NotifyOfPropertyChange(() => this.AverageCadence); }
        }

        private float _avgSpeed;
        public float AverageSpeed
        {
            get { return this._avgSpeed; }
            set { this._avgSpeed = value; this.NotifyOfPropertyChange(() => this.AverageSpeed); }
        }

        private int _avgHeartRate;
        public int AverageHeartRate
        {
            get { return this._avgHeartRate; }
            set { this._avgHeartRate = value; this.NotifyOfPropertyChange(() => this.AverageHeartRate); }
        }

        private object _viewExtension;
        public object ViewExtension
        {
            get { return _viewExtension; }
            set
            {
                // Compares references, so assigning the same object again raises no notification.
                if (_viewExtension != value)
                {
                    _viewExtension = value;
                    NotifyOfPropertyChange("ViewExtension");
                }
            }
        }

        readonly IEventAggregator messenger;

        public dravivioUser User { get; private set; }

        #endregion

        public SummaryViewModel()
        {
            // Both services are resolved once; a later change of logged-in user is not reflected
            // in this instance.
            this.User = IoC.Get<dravivioApplicationBackend>().LoggedUser;
            this.messenger = IoC.Get<IEventAggregator>();
        }

        public void Subscribe()
        {
            messenger.Subscribe(this);

            // The handler is registered before the request is published, so this instance can
            // handle the reply.
            messenger.PublishOnUIThread(new RequestContentMessage("summary"));
        }

        public void Unsubscribe()
        {
            messenger.Unsubscribe(this);
        }

        public void Handle(SetSummaryMessage message)
        {
            this.Date = message.Date;
            this.Time = message.Time;
            this.Duration = message.Duration;
            // Example: 42195 becomes 42.195. The average casts below truncate toward zero, so a
            // fractional average such as 187.9 becomes 187.
            this.Distance = message.Distance / 1000f;
            this.Work = message.Work;
            this.AveragePower = (int) message.AveragePower;
            this.AverageCadence = (int) message.AverageCadence;
            // Scaling by 3.6, the factor between metres per second and kilometres per hour, turns
            // 8.5 into 30.6.
            this.AverageSpeed = message.AverageSpeed * 3.6f;
            this.AverageHeartRate = (int) message.AverageHeartRate;
            this.ViewExtension = message.ViewExtension;
        }
    }
}
