/*
 * Drives the screen shown before an online race. It validates the race at construction, runs a
 * countdown while loaded, and owns a holder for the training windows it opens. Handling a
 * StartOnlineRaceMessage runs a chain of checks in order: race not finished, route present, user
 * registered and not finished, pretraining and trainer checks, then the device filter. Any failed
 * check ends the attempt. After that the route is fetched and synchronized, the server time offset
 * is refreshed, and a net-race training with one local racer is set on the backend and shown in a
 * new training window.
 */
using System;
using System.Reflection;
using Caliburn.Micro;
using alroVel;
using alroVel.Activity;
using alroVel.OnlineRace;
using alroVel.Route;
using alroVel.Synchronization;
using alroVel.Training.NetRace;
using alroVel.User;
using EvriNia.Main;
using EvriNia.Training;
using EvriNia.Routes;
using EvriNia.Routes.PreTraining;
using EvriNia.Routes.Training;

namespace EvriNia.OnlineRaces
{
    public class PretrainingViewModel:PretrainingViewModelBase,ICanGoBack,IHandle<StartOnlineRaceMessage>
    {
        private static readonly log4net.ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        private readonly dravivioOnlineRace _race;
        private readonly dravivioOnlineRaceManager _manager;
        private readonly dravivioActivityManager _activityManager;
        private readonly dravivioApplicationBackend _appBackend;
        private readonly RouteService _routeService;
        private readonly ServerTimeService _serverTimeService;
        private readonly PretrainingRouteViewModel _pretrainingRouteViewModel;
        private readonly OnlineRaceCountDown _countDown;

        /// <summary>
        /// Created in DoLoad and disposed in DoUnload. Handle resets it before adding each new
        /// window.
        /// </summary>
        private RouteTrainingWindowsHolder _windowsHolder;

        public PretrainingViewModel(dravivioOnlineRace race)
        {
            Preconditions.CheckArgumentNotNull(race, nameof(race));
            // The route is required up front because the constructor reads Route.Premium and
            // builds the route view model from it.
            Preconditions.CheckArgument(race.Route != null, "race has no Route");

            _race = race;
            _manager = IoC.Get<dravivioOnlineRaceManager>();
            _activityManager = IoC.Get<dravivioActivityManager>();
            _appBackend = IoC.Get<dravivioApplicationBackend>();
            _routeService = IoC.Get<RouteService>();
            _serverTimeService = IoC.Get<ServerTimeService>();

            PretrainingChecker.Premium = _race.Route.Premium;

            _pretrainingRouteViewModel = new PretrainingRouteViewModel(TrainerCheck, _race.Route);
            _countDown = new OnlineRaceCountDown(_race, _user.Id);
        }

        public dravivioOnlineRace Race
        {
            get { return _race; }
        }

        public dravivioRouteOverview Route
        {
            get { return _race.Route; }
        }

        public GoBackAction GoBackAction { get; set; }

        public PretrainingRouteViewModel PretrainingRouteViewModel
        {
            get { return _pretrainingRouteViewModel; }
        }

        public OnlineRaceCountDown CountDown
        {
            get { return _countDown; }
        }

        public void GoBack()
        {
            GoBackAction.GoBack();
        }

        protected override void DoLoad()
        {
            base.DoLoad();

            _windowsHolder = new RouteTrainingWindowsHolder();
            _countDown.Start();
        }

        protected override void DoUnload()
        {
            _windowsHolder.Dispose();

            _countDown.Stop();

            base.DoUnload();
        }

        /// <summary>
        /// Async void, so callers can't await it. Each failure path returns early, and some return
        /// without a notification of their own.
        /// </summary>
        public async void Handle(StartOnlineRaceMessage message)
        {
            NotificationHide();

            if (_race.IsFinished())
            {
                NotificationError(Resources.txtRaceEnded);
                return;
            }

            if (_race.Route == null)
            {
                NotificationError("Race has no route");
                return;
            }

            var rider = _race.GetRiderById(_user.Id);
            if (rider == null)
            {
                NotificationError("User is not registered.");
                return;
            }

            if (rider.Status == dravivioOnlineRiderStatus.Finished)
            {
                NotificationError(Resources.txtYouHaveFinished);
                return;
            }

            // These two checks stop the start when they return false; this method adds no
            // notification for them.
            if (!await PretrainingChecker.Check(false))
                return;

            if (!TrainerCheck.CheckTrainer())
                return;

            if (!dravivioOnlineRaceDeviceFilterHelper.CheckTrainer(_user.DeviceManager.Trainer, _race.DeviceFilter))
            {
                NotificationError(Resources.errTrainerType);
                return;
            }

            // A null route ends the attempt with no notification from here.
            var route = await _routeService.GetOrDownloadRoute(_race.RouteId);
            if (route == null)
                return;

            // When the route reports its last synchronization as older than one hour (for example
            // 90 minutes), its stored timestamp is cleared before synchronizing.
            if (route.LastSynchronizationTimestampOlder(TimeSpan.FromHours(1)))
            {
                route.ClearLastSynchronizationTimestamp();
            }

            if (!await _routeService.SynchronizeRoute(route))
                return;

            // Without a fresh server time offset no training is created, and an error is published
            // instead.
            if (!await _serverTimeService.Refresh())
            {
                _messenger.PublishOnUIThread(NotificationMessage.Error(Resources.errServerTime));
                return;
            }

            // Passed into the training so that race timing uses server time rather than the local
            // clock.
            var timeOffset = _serverTimeService.TimeOffset;

            dravivioTrainingNetRace training = new dravivioTrainingNetRace(_manager, _race, route, timeOffset);
            _appBackend.SetTraining(training);

            var racer = new dravivioTrainingProfileNetLocalRacer(training, _user, _activityManager);
            training.AddMember(racer);

            // Reset before the new window is added to the holder.
            _windowsHolder.Reset();

            log.Info($"Onlinerace training init: race: {_race.Id}, video: {_pretrainingRouteViewModel.VideoTypeSelection}");

            var subview = new ProfileTrainingView(racer,
                    _pretrainingRouteViewModel.VideoTypeSelection,
                    true, // onlineRace always use pause
                    true, // onlineRace always shows remaining time
                    false,
                    null);

            TrainingWindow window = TrainingWindow.CreateWindow(
                                Resources.txtTrainingWindowTitle,
                                subview,
                                new TrainingMenuView(),
                                null);

            _windowsHolder.Add(window);
            window.ShowWindow();
        }
    }
}
