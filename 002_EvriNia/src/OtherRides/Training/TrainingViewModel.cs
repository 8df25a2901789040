/*
 * Runs a free ride. It creates a local freeride training for the logged-in user, optionally plays
 * a local video named in settings, and lets the rider change load either as slope percent or as
 * power. On every time tick it updates current and previous lap times. For free-access users, once
 * elapsed time passes the limit, it pauses and disables auto-resume. A settings dialog sends video
 * and slope mode changes back through its property change events.
 */
using EvriNia.Training;
using alroVel.Training.Freeride;
using System;
using System.Reflection;
using log4net;
using alroVel.Activity;
using EvriNia.Training.CurrentDataPanel;
using EvriNia.Properties;
using alroVel;
using Caliburn.Micro;
using alroVel.Logging.GA;
using EvriNia.Controls.Video;

namespace EvriNia.OtherRides.Training
{
    public class TrainingViewModel : IntervalTrainingViewModelBase<dravivioTrainingFreerideLocalUser>
    {
        private const double FREE_ACCESS_TIME = 3600; // 1 hour
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());
        private readonly CurrentPreviousLapViewModel _lap;
        private readonly LapViewModel _currentLap;
        private SettingsViewModel _settings;
        private TrainingSimpleVideoElement _videoPlayer;
        /// <summary>
        /// Zero means no limit; only free-access users get a positive value.
        /// </summary>
        private double _timeLimit;
        private bool _isTimeLimitOver;

        /// <summary>
        /// CreateLocalTraining runs as a static call before the base constructor. CanSlopeMode must
        /// be set before OnSlopeModeChanged, since slope mode is on only when both it and the
        /// setting allow it.
        /// </summary>
        public TrainingViewModel() : base(CreateLocalTraining(), true)
        {
            CanSlopeMode = ((dravivioTrainingFreeride)_training).CanSlopeMode;
            supportGearing = false;
            _lap = new CurrentPreviousLapViewModel();
            _currentLap = new LapViewModel();
            OnSlopeModeChanged();
            InitVideoUrl();
            InitTimeLimit();
        }

        private void InitVideoUrl() {
            string video = FreeRideSettings.Default.VideoPath;
            // A blank or whitespace path leaves no video, so HasVideo is false. A non-blank path
            // that is not a valid URI makes the Uri constructor throw.
            VideoUrl = string.IsNullOrWhiteSpace(video) ? null : new Uri(video);
        }

        public CurrentPreviousLapViewModel Lap {get {return _lap;}}
        public LapViewModel CurrentLap { get { return _currentLap; } }

        public bool CanSlopeMode { get; private set; }

