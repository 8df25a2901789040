using System.IO;
using Caliburn.Micro;
using alroVel.Route;
using alroVel.Route.RouteVideo;
using EvriNia.Routes.Messages;
using EvriNia.Training;

namespace EvriNia.Routes.PreTraining
{
    /// <summary>
    /// The route of the pre-training: its figures, the video the ride plays and the start.
    /// </summary>
    public class PretrainingRouteViewModel : PropertyChangedBase
    {
        private readonly dravivioRouteVideoManager _videoManager = IoC.Get<dravivioRouteVideoManager>();
        private bool _showVideo = true;
        private bool _hd;
        private bool _useLocalVideo;
        private bool _realPartnerSelected;

        public PretrainingRouteViewModel(TrainerCheckViewModel trainerCheck, dravivioRouteOverview route)
        {
            TrainerCheck = trainerCheck;
            Route = route;
            _useLocalVideo = LocalVideoAvailable;
        }

        public TrainerCheckViewModel TrainerCheck { get; private set; }

        public dravivioRouteOverview Route { get; private set; }

        /// <summary>
        /// A real partner rides along.
        /// </summary>
        public bool RealPartnerSelected
        {
            get { return _realPartnerSelected; }
            set
            {
                _realPartnerSelected = value;
                NotifyOfPropertyChange("RealPartnerSelected");
            }
        }

        public bool ShowVideo
        {
            get { return _showVideo; }
            set
            {
                _showVideo = value;
                NotifyOfPropertyChange("VideoTypeSelection");
            }
        }

        public bool Hd
        {
            get { return _hd; }
            set
            {
                _hd = value;
                NotifyOfPropertyChange("VideoTypeSelection");
            }
        }

        /// <summary>
        /// The route's video is on this computer and may be played from it.
        /// </summary>
        public bool LocalVideoAvailable
        {
            get { return !Route.VideoStreamRequired && _videoManager.GetVideoInfoForRoute(Route)?.IsDownloaded == true; }
        }

        public bool UseLocalVideo
        {
            get { return _useLocalVideo && LocalVideoAvailable; }
            set
            {
                _useLocalVideo = value;
                NotifyOfPropertyChange("UseLocalVideo");
                NotifyOfPropertyChange("VideoTypeSelection");
            }
        }

        public VideoTypeSelection VideoTypeSelection
        {
            get
            {
                if (!ShowVideo || !Route.HasVideo)
                    return VideoTypeSelection.None;
                return UseLocalVideo ? VideoTypeSelection.Local : Hd ? VideoTypeSelection.StreamHd : VideoTypeSelection.Stream;
            }
        }

        /// <summary>
        /// The rider chose to delete the local video that doesn't fit the ride: it goes, and the
        /// ride streams the video.
        /// </summary>
        public void UpdateVideo()
        {
            File.Delete(_videoManager.GetVideoInfoForRoute(Route).LocalFilePath);
            UseLocalVideo = false;
            NotifyOfPropertyChange("LocalVideoAvailable");
        }

        public void Start()
        {
            IoC.Get<IEventAggregator>().PublishOnUIThread(new StartRouteTrainingRequest(false));
        }

        /// <summary>
        /// A race against the route's records: the ride counts as one.
        /// </summary>
        public void StartRace()
        {
            IoC.Get<IEventAggregator>().PublishOnUIThread(new StartRouteTrainingRequest(true));
        }
    }
}
