/*
 * Shows a summary of a finished lap for ten seconds. Handle takes a SetLapViewMessage, copies the
 * lap number, duration and average power, heart rate and speed into bindable properties, then
 * restarts the timer. When the timer fires, it stops itself and publishes HideLapView on the UI
 * thread. Lap messages arrive only between Subscribe and Unsubscribe.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Threading;
using Caliburn.Micro;
using alroVel;
using alroVel.User;
using EvriNia.Routes.Messages;

namespace EvriNia.Routes.Training
{
    public class LapViewModel : ViewAware, IHandle<SetLapViewMessage>
    {
        private int _lapCount;

        public LapViewModel()
        {
            this.messenger = IoC.Get<IEventAggregator>();
            // The logged-in user is read once, at construction.
            this.User = IoC.Get<dravivioApplicationBackend>().LoggedUser;
            this.timer = new DispatcherTimer();
            this.timer.Tick += new EventHandler(this.timer_Tick);
            // This timer only starts in Handle, and it sets how long each lap summary stays
            // visible.
            this.timer.Interval = new TimeSpan(0, 0, 10);
        }

        private readonly DispatcherTimer timer;
        private readonly IEventAggregator messenger;
        private TimeSpan _lapTime;
        private float _avgPower;
        private float _avgHeartRate;
        private float _avgSpeed;

        public TimeSpan LapTime
        {
          get
          {
            return this._lapTime;
          }
          set
          {
            this._lapTime = value;
            this.NotifyOfPropertyChange(() => this.LapTime);
          }
        }

        public float AveragePower
        {
          get
          {
            return this._avgPower;
          }
          set
          {
            this._avgPower = value;
            this.NotifyOfPropertyChange(() => this.AveragePower);
          }
        }

        public float AverageHeartRate
        {
          get
          {
            return this._avgHeartRate;
          }
          set
          {
            this._avgHeartRate = value;
            this.NotifyOfPropertyChange(() => this.AverageHeartRate);
          }
        }

        public float AverageSpeed
        {
          get
          {
            return this._avgSpeed;
          }
          set
          {
            this._avgSpeed = value;
            this.NotifyOfPropertyChange(() => this.AverageSpeed);
          }
        }

        public int LapCount
        {
            get { return _lapCount; }
            set
            {
                _lapCount = value;
                this.NotifyOfPropertyChange(() => this.LapCount);
                // LapCreated is computed from LapCount, so it must be re-notified here or bound
                // text would keep the old number.
                this.NotifyOfPropertyChange(() => this.LapCreated);
            }
        }

        public string LapCreated
        {
            get
            {
                // LapCount is passed as the only format argument to the resource text.
                return String.Format(Resources.txtLapCreated, LapCount);
            }
        }

        public dravivioUser User { get; private set; }

        public void Subscribe()
        {
            this.messenger.Subscribe(this);
        }

        public void Unsubscribe()
        {
            // Stopping first keeps a pending tick from publishing HideLapView after the model has
            // unsubscribed.
            this.timer.Stop();
            this.messenger.Unsubscribe(this);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stopping makes the timer fire once; it waits until the next lap restarts it.
            this.timer.Stop();
            this.messenger.PublishOnUIThread(TrainingMessage.HideLapView);
        }

        public void Handle(SetLapViewMessage message)
        {
            this.LapCount = message.LapNumber;
            // Duration is read as a number of seconds.
            this.LapTime = TimeSpan.FromSeconds(message.Lap.Duration);
            this.AveragePower = message.Lap.Statistic.AttributesStatistics.GetStatisticForAttribute(dravivioAttribute.PWR_RAW).Average;
            this.AverageHeartRate = message.Lap.Statistic.AttributesStatistics.GetStatisticForAttribute(dravivioAttribute.HR_CALC).Average;
            // The speed average is scaled by 3.6, so an average of 10 is shown as 36.
            this.AverageSpeed = message.Lap.Statistic.AttributesStatistics.GetStatisticForAttribute(dravivioAttribute.SPEED_REPORT).Average * 3.6f;
            // A new lap while the panel is shown restarts the full ten-second count: Start alone
            // leaves a running timer's deadline as it is.
            this.timer.Stop();
            this.timer.Start();
        }
    }
}
