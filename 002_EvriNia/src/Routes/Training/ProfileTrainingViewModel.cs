using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using alroVel;
using alroVel.Activity;
using alroVel.Route.RouteVideo;
using alroVel.Training;
using alroVel.Training.Member;
using alroVel.Training.Profile;
using EvriNia.Activities.Detail;
using EvriNia.Controls.Video;
using EvriNia.Main;
using EvriNia.Routes.GoogleMapsComponent;
using EvriNia.Routes.Messages;
using EvriNia.Training;

namespace EvriNia.Routes.Training
{
    /// <summary>
    /// The ride of a local rider along a route, in a window of its own: the rider's values, the
    /// route's video at the rider's place, the map and the riders' distances. At the rider's finish
    /// the results show; at the ride's end (Continue on the results, or Exit) the window closes and
    /// the main window shows the rider's activity.
    /// </summary>
    public class ProfileTrainingViewModel : RouteRiderViewModel, IHandle<CoolDownFinishedMessage>, IHandle<TrainingMessage>
    {
        protected readonly dravivioTraining training;
        private readonly bool _videoEnabled;
        private bool _lapButtonEnabled = true;
        private bool _trainingFinished;
        private bool _partnersPanelVisible;
        private bool _lapViewVisible;
        private bool _ended;
        private object _resultsDetail;
        private object _riders;
        private TrainingSimpleVideoElement _videoPlayer;

        /// <param name="showRemaining">The distance left shows.</param>
        /// <param name="multiScreen">The ride has windows on several displays; the riders show.</param>
        /// <param name="screenMembers">The other riders on this window's display.</param>
        public ProfileTrainingViewModel(dravivioTrainingProfileLocalUser member, GoogleMaps map, bool videoEnabled, bool showRemaining, bool multiScreen,
            List<dravivioTrainingProfileLocalUser> screenMembers = null)
            : base(member, screenMembers)
        {
            training = _training;
            Map = map;
            _videoEnabled = videoEnabled;
            ShowRemaining = showRemaining;
            PartnersPanelVisible = multiScreen || training.Members.Length > 1;
            foreach (dravivioITrainingProfileMember rider in training.Members.OfType<dravivioITrainingProfileMember>())
                Map.AddPartner(rider.RaceNumber);
        }

        public GoogleMaps Map { get; private set; }

        public bool ShowRemaining { get; private set; }

        /// <summary>
        /// The rider may pause the ride from its menu.
        /// </summary>
        public bool PauseEnabled { get; set; }

        /// <summary>
        /// The route's video, from this computer or streamed, as the pre-training chose it.
        /// </summary>
        public VideoTypeSelection VideoTypeSelection { get; set; }

        public override bool HasVideo
        {
            get { return _videoEnabled && VideoTypeSelection.IsSelected(); }
        }

        public Uri VideoUrl
        {
            get
            {
                if (!HasVideo)
                    return null;
                dravivioRouteVideo local = IoC.Get<dravivioRouteVideoManager>().GetVideoInfoForRoute(_localTraining.ProfileTraining.Route.OverView);
                return VideoTypeSelection.IsLocal() && local != null && local.IsDownloaded ? new Uri(local.LocalFilePath)
                    : new Uri(_localTraining.ProfileTraining.Route.OverView.CreateVideoOverview(VideoTypeSelection.IsHd(), false).VideoURL, UriKind.RelativeOrAbsolute);
            }
        }

        public TrainingSimpleVideoElement VideoPlayer
        {
            get { return _videoPlayer; }
            set
            {
                _videoPlayer = value;
                // The player arrives from the view after construction, so the saved mute setting
                // is applied here.
                VideoHelper.Mute(_videoPlayer, Properties.RideSettings.Default.MuteVideo);
            }
        }

        /// <summary>
        /// Km.
        /// </summary>
        public double Remaining
        {
            get { return (_localTraining.ProfileTraining.Route.Length - _localTraining.ElapsedDistance) / 1000; }
        }

        public virtual bool HideStartRacePanel { get; set; } = true;

        /// <summary>
        /// The race hasn't started: the rider warms up.
        /// </summary>
        public virtual bool NetRaceWarmUp { get; set; }

        /// <summary>
        /// A dialog over the ride (an online race's end to confirm).
        /// </summary>
        public virtual object ConfirmEndDialog { get; set; }

        public bool LapButtonEnabled
        {
            get { return _lapButtonEnabled; }
            set { _lapButtonEnabled = value; NotifyOfPropertyChange("LapButtonEnabled"); }
        }

        /// <summary>
        /// The rider has reached the route's end.
        /// </summary>
        public bool TrainingFinished
        {
            get { return _trainingFinished; }
            set { _trainingFinished = value; NotifyOfPropertyChange("TrainingFinished"); }
        }

