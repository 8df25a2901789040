/*
 * Shows one recorded activity as a set of tabs and feeds each tab its data. GetTabContent builds
 * an empty view for a tab name. When that view asks for its content with a RequestContentMessage,
 * Handle answers by publishing a message built from Activity on the UI thread, so both methods
 * must use the same name constants. TabControlLoaded picks the tab shown first from RatingEnabled
 * and FromRouteTraining. GoBack runs the stored GoBackAction unless the setter dropped it.
 */
using Caliburn.Micro;
using alroVel;
using alroVel.Activity;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using EvriNia.Controls;
using EvriNia.Main;
using EvriNia.Properties;
using EvriNia.Training;

namespace EvriNia.Activities.Detail
{
    using Settings = EvriNia.Properties.Settings;  // the user's settings, not the namespace EvriNia.Settings

    public class ActivityDetailViewModel : TabControlViewModel, ICanGoBack, IHandle<Messages.RequestContentMessage>
    {
        /// <summary>
        /// The tab names below are the keys shared by GetTabContent and Handle; a name missing from
        /// either gives a logged null view or no reply.
        /// </summary>
        public const string RATING = "rating";

        public const string SUMMARY = "summary";

        public const string POWER_WORK = "power";

        public const string PEAK_SURGES = "peak";

        public const string GRAPH = "graph";

        public const string ZONES_LAPS = "zones";

        public const string ONLINE_RESULTS = "onlineResults";
        
        private bool _ratingEnabled;

        private bool _fromRouteTraining;

        private GoBackAction _goBackAction;

        public ActivityDetailViewModel(dravivioActivity activity, bool fromRouteTraining = false)
        {
            Preconditions.CheckArgumentNotNull(activity, nameof(activity));

            Activity = activity;

            // Rating is offered only for rides on a virtual route and only while the user has not
            // turned it off. For example, route id 42 with the setting false gives true, and route
            // id 0 gives false whatever the setting.
            RatingEnabled = !Settings.Default.DoNotShowRouteRating && activity.VirtualRouteId != 0;

            FromRouteTraining = fromRouteTraining;
        }

        public dravivioActivity Activity { get; }

        public bool RatingEnabled
        {
            get => _ratingEnabled;
            set
            {
                _ratingEnabled = value;
                NotifyOfPropertyChange();
            }
        }
        
        /// <summary>
        /// The online results tab is shown for race rides only.
        /// </summary>
        public bool OnlineResultsEnabled => Activity.NetRaceID != 0;

        public bool FromRouteTraining
        {
            get => _fromRouteTraining;
            set
            {
                _fromRouteTraining = value;
                NotifyOfPropertyChange();
            }
        }

        public GoBackAction GoBackAction
        {
            get => _goBackAction;
            set
            {
                // An action whose target content has a PretrainingViewModelBase as DataContext is
                // discarded, so GoBack then does nothing instead of returning to that screen.
                if (value != null && IsPretraining(value.GoBackContent))
                    value = null;
                _goBackAction = value;
            }
        }
        
        public void Handle(Messages.RequestContentMessage message)
        {
            // Names that match no tab are ignored and nothing is published.
            switch (message.Name)
            {
                case RATING:
                    // Only the route id is sent, together with SwitchTab handed to the rating
                    // message.
                    _messenger.PublishOnUIThread(new Messages.SetRateRouteMessage(Activity.VirtualRouteId, SwitchTab));
                    break;
                case SUMMARY:
                    _messenger.PublishOnUIThread(CreateActivitySummary());
                    break;
                case POWER_WORK:
                    _messenger.PublishOnUIThread(CreateActivityPowerWork());
                    break;
                case PEAK_SURGES:
                    _messenger.PublishOnUIThread(CreatePeakSurges());
                    break;
                case GRAPH:
                    _messenger.PublishOnUIThread(new Messages.SetActivityMessage(Activity));
                    break;
                case ZONES_LAPS:
                    _messenger.PublishOnUIThread(CreateZonesLaps());
                    break;
                case ONLINE_RESULTS:
                    _messenger.PublishOnUIThread(new Messages.SetOnlineResultsMessage(Activity));
                    break;
            }
        }

