/*
 * Produces a status text for one online race as seen by one user. A dispatcher timer refreshes it
 * every half second, and each change is raised as a property change for binding. Start must be
 * called before the text updates, and it subscribes to the race's changes. Stop detaches both and
 * is also called automatically once the race has ended. The user's rider entry is looked up again
 * whenever the race's Riders property changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using Caliburn.Micro;
using alroVel;
using alroVel.OnlineRace;

namespace EvriNia.OnlineRaces
{
    public class OnlineRaceCountDown : PropertyChangedBase
    {
        readonly ServerTimeService _serverTimeService;
        readonly dravivioOnlineRace _race;
        readonly int _userId;
        dravivioOnlineRider _riderUser;
        DispatcherTimer _timer;
        string _text;

        /// <summary>
        /// userId picks the rider whose finish status the text reports. The server time service
        /// comes from the IoC container, so the countdown runs on server time rather than local
        /// time.
        /// </summary>
        public OnlineRaceCountDown(dravivioOnlineRace race, int userId)
        {
            Preconditions.CheckNotNull(race, "race");
            this._race = race;
            this._userId = userId;
            _serverTimeService = IoC.Get<ServerTimeService>();
        }

        public string Text
        {
            get { return _text; }
            private set
            {
                if (_text == value)
                {
                    return;
                }
                _text = value;
                NotifyOfPropertyChange("Text");
            }
        }

        public void Start()
        {
            _race.PropertyChanged += Race_PropertyChanged;
            LoadRider();
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(0.5);
            _timer.Tick += timer_Tick;
            _timer.Start();
            RefreshText();
        }

        public void Stop()
        {
            _race.PropertyChanged -= Race_PropertyChanged;
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= timer_Tick;
                _timer = null;
            }
        }

        /// <summary>
        /// Checks run in this order: race ended (which also stops the timer), user finished, start
        /// already passed, and otherwise a countdown. For example, a start 90 seconds after server
        /// time gives the countdown prefix followed by 90 seconds formatted by UnitHelper.
        /// </summary>
        public void RefreshText()
        {
            if (_race.IsFinished())
            {
                Text = Resources.txtRaceEnded;
                Stop();
                return;
            }

            if (_riderUser != null && _riderUser.Status == dravivioOnlineRiderStatus.Finished)
            {
                Text = Resources.txtYouHaveFinished;
                return;
            }

            var now = _serverTimeService.GetServerTime();
            var diff = _race.StartTime - now;
            if (diff < TimeSpan.Zero)
            {
                Text = Resources.txtRaceStarted;
                return;
            }

            var str = Helper.UnitHelper.TimeSpanStr(diff);
            Text = string.Format("{0} {1}",Resources.txtStartCountdown,str);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            RefreshText();
        }

        void LoadRider() {
            _riderUser = _race.GetRiderById(_userId);
        }

        void Race_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Riders") {
                LoadRider();
            }
        }
    }
}
