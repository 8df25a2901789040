/*
 * Shows power and work statistics for an activity. After Subscribe registers with the event
 * aggregator and asks for "power" content, the answering SetPowerWorkMessage is copied into
 * bindable properties. Three values are derived on the way: average and maximum power divided by
 * the user's weight, and an hourly energy figure from average power. Unsubscribe removes the
 * registration.
 */
using Caliburn.Micro;
using System;
using EvriNia.Activities.Messages;

namespace EvriNia.Activities
{
    public class PowerWorkViewModel : ViewAware,
        IHandle<SetPowerWorkMessage>
    {
        #region Properties

        private float _avgPower;
        public float AveragePower
        {
            get { return _avgPower; }
            set { _avgPower = value; NotifyOfPropertyChange("AveragePower"); }
        }

        private float _maxPower;
        public float MaximumPower
        {
            get { return _maxPower; }
            set { _maxPower = value; NotifyOfPropertyChange("MaximumPower"); }
        }

        private double _normPower;
        public double NormalizedPower
        {
            get { return _normPower; }
            set { _normPower = value; NotifyOfPropertyChange("NormalizedPower"); }
        }

        /// <summary>
        /// Not carried by the message; Handle computes it by dividing by the user's weight.
        /// </summary>
        private float _avgwpkg;
        public float AverageWperkg
        {
            get { return _avgwpkg; }
            set { _avgwpkg = value; NotifyOfPropertyChange("AverageWperkg"); }
        }

        private float _maxwpkg;
        public float MaximumWperkg
        {
            get { return _maxwpkg; }
            set { _maxwpkg = value; NotifyOfPropertyChange("MaximumWperkg"); }
        }

        private TimeSpan _zeroWtime;
        public TimeSpan ZeroWattsTime
        {
            get { return _zeroWtime; }
            set { _zeroWtime = value; NotifyOfPropertyChange("ZeroWattsTime"); }
        }

        private float _zeroWpercent;
        public float ZeroWattsPercent
        {
            get { return _zeroWpercent; }
            set { _zeroWpercent = value; NotifyOfPropertyChange("ZeroWattsPercent"); }
        }

        private double _work;
        public double Work
        {
            get { return _work; }
            set { _work = value; NotifyOfPropertyChange("Work"); }
        }

        /// <summary>
        /// Derived in Handle from AveragePower rather than taken from the message.
        /// </summary>
        private double _kjPerHr;
        public double KjPerHr
        {
            get { return _kjPerHr; }
            set { _kjPerHr = value; NotifyOfPropertyChange("KjPerHr"); }
        }

        private double _if;
        public double IF
        {
            get { return _if; }
            set { _if = value; NotifyOfPropertyChange("IF"); }
        }

        private double _tss;
        public double TSS
        {
            get { return _tss; }
            set { _tss = value; NotifyOfPropertyChange("TSS"); }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Resolved from the IoC container at construction; Subscribe and Unsubscribe both use this
        /// same instance.
        /// </summary>
        readonly IEventAggregator messenger;

        #endregion

        public PowerWorkViewModel()
        {
            messenger = IoC.Get<IEventAggregator>();
        }

        public void Subscribe()
        {
            messenger.Subscribe(this);

            // Publishing after subscribing ensures this instance is registered before the request
            // is sent.
            messenger.PublishOnUIThread(new RequestContentMessage("power"));
        }

        public void Unsubscribe()
        {
            messenger.Unsubscribe(this);
        }

        public void Handle(SetPowerWorkMessage message)
        {
            this.AveragePower = message.AveragePower;
            this.MaximumPower = message.MaximumPower;
            this.NormalizedPower = message.NormalizedPower;

            // The weight is read once, so both per-kilogram values use the same divisor, exactly
            // as the message supplies it.
            float userWeight = message.UserWeight;

            // Example: an average of 250 and a maximum of 300 with a weight of 75 give about 3.33
            // and 4.0.
            this.AverageWperkg = this.AveragePower / userWeight;
            this.MaximumWperkg = this.MaximumPower / userWeight;

            this.ZeroWattsTime = message.ZeroWattsTime;
            this.ZeroWattsPercent = message.ZeroWattsPercent;

            // Work comes from the message as is. The hourly figure below is derived: an average
            // power of 250 gives a KjPerHr of 900, since 250 W over 3600 s is 900 kJ.
            this.Work = message.Work;

            // this time metric is very simple, only 3.6x the average power is required
            this.KjPerHr = this.AveragePower * 3.6;

            // IF and TSS are passed through unchanged; this view model does not recompute them
            // from power.
            this.IF = message.IF;
            this.TSS = message.TSS;
        }
    }
}
