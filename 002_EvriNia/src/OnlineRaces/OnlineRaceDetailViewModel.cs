/*
 * Backs the detail panel for one online race. It shows the riders sorted by race number and a
 * countdown, and lets the logged-in user register, unregister, enter the race or open its web
 * page. Loading subscribes to the race's property changes, starts the countdown, loads the riders
 * and starts a refresh; unloading stops the countdown and unsubscribes. Register and Unregister
 * show a progress indicator around the backend call and turn backend errors into notifications. On
 * success they ask the manager for a fresh race and re-raise every binding. A Riders change raised
 * by the race reloads the riders and recomputes Registered and CanEnter.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using alroVel;
using alroVel.OnlineRace;
using EvriNia.Helper;
using EvriNia.Main;
using EvriNia.Main.BackendErrors;
using EvriNia.Routes;
using EvriNia.Routes.Training;
using EvriNia.Training;
using EvriNia.User;

namespace EvriNia.OnlineRaces
{
    public class OnlineRaceDetailViewModel:SubscribedViewModelBase
    {
        private readonly dravivioOnlineRaceManager _manager;
        private readonly alroVel.User.dravivioUser _user;
        private readonly dravivioOnlineRace _race;
        private readonly TrainerCheckViewModel _trainerCheck;
        private dravivioOnlineRider[] _riders;
        /// <summary>
        /// The logged-in user's rider entry in this race, or null when not registered. Registered
        /// and CanEnter read it, and LoadRiders reads it again after each rider change.
        /// </summary>
        private dravivioOnlineRider _riderUser;
        private readonly OnlineRaceCountDown _countDown;
        private string _password;
        private bool _showPassword;

        public OnlineRaceDetailViewModel(dravivioOnlineRace race)
        {
            _manager = IoC.Get<dravivioOnlineRaceManager>();
            _user = IoC.Get<dravivioApplicationBackend>().LoggedUser;
            _trainerCheck = IoC.Get<TrainerCheckViewModel>();

            _race = race;

            // Read here as well as in LoadRiders, so Registered and CanEnter give correct values
            // even before DoLoad runs.
            _riderUser = _race.GetRiderById(_user.Id);

            _countDown = new OnlineRaceCountDown(_race, _user.Id);
        }

        public dravivioOnlineRace Race
        {
            get { return _race; }
        }

        public dravivioOnlineRider[] Riders
        {
            get { return _riders; }
            set
            {
                _riders = value;
                NotifyOfPropertyChange(nameof(Riders));
            }
        }

        public OnlineRaceCountDown CountDown
        {
            get { return _countDown; }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    NotifyOfPropertyChange(nameof(Password));
                }
            }
        }

        public bool ShowPassword
        {
            get { return _showPassword; }
            private set
            {
                if (_showPassword != value)
                {
                    _showPassword = value;
                    NotifyOfPropertyChange(nameof(ShowPassword));
                }
            }
        }

        /// <summary>
        /// The Registered test comes before the Status read, so with no rider entry the &amp;&amp;
        /// short-circuits and _riderUser is never dereferenced.
        /// </summary>
        public bool CanEnter
        {
            get
            {
                if (!_race.IsEnteringOrRunning())
                    return false;

                return Registered && (_riderUser.Status != dravivioOnlineRiderStatus.Finished);
            }
        }

        public bool Registered
        {
            get { return _riderUser != null; }
        }

        public bool RegistrationClosed
        {
            get { return _race.RegistrationClosed; }
        }

        /// <summary>
        /// Compares enum order, so Running and every status declared after it close unregistration
        /// even while registration is still open.
        /// </summary>
        public bool UnregistrationClosed
        {
            get { return _race.RegistrationClosed || _race.Status >= dravivioOnlineRaceStatus.Running; }
        }

        protected override void DoLoad()
        {
            base.DoLoad();

            // The race keeps a reference to this handler until DoUnload removes it; without that
            // removal, rider changes would keep reloading an unloaded panel.
            _race.PropertyChanged += Race_PropertyChanged;

            _countDown.Start();

            LoadRiders();

            // Not awaited; the riders loaded on the line above show until the fresh race arrives.
            RefreshRaceAsync();
        }

        protected override void DoUnload()
        {
            _countDown.Stop();

            _race.PropertyChanged -= Race_PropertyChanged;
            base.DoUnload();
        }

        public void StartRace()
        {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new PretrainingView(_race)));
        }

        public void ViewMore()
        {
            OpenUriHelper.Open(OpenUriHelper.GenerateUrlForOnlineRaceDetail(_user.UserName, _race.Id));
        }

        /// <summary>
        /// Async void: failures other than alroVelException are not caught here.
        /// </summary>
        public async void Register()
        {
            // Clears any earlier notification from this view model before a new attempt, so stale
            // errors don't linger.
            _messenger.PublishOnUIThread(NotificationMessage.Hide(this, true));

            // The exclusion check and the password check both run before the progress indicator
            // appears, so a refusal there leaves no progress shown and makes no backend call.
            var checker = new UserExcludedRegistrationChecker();
            if (!checker.CheckRegistration())
                return;

            if (!CheckRegistrationPassword())
                return;

            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            try
            {
                await _manager.RegisterToRace(_race.Id);
            }
            catch (alroVelException backendException)
            {
                _messenger.PublishOnUIThread(NotificationMessage.Error(BackendErrors.Translate(backendException, Resources.errRegistration), this));
                return;
            }
            finally
            {
                // Runs on both the success path and the error return, so the progress indicator is
                // always hidden once the call ends.
                _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            }

            // Started without awaiting, so the trainer warning below can appear before the
            // refreshed data does.
            RefreshRaceAsync();

            // Registration has already succeeded at this point, so a trainer that doesn't fit the
            // race's device filter only produces a warning, not an error.
            if (_trainerCheck.ShowTrainerWarning())
            {
                if (!dravivioOnlineRaceDeviceFilterHelper.CheckTrainer(_user.DeviceManager.Trainer, _race.DeviceFilter))
                {
                    NotificationWarn(Resources.errTrainerType);
                }
            }
        }

        public async void Unregister()
        {
            _messenger.PublishOnUIThread(NotificationMessage.Hide(this, true));

            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            try
            {
                await _manager.UnregisterFromRace(_race.Id);
            }
            catch (alroVelException backendException)
            {
                _messenger.PublishOnUIThread(NotificationMessage.Error(BackendErrors.Translate(backendException, Resources.errUnregistration), this));
                return;
            }
            finally
            {
                _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            }

            RefreshRaceAsync();
        }

        /// <summary>
        /// Returns void, so callers can't wait for it. The countdown text and all bindings are
        /// refreshed only after the manager's GetFreshRace completes.
        /// </summary>
        private async void RefreshRaceAsync()
        {
            await _manager.GetFreshRace(_race.Id);

            _countDown.RefreshText();

            Refresh();
        }

        private void LoadRiders()
        {
            // The riders are copied into an array and then sorted by race number; riders numbered
            // 3, 1, 2 show as 1, 2, 3.
            Riders = _race.Riders.ToArray().OrderBy(r => r.RaceNumber).ToArray();

            _riderUser = _race.GetRiderById(_user.Id);
            // Both properties derive from _riderUser, so they must be re-raised whenever it is
            // re-read.
            NotifyOfPropertyChange(() => Registered);
            NotifyOfPropertyChange(() => CanEnter);
        }

        /// <summary>
        /// Passes when the race has no password, or when the control hash of the typed password
        /// equals the race's stored value ignoring case. An empty entry only reveals the password
        /// box, so the first Register on a protected race asks for a password without an error. A
        /// wrong password also publishes an error. The field is cleared in every non-trivial
        /// outcome.
        /// </summary>
        private bool CheckRegistrationPassword()
        {
            if (String.IsNullOrEmpty(_race.Password))
                return true;

            if (String.IsNullOrEmpty(_password))
            {
                Password = "";
                ShowPassword = true;
                return false;
            }

            // The typed text is never compared directly; only its control hash is matched against
            // the race's Password.
            string passwordHash = OpenUriHelper.GetPasswordControlHash(_password);
            if (String.Equals(_race.Password, passwordHash, StringComparison.InvariantCultureIgnoreCase))
            {
                Password = "";
                ShowPassword = false;
                return true;
            }

            Password = "";
            ShowPassword = true;
            _messenger.PublishOnUIThread(NotificationMessage.Error(Resources.errRegistration + " - " + EvriNia.Main.BackendErrors.Resources.api4012, this));

            return false;
        }

        /// <summary>
        /// Reacts only to Riders changes; all other race property changes are ignored here.
        /// </summary>
        private void Race_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(dravivioOnlineRace.Riders))
            {
                LoadRiders();
            }
        }
    }
}
