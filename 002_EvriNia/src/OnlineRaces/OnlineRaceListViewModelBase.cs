/*
 * Serves as the shared base for race list view models. On load it subscribes to the race manager's
 * synchronization-finished event, shows progress and forces a synchronization. When that finishes
 * it hides progress, reports a failure if there was one, and rebuilds Races from the manager's
 * races through the subclass's DoSelectRaces filter. Unload unsubscribes and clears Races.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using alroVel;
using alroVel.OnlineRace;
using alroVel.Synchronization;
using alroVel.User;
using EvriNia.Main;
using EvriNia.Training;

namespace EvriNia.OnlineRaces
{
    public abstract class OnlineRaceListViewModelBase : ViewModelBase
    {
        private readonly dravivioOnlineRaceManager _manager;
        private dravivioOnlineRace[] _races;

        protected abstract IEnumerable<dravivioOnlineRace> DoSelectRaces(dravivioOnlineRace[] allRaces);

        public OnlineRaceListViewModelBase()
        {
            _manager = IoC.Get<dravivioOnlineRaceManager>();
        }

        public dravivioOnlineRace[] Races
        {
            get { return _races; }
            private set
            {
                // Reference comparison, so every rebuild creates a new array and always notifies.
                if (_races == value)
                    return;
                _races = value;
                NotifyOfPropertyChange(nameof(Races));
            }
        }

        /// <summary>
        /// Starts only while the race is entering or running and the user has a rider entry not yet
        /// Finished; otherwise it silently does nothing.
        /// </summary>
        public void StartRace(dravivioOnlineRace race, alroVel.User.dravivioUser user)
        {
            if (!race.IsEnteringOrRunning())
                return;

            var rider = race.GetRiderById(user.Id);
            if (rider == null || rider.Status == dravivioOnlineRiderStatus.Finished)
                return;

            _messenger.PublishOnUIThread(new MainNavigateMessage(new PretrainingView(race)));
        }

        private void manager_SynchronizationFinished(dravivioISynchronizable syncObject, bool success)
        {
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            if (!success)
            {
                _messenger.PublishOnUIThread(NotificationMessage.Error(Resources.txtRaceListSyncFailed, this));
            }
            // Rebuilds even after a failed synchronization, so the list shows whatever races the
            // manager still holds.
            RebuildRaces();
        }

        protected void RebuildRaces()
        {
            // The finished list is sorted newest first and every other list earliest first. Equal
            // start times fall back to name and then Id, so the order is deterministic.
            bool orderAscending = this is FinishedViewModel == false;

            Races = DoSelectRaces(_manager.OnlineRaces).OrderByWithDirection(r => r.StartTime, orderAscending)
                .ThenBy(r => r.Name).ThenBy(r => r.Id).ToArray();
        }

        private void ReloadRaces()
        {
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            _manager.ForceSynchronize();
        }

        protected override void DoLoad()
        {
            base.DoLoad();

            _manager.SynchronizationFinished += manager_SynchronizationFinished;

            ReloadRaces();
        }

        protected override void DoUnload()
        {
            base.DoUnload();
            _manager.SynchronizationFinished -= manager_SynchronizationFinished;

            Races = null;
        }
    }
}