        protected override object GetTabContent(string tabName)
        {
            switch (tabName)
            {
                case RATING:
                    return new RateRouteView();
                case SUMMARY:
                    return new SummaryView();
                case POWER_WORK:
                    return new PowerWorkView();
                case PEAK_SURGES:
                    return new PeakSurgesView();
                case GRAPH:
                    return new GraphPageView();
                case ZONES_LAPS:
                    return new ZonesLapsView();
                case ONLINE_RESULTS:
                    return new OnlineResultsView();
            }

            // Unknown names are logged and produce no view rather than throwing.
            dravivioLogger.GetLogger(this).Error("Unknown tabName=" + tabName);
            return null;
        }

        private Messages.SetSummaryMessage CreateActivitySummary()
        {
            // This stays null when the activity has no FTP test result, and the summary then
            // receives null for it.
            object ftpViewModel = null;

            if (Activity.FTPResult != null)
                ftpViewModel = new FtpTestResultViewModel(Activity.FTPResult);

            // Date and time use the current culture's short patterns. Work is narrowed to float
            // here, while the power tab receives it unconverted.
            return new Messages.SetSummaryMessage(
                Activity.StartTime.Date.ToShortDateString(),
                Activity.StartTime.ToShortTimeString(),
                Activity.DurationPrecise,
                Activity.Distance,
                (float)Activity.Statistic.Work,
                Activity.GetAverageValue(dravivioAttribute.Power),
                Activity.GetAverageValue(dravivioAttribute.Cadence),
                Activity.GetAverageValue(dravivioAttribute.Speed),
                Activity.GetAverageValue(dravivioAttribute.HeartRate),
                ftpViewModel);
        }

        private Messages.SetPowerWorkMessage CreateActivityPowerWork()
        {
            // Average and maximum power come through GetAverageValue and GetMaxValue, and the
            // remaining figures come from the activity's Statistic.
            return new Messages.SetPowerWorkMessage(
                Activity.GetAverageValue(dravivioAttribute.Power),
                Activity.GetMaxValue(dravivioAttribute.Power),
                Activity.Statistic.NormalizedPower,
                Activity.Statistic.UserWeight,
                Activity.Statistic.ZeroWatsTime,
                Activity.Statistic.ZeroWatsPercent,
                Activity.Statistic.Work,
                Activity.Statistic.IF,
                Activity.Statistic.TSS);
        }

        private Messages.SetZonesLapsMessage CreateZonesLaps()
        {
            // The int cast cuts the duration to whole seconds, so 3599.8 s becomes 3599. The laps
            // are copied into an array.
            return new Messages.SetZonesLapsMessage(
                Activity.Statistic.HeartRateZonesStatistic,
                Activity.Statistic.PowerZonesStatistic,
                (int)Activity.DurationPrecise.TotalSeconds,
                Activity.Laps.ToArray());
        }
        
        private Messages.SetPeakSurgesMessage CreatePeakSurges()
        {
            // Peaks and surges are passed straight from Statistic without conversion.
            return new Messages.SetPeakSurgesMessage(Activity.Statistic.PowerPeaks, Activity.Statistic.PowerSurges);
        }

        public void TabControlLoaded(MetroAnimatedTabControl tabControl)
        {
            // Without the rating tab, the view opens on the second tab, index 1.
            if (!RatingEnabled)
            {
                tabControl.SelectedIndex = 1;
            }
            else if (!FromRouteTraining)
            {
                // When rating is enabled but the user is not coming from route training, the first
                // tab item is moved to the end so the next tab becomes first. Coming from route
                // training keeps the order.
                object item = tabControl.Items[0];
                tabControl.Items.RemoveAt(0);
                tabControl.Items.Add(item);
            }
        }
        
        public void GoBack()
        {
            // Does nothing when no action was set or the setter discarded it.
            GoBackAction?.GoBack();
        }

        private static bool IsPretraining(object content)
        {
            // Content that is not a FrameworkElement leaves element null, which the
            // null-conditional below turns into a false result.
            var element = content as FrameworkElement;

            if (content == null)
                return false;

            var dataContext = element?.DataContext;

            if (dataContext == null)
                return false;

            return dataContext is PretrainingViewModelBase;
        }
    }
}
