using System;
using Caliburn.Micro;
using alroVel;
using alroVel.Activity;
using alroVel.Device;
using alroVel.Training;
using alroVel.Training.Member;
using alroVel.User;
using EvriNia.Activities.Detail;
using EvriNia.Controls.Video;
using EvriNia.Main;
using EvriNia.Properties;

namespace EvriNia.Training
{
    /// <summary>
    /// The ride screen of a local rider. The ride starts when the view is loaded; the screen shows
    /// the rider's power, speed, cadence, heart rate, time and distance as the ride goes, and the
    /// load held. The ride pauses while the rider stops pedalling (RideSettings.AutoPause) and goes
    /// on when he pedals again, if AllowAutoResume. At the end the core has saved and uploaded the
    /// activity, and its detail opens; leaving the screen mid-ride cancels the ride. The events of
    /// the ride come from its timer and devices and are handled on the UI thread.
    /// </summary>
    public abstract class IntervalTrainingViewModelBase<T> : SubscribedViewModelBase, IHandle<RegisterRemoteControlActionHandlerMessage>
        where T : dravivioTrainingLocalUser
    {
        protected readonly T _localTraining;
        protected readonly dravivioTraining _training;
        protected readonly LoadControl _loadControl = new LoadControl();
        /// <summary>
        /// The trainer has gears of its own: the remote control's left and right are its shifters,
        /// not the load.
        /// </summary>
        protected bool supportGearing;
        private IRemoteControlActionHandler _remoteControlHandler;
        /// <summary>
        /// The screen was left: the ride is over for it.
        /// </summary>
        private bool _left;
        private bool _showVideo = true;
        private TrainingViewMode _viewMode = TrainingViewMode.Graph;
        private double _power;
        private double _speed;
        private double _cadence;
        private double _heartRate;
        private double _distance;
        private TimeSpan _time;

        /// <param name="canChangeLoad">The rider sets the load (ChangeLoad), not the ride.</param>
        protected IntervalTrainingViewModelBase(T localTraining, bool canChangeLoad)
        {
            _localTraining = localTraining;
            _training = localTraining.Training;
            CanChangeLoad = canChangeLoad;
            AllowAutoResume = true;
            supportGearing = User.DeviceManager.Trainer.SupportGearing;
            _training.TrainingStarted += Training_StateChanged;
            _training.TrainingPaused += Training_StateChanged;
            _training.TrainingResume += Training_StateChanged;
            _training.TrainingFinished += t => Execute.BeginOnUIThread(() => OnFinished(t));
            _training.TrainingTimeChanged += t => Execute.BeginOnUIThread(() => OnTimeChanged(t));
            _localTraining.ValueChanged += LocalTraining_ValueChanged;
            _localTraining.PedalingChanged += LocalTraining_PedalingChanged;
            _localTraining.RemoteControlAction += (member, action) => Execute.BeginOnUIThread(() => OnRemoteControlAction(action));
        }

        public dravivioUser User
        {
            get { return _localTraining.User; }
        }

        public LoadControl LoadControl
        {
            get { return _loadControl; }
        }

        public bool CanChangeLoad { get; private set; }

        /// <summary>
        /// Pedalling again resumes the ride that paused when the rider stopped.
        /// </summary>
        public bool AllowAutoResume { get; set; }

        public bool IsPaused
        {
            get { return _training.IsPaused; }
        }

        public virtual bool HasVideo
        {
            get { return false; }
        }

        /// <summary>
        /// The rider's choice to see the video.
        /// </summary>
        public bool ShowVideo
        {
            get { return _showVideo; }
            set
            {
                _showVideo = value;
                NotifyOfPropertyChange("ShowVideo");
                NotifyOfPropertyChange("IsVideoVisible");
            }
        }

        public TrainingViewMode ViewMode
        {
            get { return _viewMode; }
            set
            {
                _viewMode = value;
                NotifyOfPropertyChange("ViewMode");
                NotifyOfPropertyChange("IsVideoVisible");
            }
        }

        public bool IsVideoVisible
        {
            get { return ShowVideo && ViewMode == TrainingViewMode.Video; }
        }

        /// <summary>
        /// W.
        /// </summary>
        public double Power
        {
            get { return _power; }
            private set { _power = value; NotifyOfPropertyChange("Power"); }
        }

        /// <summary>
        /// km/h.
        /// </summary>
        public double Speed
        {
            get { return _speed; }
            private set { _speed = value; NotifyOfPropertyChange("Speed"); }
        }

        /// <summary>
        /// rpm.
        /// </summary>
        public double Cadence
        {
            get { return _cadence; }
            private set { _cadence = value; NotifyOfPropertyChange("Cadence"); }
        }

        /// <summary>
        /// bpm; 0 without a heart rate sensor.
        /// </summary>
        public double HeartRate
        {
            get { return _heartRate; }
            private set { _heartRate = value; NotifyOfPropertyChange("HeartRate"); }
        }

        /// <summary>
        /// km.
        /// </summary>
        public double Distance
        {
            get { return _distance; }
            private set { _distance = value; NotifyOfPropertyChange("Distance"); }
        }

        public TimeSpan Time
        {
            get { return _time; }
            private set { _time = value; NotifyOfPropertyChange("Time"); }
        }

        protected override void DoLoad()
        {
            base.DoLoad();
            // Once: the screen shown again, back from the ride's detail, doesn't ride again.
            if (!_left)
                _training.Start();
        }

        protected override void DoUnload()
        {
            base.DoUnload();
            if (_left)
                return;
            // Mid-ride the ride is cancelled (the core keeps it only here) and opens no detail; the
            // trainer goes back to its default power.
            _left = true;
            _training.Cancel();
            _localTraining.Dispose();
        }

        /// <summary>
        /// A handler registered takes the remote control's presses until it is unregistered.
        /// </summary>
        public void Handle(RegisterRemoteControlActionHandlerMessage message)
        {
            if (message.Register)
                _remoteControlHandler = message.Handler;
            else if (_remoteControlHandler == message.Handler)
                _remoteControlHandler = null;
        }

        /// <summary>
        /// Ends the ride; its detail opens.
        /// </summary>
        public void Finish()
        {
            _training.Finish();
        }

        /// <summary>
        /// Pressed again, the ride goes on, where the ride allows it (AllowAutoResume).
        /// </summary>
        public void Pause()
        {
            if (!_training.Pause() && AllowAutoResume)
                _training.Resume();
        }

        /// <summary>
        /// Up for a positive offset, down for a negative one, where the rider sets the load.
        /// </summary>
        public void ChangeLoad(float offset)
        {
            if (CanChangeLoad)
                DoChangeLoad(offset);
        }

        /// <summary>
        /// A ride whose load the rider sets changes it here.
        /// </summary>
        protected virtual void DoChangeLoad(float offset)
        {
        }

        /// <summary>
        /// Begins a new lap.
        /// </summary>
        public virtual void NextInterval()
        {
            _localTraining.CreateLap();
        }

        /// <summary>
        /// The ride started, paused or went on; and at its end.
        /// </summary>
        protected virtual void OnStateChanged(dravivioTraining training)
        {
            NotifyOfPropertyChange("IsPaused");
        }

        /// <summary>
        /// Each second of the ride.
        /// </summary>
        protected virtual void OnTimeChanged(dravivioTraining training)
        {
            Time = TimeSpan.FromSeconds(training.ElapsedTime);
        }

        /// <summary>
        /// The video plays while the ride runs, and holds while it doesn't.
        /// </summary>
        protected void StateChangedToVideoPlayer(TrainingSimpleVideoElement player)
        {
            if (player == null || !HasVideo)
                return;
            if (_training.IsStarted && !_training.IsPaused)
                player.Play();
            else
                player.Pause();
        }

        /// <summary>
        /// Shows the ridden activity's detail in the main window.
        /// </summary>
        protected virtual void ShowActivityDetail(dravivioActivity activity)
        {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new ActivityDetailView(activity, false)));
        }

        private void Training_StateChanged(dravivioTraining training)
        {
            Execute.BeginOnUIThread(() => OnStateChanged(training));
        }

        /// <summary>
        /// The core has finished the activity: saved and uploaded (a ride on the simulator it
        /// doesn't keep).
        /// </summary>
        private void OnFinished(dravivioTraining training)
        {
            OnStateChanged(training);
            if (!_left)
                ShowActivityDetail(_localTraining.Activity);
        }

        private void LocalTraining_ValueChanged(dravivioTrainingMember member, dravivioAttributeValue value)
        {
            double valid = value.GetValidValue();
            Execute.BeginOnUIThread(() => ShowValue(value.Attribute, double.IsNaN(valid) ? 0 : valid));
        }

        private void ShowValue(dravivioAttribute attribute, double value)
        {
            switch (attribute)
            {
                case dravivioAttribute.Power:
                    Power = value;
                    break;
                case dravivioAttribute.Speed:
                    Speed = value * 3.6;  // m/s
                    break;
                case dravivioAttribute.Cadence:
                    Cadence = value;
                    break;
                case dravivioAttribute.HeartRate:
                    HeartRate = value;
                    break;
                case dravivioAttribute.Dest:
                    Distance = value / 1000;  // m
                    break;
            }
        }

        private void LocalTraining_PedalingChanged(dravivioPedalingChange change)
        {
            Execute.BeginOnUIThread(() =>
            {
                if (!change.IsPedaling && RideSettings.Default.AutoPause)
                    _training.Pause();
                else if (change.IsPedaling && AllowAutoResume)
                    _training.Resume();
            });
        }

        /// <summary>
        /// The registered handler's, else the ride's: the middle makes a lap, left and right change
        /// the load.
        /// </summary>
        private void OnRemoteControlAction(RemoteControlActionType action)
        {
            if (_remoteControlHandler != null)
                _remoteControlHandler.OnRemoteControlAction(action);
            else if (action.IsDialogDefault())
                NextInterval();
            else if (!supportGearing)
                ChangeLoad(action.IsDialogRight() ? 1 : -1);
        }
    }
}
