/*
 * Displays seven peak values and four surge counts for an activity. The owner calls Subscribe to
 * register with the shared event aggregator and request the "peak" content. The
 * SetPeakSurgesMessage that answers is copied entry by entry into bindable properties that raise
 * change notifications. Unsubscribe detaches the instance again, and no reference to the message
 * is kept after handling.
 */
using Caliburn.Micro;
using alroVel;
using System;
using EvriNia.Activities.Messages;

namespace EvriNia.Activities
{
    public class PeakSurgesViewModel : ViewAware,
        IHandle<SetPeakSurgesMessage>
    {
        #region Properties

        /// <summary>
        /// Each Peak and Surge property raises a change notification on every set, even when the
        /// value is unchanged, so the bound view refreshes after each message.
        /// </summary>
        private double _peak1;
        public double Peak1
        {
            get { return this._peak1; }
            set { this._peak1 = value; NotifyOfPropertyChange("Peak1"); }
        }

        private double _peak2;
        public double Peak2
        {
            get { return this._peak2; }
            set { this._peak2 = value; NotifyOfPropertyChange("Peak2"); }
        }

        private double _peak3;
        public double Peak3
        {
            get { return this._peak3; }
            set { this._peak3 = value; NotifyOfPropertyChange("Peak3"); }
        }

        private double _peak4;
        public double Peak4
        {
            get { return this._peak4; }
            set { this._peak4 = value; NotifyOfPropertyChange("Peak4"); }
        }

        private double _peak5;
        public double Peak5
        {
            get { return this._peak5; }
            set { this._peak5 = value; NotifyOfPropertyChange("Peak5"); }
        }

        private double _peak6;
        public double Peak6
        {
            get { return this._peak6; }
            set { this._peak6 = value; NotifyOfPropertyChange("Peak6"); }
        }

        private double _peak7;
        public double Peak7
        {
            get { return this._peak7; }
            set { this._peak7 = value; NotifyOfPropertyChange("Peak7"); }
        }

        private double _surge1;
        public double Surge1
        {
            get { return this._surge1; }
            set { this._surge1 = value; NotifyOfPropertyChange("Surge1"); }
        }

        private double _surge2;
        public double Surge2
        {
            get { return this._surge2; }
            set { this._surge2 = value; NotifyOfPropertyChange("Surge2"); }
        }

        private double _surge3;
        public double Surge3
        {
            get { return this._surge3; }
            set { this._surge3 = value; NotifyOfPropertyChange("Surge3"); }
        }

        private double _surge4;
        public double Surge4
        {
            get { return this._surge4; }
            set { this._surge4 = value; NotifyOfPropertyChange("Surge4"); }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Resolved once from the IoC container in the constructor, so the container must already
        /// be configured when this view model is created.
        /// </summary>
        readonly IEventAggregator messenger;

        #endregion

        public PeakSurgesViewModel()
        {
            messenger = IoC.Get<IEventAggregator>();
        }

        public void Subscribe()
        {
            messenger.Subscribe(this);

            // Subscribing before publishing means this instance is already registered as a handler
            // when the request goes out, so a reply can reach it.
            messenger.PublishOnUIThread(new RequestContentMessage("peak"));
        }

        public void Unsubscribe()
        {
            messenger.Unsubscribe(this);
        }

        public void Handle(SetPeakSurgesMessage message)
        {
            // Positions are fixed: PeakValues needs at least seven entries and Surges at least
            // four. With only five peak values, for example, Peak1 to Peak5 are set and then the
            // indexer throws ArgumentOutOfRangeException, leaving the rest as they were.
            this.Peak1 = message.PeakValues[0].PeakValue;
            this.Peak2 = message.PeakValues[1].PeakValue;
            this.Peak3 = message.PeakValues[2].PeakValue;
            this.Peak4 = message.PeakValues[3].PeakValue;
            this.Peak5 = message.PeakValues[4].PeakValue;
            this.Peak6 = message.PeakValues[5].PeakValue;
            this.Peak7 = message.PeakValues[6].PeakValue;

            // The integer-valued SurgesCount is widened into the double Surge properties.
            this.Surge1 = message.Surges[0].SurgesCount;
            this.Surge2 = message.Surges[1].SurgesCount;
            this.Surge3 = message.Surges[2].SurgesCount;
            this.Surge4 = message.Surges[3].SurgesCount;
        }
    }
}
