/*
 * Keeps a filtered, sorted list of the activity manager's activities and opens one on request. The
 * list is rebuilt from the manager's activity infos on load, whenever an activity is added or
 * removed, and whenever a FilterActivitiesMessage arrives; the latest message replaces the stored
 * filter. Opening an activity loads it through the manager, shows the main progress indicator
 * while it loads, and then navigates to its detail view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using alroVel.Activity;
using alroVel.Training;
using EvriNia.Activities.Detail;
using EvriNia.Activities.Messages;
using EvriNia.Main;

namespace EvriNia.Activities
{
    /// <summary>
    /// The signed-in user's activities as the filter above them chooses and sorts them; an
    /// activity chosen opens its detail.
    /// </summary>
    public class ActivitiesViewModel : SubscribedViewModelBase, IHandle<FilterActivitiesMessage>
    {
        private readonly dravivioActivityManager _manager;
        /// <summary>
        /// Until a message arrives, the list is sorted by date and all distances, types and
        /// durations pass.
        /// </summary>
        private FilterActivitiesMessage _filter = new FilterActivitiesMessage(Routes.SortedBy.Date, Routes.Distance.All, dravivioTrainingType.All, Routes.Duration.All);
        private List<dravivioActivityListItem> _activities;

        public ActivitiesViewModel()
        {
            _manager = IoC.Get<dravivioActivityManager>();
            Filter = new ActivitiesFilterViewModel();
        }

        public ActivitiesFilterViewModel Filter { get; private set; }

        public List<dravivioActivityListItem> Activities
        {
            get { return _activities; }
            private set
            {
                _activities = value;
                NotifyOfPropertyChange("Activities");
            }
        }

        protected override void DoLoad()
        {
            base.DoLoad();
            // These handlers are attached only while the view is loaded; DoUnload removes the same
            // handlers, so an unloaded view model stops rebuilding.
            _manager.ActivityAdded += Manager_ActivitiesChanged;
            _manager.ActivityRemoved += Manager_ActivitiesChanged;
            RebuildActivities();
        }

        protected override void DoUnload()
        {
            _manager.ActivityAdded -= Manager_ActivitiesChanged;
            _manager.ActivityRemoved -= Manager_ActivitiesChanged;
            base.DoUnload();
        }

        public void Handle(FilterActivitiesMessage message)
        {
            _filter = message;
            RebuildActivities();
        }

        private void Manager_ActivitiesChanged(object sender, EventArgs e)
        {
            RebuildActivities();
        }

        private void RebuildActivities()
        {
            // Each list item wraps one activity info. Sorting comes first, then the duration,
            // distance and type filters, in that order.
            Activities = _manager.ActivityInfos.ToList().Select(i => new dravivioActivityListItem(i))
                .Sort(_filter.SortedBy).Limit(_filter.Duration).Limit(_filter.Distance).Select(_filter.Type).ToList();
        }

        /// <summary>
        /// Loads the activity, from the backend where it isn't here, and shows its detail.
        /// </summary>
        public async void Open(dravivioActivityListItem item)
        {
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            dravivioActivity activity = await _manager.GetOrLoadActivity(item.Activity);
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            // A null activity means the load failed; the error message is formatted with the
            // item's name.
            if (activity == null)
            {
                NotificationError(string.Format(Resources.errActivityDownload + " " + Properties.Resources.errInternetTryAgain, item.Name));
                return;
            }
            // The false argument means the detail is not opened as the end of a route ride.
            _messenger.PublishOnUIThread(new MainNavigateMessage(new ActivityDetailView(activity, false)));
        }
    }
}