        public SettingsViewModel Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                // Swapping settings moves the change subscription to the new object and seeds its
                // ShowVideo from the current value. Setting null only detaches.
                if (_settings != value)
                {
                    if (_settings != null)
                    {
                        _settings.PropertyChanged -= Settings_PropertyChanged;
                    }
                    _settings = value;
                    if (_settings != null)
                    {
                        _settings.ShowVideo = ShowVideo;
                        _settings.PropertyChanged += Settings_PropertyChanged;

                    }
                    NotifyOfPropertyChange(() => Settings);
                }
            }
        }

        public TrainingSimpleVideoElement VideoPlayer
        {
            get {return _videoPlayer;}
            set
            {
                // Setting the player applies the saved mute setting right away.
                _videoPlayer = value;
                MuteVideo(Properties.RideSettings.Default.MuteVideo);
                NotifyOfPropertyChange(() => VideoPlayer);
            }
        }

        public Uri VideoUrl { get; private set; }
        public override bool HasVideo { get { return VideoUrl != null; } }

        public bool IsTimeLimitOver
        {
            get
            {
                return _isTimeLimitOver;
            }
            set
            {
                _isTimeLimitOver = value;
                NotifyOfPropertyChange(() => IsTimeLimitOver);
            }
        }

        protected override void DoLoad()
        {
            base.DoLoad();

            // The view mode follows video availability, and a feature hit is tracked only when a
            // local video exists.
            if (HasVideo)
            {
                ViewMode = TrainingViewMode.Video;
                IoC.Get<TrackerService>().TrackEventFeatureHit(GetType(), "HasLocalVideo");
            }
            else
            {
                ViewMode = TrainingViewMode.Graph;
            }
        }

        protected override void DoUnload()
        {
            base.DoUnload();
        }

        protected override void OnStateChanged(alroVel.Training.dravivioTraining training)
        {
            base.OnStateChanged(training);
            StateChangedToVideoPlayer(VideoPlayer);
        }

        /// <summary>
        /// Builds the freeride training, adds the local user as its member, and registers the
        /// training with the backend before returning the member to the base class.
        /// </summary>
        private static dravivioTrainingFreerideLocalUser CreateLocalTraining()
        {
            var backend = IoC.Get<dravivioApplicationBackend>();
            var user = backend.LoggedUser;
            var manager = IoC.Get<dravivioActivityManager>();
            log.Info(string.Format("Free ride training init: video: {0}", FreeRideSettings.Default.VideoPath));
            var t = new dravivioTrainingFreeride();
            var local = new dravivioTrainingFreerideLocalUser(t, user, manager);
            t.AddMember(local);
            backend.SetTraining(t);
            return local;
        }

        protected override void OnTimeChanged(alroVel.Training.dravivioTraining training)
        {
            base.OnTimeChanged(training);

            // The previous lap is zero until a lap has ended. Once the limit is exceeded, for
            // example elapsed 3601 against 3600, the ride pauses, auto-resume is turned off so it
            // stays paused, and IsTimeLimitOver is raised. The lap number is the count of laps in
            // the activity.
            _lap.Current = TimeSpan.FromSeconds(_localTraining.CurrentLap.Duration);
            var prevLap = _localTraining.PreviousLap;
            _lap.Previous = prevLap==null ?  TimeSpan.Zero : TimeSpan.FromSeconds(prevLap.Duration);
            if (_timeLimit > 0 && _timeLimit < _localTraining.Training.ElapsedTime)
            {
                Pause();
                AllowAutoResume = false;
                IsTimeLimitOver = true;
            }

            var currentLap = _localTraining.CurrentLap;
            _currentLap.SetDataForIntervalTraining(currentLap);
            _currentLap.Number = _localTraining.Activity.Laps.Count;
        }

        protected override void DoChangeLoad(float offset)
        {
            // Only the sign of offset is kept, and its size is replaced by the configured step;
            // for example, -3 with a step of 1 becomes -1.
            offset = FreeRideSettings.Default.ChangeOffset * (offset < 0 ? -1 : 1);
            if (_localTraining.FreerideTraining.SlopeMode)  // volne - SLOPe
            {
                // Slope is clamped to the range 0 to 30; for example, 29.5 plus a step of 1 gives
                // 30. Load control is updated only when the value actually changes.
                float newResistanceSlope = Math.Max(0, Math.Min(_localTraining.ResistanceSlope + offset, 30));
                if (_localTraining.ResistanceSlope != newResistanceSlope)
                {
                    _localTraining.ResistanceSlope = newResistanceSlope;
                    _loadControl.TargetLoad = newResistanceSlope;
                }
            }
            else  // VOLNE - POWER
            {
                // Power has only a lower bound of 0 and no upper clamp.
                float newResistancePower = Math.Max(0, _localTraining.ResistancePower + offset);
                if (_localTraining.ResistancePower != newResistancePower)
                {
                    _localTraining.ResistancePower = newResistancePower;
                    _loadControl.TargetLoad = newResistancePower;
                }
            }
        }

        public override void NextInterval()
        {
            // A new interval just opens a new lap on the local training.
            _localTraining.CreateLap();
        }

        void InitTimeLimit()
        {
            if (User.Subscription.IsFreeAccess)
            {
                _timeLimit = FREE_ACCESS_TIME;
            }
        }

        public void ShowSettings()
        {
            Settings = new SettingsViewModel(this);
        }

        public void MuteVideo(bool muteVideo)
        {
            VideoHelper.Mute(VideoPlayer, muteVideo);
        }

        void OnSlopeModeChanged()
        {
            // Slope mode needs both the training's capability and the setting, and it picks the
            // workout load type.
            var slopeMode = CanSlopeMode && FreeRideSettings.Default.SlopeMode;
            _loadControl.LoadType = slopeMode ? alroVel.Workout.dravivioWorkoutType.WATTS_RESISTANCE : alroVel.Workout.dravivioWorkoutType.NORMAL;
            _localTraining.FreerideTraining.SlopeMode = slopeMode;
            // The load shown is the one of the mode (W or % of slope), from the start on.
            _loadControl.TargetLoad = slopeMode ? _localTraining.ResistanceSlope : _localTraining.ResistancePower;
            if (slopeMode){
                IoC.Get<TrackerService>().TrackEventFeatureHit(GetType(), "SlopeMode");
            }
        }

        void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            // Only ShowVideo and SlopeMode changes are acted on; other settings properties are
            // ignored here.
            switch (propertyName)
            {
                case "ShowVideo":
                    ShowVideo = Settings.ShowVideo;
                    break;
                case "SlopeMode":
                    OnSlopeModeChanged();
                    break;
            }
        }
    }
}
