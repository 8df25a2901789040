/*
 * Prepares and launches a route training from the pre-training screen. The constructor gets its
 * services from IoC and builds the route panel and a partner list; changes to the list's Partners
 * update the panel's real-partner flag. DoLoad must run before any start, because it creates the
 * window holder that the classic path resets and fills; DoUnload disposes that holder. A
 * StartRouteTrainingRequest runs a chain of checks, and any of them can abort the start. It then
 * either launches an AR training with virtual partners only, or builds a training profile and
 * opens one or more training windows. The UseNewUI settings choose between the two paths and keep
 * the partner list and the AR file refresh in line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Caliburn.Micro;
using EvriNia.Controls;
using EvriNia.Properties;
using alroVel;
using alroVel.Activity;
using alroVel.Route;
using alroVel.Route.RouteRecords;
using alroVel.Route.RouteVideo;
using alroVel.Synchronization;
using alroVel.Training.Member;
using alroVel.Training.Profile;
using alroVel.Training.VirtualPartner;
using log4net;
using EvriNia.Main;
using EvriNia.Routes.PreTraining.RealPartners;
using EvriNia.Routes.Messages;
using EvriNia.Routes.Training;
using EvriNia.Training;
using EvriNia.Helper;
using Sydenor.Translations;

namespace EvriNia.Routes.PreTraining
{
    using AR;

    public class PretrainingViewModel : PretrainingViewModelBase, ICanGoBack, IHandle<CurrentRouteRequestMessage>, IHandle<StartRouteTrainingRequest>
    {
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        /// <summary>
        /// The route summary this screen was opened for; its ID is compared with _fullRoute.Id to
        /// decide whether a download is needed.
        /// </summary>
        private readonly dravivioRouteOverview _route;
        private readonly dravivioRouteManager _routeManager;
        private readonly dravivioActivityManager _activityManager;
        private readonly dravivioApplicationBackend _appBackend;
        private readonly RouteService _routeService;
        private readonly DialogService _dialogService;

        private readonly Properties.RideSettings rideSettings;
        private readonly dravivioRouteVideoManager videoManager;

        private readonly PretrainingRouteViewModel _pretrainingRouteViewModel;
        private readonly PartnerGoalListViewModel _partnerGoalList;

        /// <summary>
        /// Created in DoLoad and disposed in DoUnload; every training window this screen opens is
        /// added to it.
        /// </summary>
        private RouteTrainingWindowsHolder _windowsHolder;
        /// <summary>
        /// The full route, either handed in through SetFullRoute or downloaded on start; it is
        /// reused only while its Id matches _route.ID.
        /// </summary>
        private dravivioRoute _fullRoute;


        public PretrainingViewModel(dravivioRouteOverview route)
        {
            Preconditions.CheckArgumentNotNull(route, "route");
            _route = route;
            _routeManager = IoC.Get<dravivioRouteManager>();
            _activityManager = IoC.Get<dravivioActivityManager>();
            _appBackend = IoC.Get<dravivioApplicationBackend>();
            _routeService = IoC.Get<RouteService>();
            _dialogService = IoC.Get<DialogService>();
            rideSettings = EvriNia.Properties.RideSettings.Default;
            videoManager = IoC.Get<dravivioRouteVideoManager>();

            _pretrainingRouteViewModel = new PretrainingRouteViewModel(TrainerCheck, route);

            // init PretrainingChecker
            PretrainingChecker.Premium = _route.Premium;

            // Local routes offer no virtual partners; the factory below captures this flag, so
            // every select view model the list creates gets the same value.
            bool showVirtualPartners = !route.IsLocal;
            _partnerGoalList = new PartnerGoalListViewModel(_user, 3,
                                                            () =>
                                                            new PartnerGoalSelectViewModel
                                                            { ShowVirtualPartners = showVirtualPartners });
            // Keeps the route panel told whether a real partner is chosen, each time the list's
            // Partners change.
            _partnerGoalList.PropertyChanged += _partnerGoalList_PropertyChanged;
        }

        private void _partnerGoalList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to the Partners property; null or non-real entries do not count, so the
            // flag turns false once the last real partner is removed.
            if (e.PropertyName.Equals(nameof(PartnerGoalList.Partners)))
            {
                _pretrainingRouteViewModel.RealPartnerSelected = _partnerGoalList.Partners
                    .Any(p => p != null && p.PartnerViewModel != null && p.PartnerViewModel is RealPartnerViewModel);
            }
        }

        public bool NewUIEnabled
        {
            // Local routes never get the new UI, and so never get AR training.
            get { return !_route.IsLocal; }
        }

        public bool UseNewUI
        {
            get { return rideSettings.UseNewUI; }
            set
            {
                // An unchanged value returns early, so nothing is saved and no notification fires.
                if (UseNewUI == value)
                {
                    return;
                }

                rideSettings.UseNewUI = value;
                NotifyOfPropertyChange(nameof(UseNewUI));
                // Saved at once so the choice outlives this screen, then the partner list and AR
                // file refresh are brought in line with it.
                rideSettings.SaveQuietly();

                // update _partnerGoalList
                SetShowRealPartners();
                // restart refreshing ARFile
                StartRefreshArFile();
            }
        }

        public bool UseNewUIAll
        {
            get { return rideSettings.UseNewUIAll; }
            set
            {
                if (UseNewUIAll == value)
                {
                    return;
                }

                rideSettings.UseNewUIAll = value;
                NotifyOfPropertyChange(nameof(UseNewUIAll));
                // No AR file refresh here, because StartRefreshArFile depends on UseNewUI and the
                // route, not on this flag.
                rideSettings.SaveQuietly();

                // update _partnerGoalList
                SetShowRealPartners();
            }
        }

        public PartnerGoalListViewModel PartnerGoalList
        {
            get { return _partnerGoalList; }
        }

        public GoBackAction GoBackAction
        {
            get;
            set;
        }

        public PretrainingRouteViewModel PretrainingRouteViewModel
        {
            get { return _pretrainingRouteViewModel; }
        }

        /// <summary>
        /// AR metoda? (používá AR když lze)
        /// </summary>
        private bool UseARTraining
        {
            get
            {
                // AR needs a non-local route and UseNewUI, and then either UseNewUIAll or a route
                // marked AR; e.g. a non-local, non-AR route with UseNewUI true and UseNewUIAll
                // false takes the classic path.
                bool forceAR = _route.IsAR;

                return NewUIEnabled && UseNewUI && (UseNewUIAll || forceAR);
            }
        }

        /// <summary>
        /// Lets a caller hand over an already loaded route so the start can skip the download, as
        /// long as its Id matches.
        /// </summary>
        public void SetFullRoute(dravivioRoute route)
        {
            _fullRoute = route;
        }

        public void Handle(CurrentRouteRequestMessage message)
        {
            // Answers the virtual-partner dialog, which publishes the request when it loads and
            // builds its partner search from this reply.
            _messenger.PublishOnUIThread(new CurrentRouteResponseMessage(_route));
        }

        /// <summary>
        /// Each check below returns without starting anything when it fails: first the local
        /// checks, then premium, trainer and partner checks, then route download and
        /// synchronization, and only then the training itself.
        /// </summary>
        public async void Handle(StartRouteTrainingRequest message)
        {
            NotificationHide();

            // A leftover AR training is unhooked before Stop so its Exited handler cannot clear
            // the field later, then dropped.
            if (arTraining != null)
            {
                log.Error("Start - AR training exists.");
                arTraining.Exited -= ArTraining_Exited;
                arTraining.Stop();
                arTraining = null;
            }

            // A route with neither video nor GPS data cannot be ridden, so the start ends with an
            // error notification.
            if (!_route.HasVideo && !_route.HasGps)
            {
                NotificationError(Resources.errRouteNoGpsNoVideo);
                return;
            }

            // race passed from last window
            bool race = message.Race;

            // A limited user cannot race; the dialog lets them ride without racing, and any answer
            // but the start button ends the start.
            if (race && _user.IsLimited)
            {
                if (!ShowUserExcludedFromRaceDialog())
                {
                    return;
                }

                race = false;
            }

            bool premium = await PretrainingChecker.Check();
            if (!premium)
            {
                return;
            }

            bool trainerConnected = TrainerCheck.CheckTrainer();
            if (!trainerConnected)
            {
                return;
            }

            // Selected entries are split by type: route records become virtual partners,
            // IRealPartner entries become real partners, and anything else is ignored.
            List<object> selectedPartners = _partnerGoalList.GetSelectedPartners();
            List<dravivioRouteRecord> virtualPartners = selectedPartners.OfType<dravivioRouteRecord>().ToList();
            List<IRealPartner> realPartners = selectedPartners.OfType<IRealPartner>().ToList();

            bool partnersOk = _partnerGoalList.CheckRealPartners(realPartners);
            if (!partnersOk)
            {
                return;
            }

            // download route here
            if (_fullRoute == null || _fullRoute.Id != _route.ID)
            {
                // Downloaded when no route is held or the held one belongs to another route; a
                // null result ends the start.
                _fullRoute = await _routeService.GetOrDownloadRoute(_route);
                if (_fullRoute == null)
                {
                    return;
                }
            }

            // synchronize route
            if (!_route.IsLocal)
            {
                // Runs only for non-local routes and is awaited before the AR or classic path is
                // chosen.
                await _routeService.SynchronizeRoute(_fullRoute, 5000);
            }

            if (UseARTraining)
            {
                // The true argument checks a local video against AR playback; the dialog it may
                // show can switch to streaming or stop the start.
                if (!CheckDownloadedVideoCompatibility(true))
                {
                    return;
                }

                // download AR file
                if (_route.IsAR)
                {
                    // Only routes marked AR fetch their AR file; under UseNewUIAll a non-AR route
                    // is started in AR without one.
                    var arFile = await _routeService.GetOrDownloadARFile(_route);
                    if (arFile == null)
                    {

                        NotificationError(Sydenor.Translations.Routes.arFileDownloadError + " " + Properties.Resources.errInternetTryAgain);
                        return;

                    }
                }

                log.Info($"AR training init: route: {_route.ID}, race: {race}, video: {_pretrainingRouteViewModel.VideoTypeSelection}, " +
                    $"#v. partners: {virtualPartners.Count}");


                // Real partners are not passed to the AR training, which is why
                // SetShowRealPartners hides them while AR is in use.
                arTraining = new ARRouteTraining(_user, _fullRoute, virtualPartners, _pretrainingRouteViewModel.VideoTypeSelection, race);
                // Exited clears the field, so a later start finds no leftover training.
                arTraining.Exited += ArTraining_Exited;

                try
                {
                    arTraining.StartAR(ScreenInfo.Selected);
                }
                catch (VTException e)
                {
                    // training start validation failed, show notification
                    arTraining = null;
                    _messenger.PublishOnUIThread(NotificationMessage.Error(e.Message, this, false));
                    return;
                }


            }
            else
            {
                // On the classic path a local video must not be an AR video.
                if (!CheckDownloadedVideoCompatibility(false))
                {
                    return;
                }

                log.Info($"Route training init: route: {_route.ID}, race: {race}, video: {_pretrainingRouteViewModel.VideoTypeSelection}, " +
                         $"#v. partners: {virtualPartners.Count}, #r. partners: {realPartners.Count}");

                // create training
                dravivioTrainingProfile training = CreateTraining(_fullRoute, race);
                // Reset clears the windows of an earlier start; _windowsHolder is null until
                // DoLoad has run.
                _windowsHolder.Reset();

                // With even one real partner the multi-screen path is used, even when every
                // partner shares the selected screen.
                if (realPartners.Count == 0)
                {
                    // no real, just create single-screen window
                    CreateSingleScreenTraining(training, virtualPartners);
                }
                else
                {
                    // real partner, create multi-screen window
                    CreateMultiScreenTraining(training, realPartners, virtualPartners);
                }
            }
        }

        protected override void DoLoad()
        {
            base.DoLoad();
            // A new holder on each load, paired with Dispose in DoUnload.
            _windowsHolder = new RouteTrainingWindowsHolder();

            // The toggles only update these on change, so the AR file refresh and real-partner
            // visibility are set here from the current settings.
            StartRefreshArFile();
            SetShowRealPartners();
        }

        protected override void DoUnload()
        {
            base.DoUnload();
            _windowsHolder.Dispose();
        }

        private void SetShowRealPartners()
        {
            // Real partners are shown only when the classic path will be used, because the AR path
            // ignores them.
            _partnerGoalList.SetShowRealPartners(!UseARTraining);
        }

        private bool ShowUserExcludedFromRaceDialog()
        {
            string[] buttons = { Properties.Resources.btnCancel, Properties.Resources.btnStartTraining };
            // The answer is compared with the button text, so only the start button returns true.
            string answer = _dialogService.ShowMessageDialog(buttons,
                Sydenor.Translations.Routes.userExcludedFromRace,
                Sydenor.Translations.General.userExcludedCannotRegisterTitle);
            return answer == Properties.Resources.btnStartTraining;
        }

        private bool CheckDownloadedVideoCompatibility(bool targetAR)
        {
            // A streamed video fits either path, so only a local selection is checked.
            if (!_pretrainingRouteViewModel.VideoTypeSelection.IsLocal())
            {
                // video is streamed -> all ok
                return true;
            }

            // now video must be downloaded
            dravivioRouteVideo videoInfo = videoManager.GetVideoInfoForRoute(_route);
            // A local selection without a downloaded video stops the start with only a log entry
            // and no dialog.
            if (videoInfo == null || !videoInfo.IsDownloaded)
            {
                log.Error("Local video selected, but video not downloaded yet.");
                // this is an error as it should not happen
                return false;
            }

            // check compatibility of local video
            if (targetAR)
            {
                // For AR, a local AR video fits, and so does a plain one when the route has no AR
                // video; e.g. a plain local video on a route that has an AR video leads to the
                // dialog.
                if (videoInfo.IsAR || !_route.HasARVideo)
                {
                    // compatible
                    return true;
                }
            }
            else
            {
                // For the classic path any non-AR local video fits.
                if (!videoInfo.IsAR)
                {
                    // compatible
                    return true;
                }
            }

            // not compatible, ask user
            VideoCompatibilityDialog.VideoCompatibilityDialogResult result =
                new VideoCompatibilityDialog(_dialogService, targetAR).ShowDialog();

            // Delete refreshes the route panel's video and stops this start; UseStream switches to
            // streaming and lets the start go on; any other result stops it.
            switch (result)
            {
                case VideoCompatibilityDialog.VideoCompatibilityDialogResult.Delete:
                    _pretrainingRouteViewModel.UpdateVideo(); // update video
                    return false;

                case VideoCompatibilityDialog.VideoCompatibilityDialogResult.UseStream:
                    _pretrainingRouteViewModel.UseLocalVideo = false; // stream video
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Creates multi-screen training (only when real partners selected).
        /// </summary>
        /// <param name="training"></param>
        /// <param name="realPartners"></param>
        /// <param name="virtualPartners"></param>
        private void CreateMultiScreenTraining(dravivioTrainingProfile training, List<IRealPartner> realPartners,
                                               List<dravivioRouteRecord> virtualPartners)
        {
            // members holds the logged user first, then one member per real partner;
            // screen2members collects those who share the logged user's screen.
            List<dravivioTrainingProfileLocalUser> members = new List<dravivioTrainingProfileLocalUser>();
            List<dravivioTrainingProfileLocalUser> screen2members = new List<dravivioTrainingProfileLocalUser>();

            // create members (not yet added into training)
            dravivioTrainingProfileLocalUser loggedMember = new dravivioTrainingProfileLocalUser(training, _user, _activityManager);
            members.Add(loggedMember);

            foreach (IRealPartner realPartner in realPartners)
            {
                dravivioTrainingProfileLocalUser member = new dravivioTrainingProfileLocalUser(training, realPartner.User, _activityManager);
                members.Add(member);
            }

            // add members to training
            foreach (dravivioTrainingProfileLocalUser member in members)
            {
                // All local users join the training before any virtual partner is added.
                training.AddMember(member);
            }

            if (virtualPartners.Count > 0)
            {
                foreach (dravivioRouteRecord record in virtualPartners)
                {
                    training.AddMember(new dravivioTrainingProfileVirtualPartner(training, record, _activityManager));
                }
            }

            // Partners whose Screen equals the selected screen ride inside the logged user's
            // window; Single needs each real partner's User to match exactly one member, so a
            // repeated User or the logged user's own User throws.
            ScreenInfo screen1 = ScreenInfo.Selected;
            foreach (IRealPartner rp in realPartners)
            {
                if (screen1.Equals(rp.Screen))
                {
                    screen2members.Add(members.Single(m => m.User == rp.User));
                }
            }

            // create window for logged user
            ProfileTrainingView view = new ProfileTrainingView(loggedMember,
                                                               _pretrainingRouteViewModel.VideoTypeSelection,
                                                               false, true, true,
                                                               screen2members);
            // The logged user's window gets no screen, unlike partner windows, which get their own
            // screen.
            CreateWindow(view, null);

            // create windows for other screens
            foreach (IRealPartner rp in realPartners)
            {
                // Each partner on another screen gets a separate window on that screen.
                if (!screen1.Equals(rp.Screen))
                {
                    CreateWindowForRealPartner(members.Single(m => m.User == rp.User), rp.Screen.Screen);
                }
            }
        }

        private void CreateSingleScreenTraining(dravivioTrainingProfile training, List<dravivioRouteRecord> virtualPartners)
        {
            // Same order as the multi-screen path: the logged user first, then virtual partners,
            // all in one window.
            dravivioTrainingProfileLocalUser member = new dravivioTrainingProfileLocalUser(training, _user, _activityManager);
            training.AddMember(member);

            foreach (dravivioRouteRecord record in virtualPartners)
            {
                dravivioTrainingProfileVirtualPartner vp = new dravivioTrainingProfileVirtualPartner(training, record, _activityManager);
                training.AddMember(vp);
            }

            ProfileTrainingView view = new ProfileTrainingView(member,
                                                               _pretrainingRouteViewModel.VideoTypeSelection,
                                                               false, true, false);
            CreateWindow(view, null);
        }

        private void CreateWindowForRealPartner(dravivioTrainingProfileLocalUser realPartner, System.Windows.Forms.Screen screen)
        {
            ProfileTrainingView view = new ProfileTrainingView(realPartner,
                                                               _pretrainingRouteViewModel.VideoTypeSelection,
                                                               false, false, true);
            CreateWindow(view, screen);
        }


        private void CreateWindow(ProfileTrainingView view, System.Windows.Forms.Screen screen)
        {
            // The menu is bound to the view model behind the view, so the window and its menu
            // drive the same training.
            TrainingMenuView menuView = new TrainingMenuView(VTBind.GetBindModel<ProfileTrainingViewModel>(view));
            TrainingWindow window = TrainingWindow.CreateWindow(Resources.txtProfileTrainingWindowTitle,
                                                                view, menuView, screen);
            // Added to the holder before it is shown, so Reset and Dispose reach every opened
            // window.
            _windowsHolder.Add(window);
            window.ShowWindow();
        }


        private dravivioTrainingProfile CreateTraining(dravivioRoute route, bool race)
        {
            // Registered with the backend at once; the window builders add members afterwards.
            dravivioTrainingProfile training = new dravivioTrainingProfile(route, race);
            _appBackend.SetTraining(training);
            return training;
        }

        private void StartRefreshArFile()
        {
            // Runs only for AR routes with UseNewUI on; it is called on load and whenever UseNewUI
            // changes.
            if (!_route.IsAR || !UseNewUI)
            {
                return;
            }

            _routeService.StartRefreshArFile(_route);
        }


        public void GoBack()
        {
            // The owner must set GoBackAction before GoBack is used.
            GoBackAction.GoBack();
        }
        #region AR Training

        private void ArTraining_Exited(ARRouteTraining sender, object args)
        {
            // Clears the field when the AR training ends, so the next start begins without a
            // leftover.
            arTraining = null;
        }

        private ARRouteTraining arTraining;

        #endregion
    }
}