        public object ResultsDetail
        {
            get { return _resultsDetail; }
            set { _resultsDetail = value; NotifyOfPropertyChange("ResultsDetail"); }
        }

        public bool PartnersPanelVisible
        {
            get { return _partnersPanelVisible; }
            set { _partnersPanelVisible = value; NotifyOfPropertyChange("PartnersPanelVisible"); }
        }

        public bool LapViewVisible
        {
            get { return _lapViewVisible; }
            set { _lapViewVisible = value; NotifyOfPropertyChange("LapViewVisible"); }
        }

        /// <summary>
        /// The riders with their numbers and distances (km).
        /// </summary>
        public object Riders
        {
            get { return _riders; }
            private set { _riders = value; NotifyOfPropertyChange("Riders"); }
        }

        protected override void OnStateChanged(dravivioTraining training)
        {
            base.OnStateChanged(training);
            StateChangedToVideoPlayer(VideoPlayer);
        }

        /// <summary>
        /// Each second: the riders' places, the video at the rider's place, and the finish.
        /// </summary>
        protected override void OnTimeChanged(dravivioTraining training)
        {
            base.OnTimeChanged(training);
            List<(int Number, string Name, double Distance)> riders = training.Members.OfType<dravivioITrainingProfileMember>()
                .Select(m => (m.RaceNumber, m is dravivioTrainingLocalUser local ? local.User.UserName : ((dravivioTrainingProfileVirtualPartner)m).Record.UserName,
                    m is dravivioTrainingLocalUser l ? l.ElapsedDistance : ((dravivioTrainingProfileVirtualPartner)m).ElapsedDistance)).ToList();
            foreach (var rider in riders)
                Map.SetPosition(rider.Number, rider.Distance);
            Riders = riders.OrderByDescending(r => r.Distance).Select(r => new { r.Number, r.Name, Distance = r.Distance / 1000 }).ToList();
            NotifyOfPropertyChange("Remaining");
            // The video follows the rider: it is moved where it is more than a second away.
            if (VideoPlayer != null && HasVideo && Math.Abs(VideoPlayer.Position.TotalSeconds - _localTraining.VideoTime) > 1)
                VideoPlayer.Position = TimeSpan.FromSeconds(_localTraining.VideoTime);
            if (_localTraining.InFinish && !TrainingFinished)
                member_onFinish(_localTraining);
        }

        /// <summary>
        /// The rider has reached the route's end: the results show.
        /// </summary>
        protected virtual void member_onFinish(dravivioTrainingMember member)
        {
            TrainingFinished = true;
            ResultsDetail = new RouteResultsViewModel(member as dravivioTrainingProfileLocalUser, false, this);
        }

        /// <summary>
        /// A lap pops up with its figures.
        /// </summary>
        public override void NextInterval()
        {
            if (!LapButtonEnabled || !_localTraining.CreateLap())
                return;
            LapViewVisible = true;
            _messenger.PublishOnUIThread(new SetLapViewMessage(_localTraining.Activity.Laps.Count, _localTraining.PreviousLap));
        }

        /// <summary>
        /// Every rider's window leaves the ride.
        /// </summary>
        public void Exit()
        {
            _messenger.PublishOnUIThread(TrainingMessage.ExitTraining);
        }

        /// <summary>
        /// The ride is over; the window closes once the results have been seen.
        /// </summary>
        protected override void ShowActivityDetail(dravivioActivity activity)
        {
            _ended = true;
            // A race's results have no Continue: its window closes as the race ends.
            if (ResultsDetail == null || ((RouteResultsViewModel)ResultsDetail).Race)
                Handle(new CoolDownFinishedMessage());
        }

        /// <summary>
        /// Stops the video; the window stays.
        /// </summary>
        protected void StopOnly()
        {
            VideoPlayer?.Stop();
        }

        /// <summary>
        /// Closes the ride's window; the rider signed in sees the activity in the main window.
        /// </summary>
        public virtual void Handle(CoolDownFinishedMessage message)
        {
            StopOnly();
            Window.GetWindow((DependencyObject)GetView())?.Close();
            if (_localTraining.User == IoC.Get<dravivioApplicationBackend>().LoggedUser)
                _messenger.PublishOnUIThread(new MainNavigateMessage(new ActivityDetailView(_localTraining.Activity, true)));
        }

        public virtual void Handle(TrainingMessage message)
        {
            switch (message.MessageType)
            {
                case MessageType.ShowCoolDown:
                    ResultsDetail = null;
                    if (_ended)
                        Handle(new CoolDownFinishedMessage());
                    break;
                case MessageType.ExitTraining:
                    if (_ended)
                        Handle(new CoolDownFinishedMessage());
                    else if (training.CoolDownActive)
                        training.SkipSegment();
                    else
                        Finish();
                    break;
                case MessageType.HideLapView:
                    LapViewVisible = false;
                    break;
            }
        }
    }
}
