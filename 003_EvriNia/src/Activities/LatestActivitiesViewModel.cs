/*
 * Lists the user's twenty most recent activities and lets one be started again. While the view is
 * loaded, the activity manager's added and removed events rebuild the list, and DoUnload detaches
 * them. Start loads the full activity and reports a failed load. Otherwise it opens the matching
 * pre-training or free ride screen by training type.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using alroVel;
using alroVel.Activity;
using alroVel.Training;
using log4net;
using EvriNia.Main;
using EvriNia.OtherRides;
using EvriNia.Routes.PreTraining;
using EvriNia.Workouts;

namespace EvriNia.Activities
{
    public class LatestActivitiesViewModel : ViewModelBase
    {       
        /// <summary>
        /// Resolved once from the IoC container. Its event subscriptions follow DoLoad and
        /// DoUnload.
        /// </summary>
        private readonly dravivioActivityManager _activityManager;
        private PretrainingRouteStarter _routeStarter;

        private PretrainingWorkoutStarter _workoutStarter;

        private dravivioActivityInfo[] _activities = new dravivioActivityInfo[0];
        /// <summary>
        /// Set while a start loads its activity: Monitor would let the UI thread in again.
        /// </summary>
        private bool _starting;

        public LatestActivitiesViewModel()
        {
            _activityManager = IoC.Get<dravivioActivityManager>();
        }

        public dravivioActivityInfo[] Activities
        {
            get => _activities;
            private set
            {
                _activities = value;
                NotifyOfPropertyChange();
            }
        }

        protected override void DoLoad()
        {
            base.DoLoad();
            // DoUnload must remove these same handlers, or the manager keeps reloading the list
            // for an unloaded view.
            _activityManager.ActivityAdded += activityManager_ActivityAddedOrRemoved;
            _activityManager.ActivityRemoved += activityManager_ActivityAddedOrRemoved;
            LoadActivities();
        }

        protected override void DoUnload()
        {
            base.DoUnload();
            _activityManager.ActivityAdded -= activityManager_ActivityAddedOrRemoved;
            _activityManager.ActivityRemoved -= activityManager_ActivityAddedOrRemoved;
        }

        private void LoadActivities()
        {
            // Newest first by StartTime and capped at 20. Fewer activities give a shorter array,
            // and none gives an empty one.
            Activities = _activityManager.ActivityInfos
                .OrderByDescending(a => a.StartTime)
                .Take(20)
                .ToArray();
        }

        private void activityManager_ActivityAddedOrRemoved(object sender, EventArgs e)
        {
            LoadActivities();
        }

        public async void Start(dravivioActivityInfo info)
        {
            // A second call during the await returns at once instead of starting twice.
            if (_starting) return;
            _starting = true;

            dravivioActivity a;

            try
            {
                a = await _activityManager.GetOrLoadActivity(info);
            }
            finally
            {
                // Reset in finally so a load that throws does not block later starts; the
                // exception still leaves this async void method.
                _starting = false;
            }

            // A null result means the activity could not be obtained. The message is formatted
            // with the activity name, and nothing starts.
            if (a == null)
            {
                NotificationError(string.Format(Resources.errActivityDownload + " " + Properties.Resources.errInternetTryAgain, info.ActivityName));
                return;
            }


            // Cycling rides without a positive virtual route id start nothing, and neither does
            // any other training type.
            switch (a.TrainingType)
            {
                case dravivioTrainingType.Cycling:
                    if (a.VirtualRouteId > 0)
                        StartRoutePretraining(a.VirtualRouteId);
                    break;
                case dravivioTrainingType.FreeRide:
                    StartFreeRide();
                    break;
                case dravivioTrainingType.Workout:
                    StartWorkoutPretraining(a.IntervalId);
                    break;
            }
        }

        private void StartRoutePretraining(int id)
        {
            // The starter is kept in a field, replacing any earlier one.
            _routeStarter = new PretrainingRouteStarter();
            _routeStarter.Start(id);
        }

        private void StartFreeRide()
        {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new FreeRideView()));
        }

        private void StartWorkoutPretraining(int id)
        {
            _workoutStarter = new PretrainingWorkoutStarter();
            _workoutStarter.Start(id);
        }
    }
}
