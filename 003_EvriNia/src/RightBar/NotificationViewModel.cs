/*
 * Wraps one notification record for the right-hand bar, exposing its title, age text, read state,
 * logo, and type-based icon and colours, and turning a click into the matching navigation. The age
 * text measures from a reference time that the owner supplies through WithNow; until then _now
 * holds the default DateTime. Read marks the notification read locally and saves it. It then
 * dispatches on the type to friends management, the career view, challenge detail, route or
 * workout pretraining, or a detail view or web link. Property changes raised by the wrapped
 * notification are re-raised here under the same names, plus an icon refresh when the logo
 * changes.
 */
using alroVel.Notification;
using alroVel.User;
using System;
using System.Windows.Media;
using Caliburn.Micro;
using EvriNia.Main;
using EvriNia.Routes.PreTraining;
using EvriNia.Workouts;
using EvriNia.Helper;
using EvriNia.Controls;
using EvriNia.User;
using EvriNia.Challenges;

namespace EvriNia.RightBar {
    public class NotificationViewModel : PropertyChangedBase {
        /// <summary>
        /// Reference time for Created. For example, with now at 10:05 and a creation time of 10:00,
        /// a five-minute span is passed to UnitHelper.TimeSpanAgo.
        /// </summary>
        private DateTime _now;
        /// <summary>
        /// Holds the starter from the latest route notification read; each route read replaces it
        /// with a new instance.
        /// </summary>
        private PretrainingRouteStarter _routeStarter;
        private PretrainingWorkoutStarter _workoutStarter;
        private readonly dravivioUser _user;
        private readonly IEventAggregator _messenger;

        public NotificationViewModel(
           dravivioNotification notification,
            dravivioUser user,
            IEventAggregator messenger) {
            Notification = notification;
            _user = user;
            _messenger = messenger;
            // Forwards every change the notification raises to bindings on this view model; see
            // Notification_PropertyChanged.
            Notification.PropertyChanged += Notification_PropertyChanged;
        }

        public dravivioNotification Notification { get; }

        // MARK: Properties
        public string Title => Notification.Title;
        public string Created => UnitHelper.TimeSpanAgo(_now - Notification.Created);
        public bool IsReadAny => Notification.IsReadAny;
        public string LogoUrl => Notification.LogoUrl;

        public PathGeometry TypeIconData {
            get {
                // A logo URL suppresses the type icon, so the view shows either the logo or the
                // geometry, not both.
                if (LogoUrl != null) return null;
                return UIHelper.GetResource<PathGeometry>(TypeToIconName());
            }
        }

        /// <summary>
        /// Only a followed-user notification (red) and a challenge invitation (blue) get a coloured
        /// background; TextForeground pairs those two with white text and all others with gray.
        /// </summary>
        public Brush Background {
            get {
                switch (Notification.Type) {
                    case dravivioNotificationType.UserFollowed:
                        return UIHelper.GetResource<Brush>("VTRedBrush");
                    case dravivioNotificationType.ChallengeInvitation:
                        return UIHelper.GetResource<Brush>("VTBlueBrush");
                    default: return UIHelper.GetResource<Brush>("WindowBackgroundBrush");
                }
            }
        }

        public Brush TextForeground {
            get {
                switch (Notification.Type) {
                    case dravivioNotificationType.UserFollowed:
                    case dravivioNotificationType.ChallengeInvitation:
                        return UIHelper.GetResource<Brush>("VTWhiteBrush");
                    default: return UIHelper.GetResource<Brush>("VTGrayBrush");
                }
            }
        }

        /// <summary>
        /// Returns this so it can be chained while building a list. Only Created is refreshed
        /// because it is the only member that reads _now.
        /// </summary>
        public NotificationViewModel WithNow(DateTime now) {
            _now = now;
            NotifyOfPropertyChange(() => Created);
            return this;
        }

        public void OpenWebUrl() {
            var url = Notification.WebUrl;
            // With no web URL the call does nothing.
            if (url == null) return;
            OpenUriHelper.Open(url);
        }

        public void Read() {
            var notification = Notification;
            // Saves only when the local flag actually changes, so reading an already-read
            // notification does not write again.
            if (!notification.IsReadLocal) {
                notification.IsReadLocal = true;
                notification.Save();
            }
            switch (notification.Type) {
                case dravivioNotificationType.FriendDeleted:
                case dravivioNotificationType.FriendRequested:
                case dravivioNotificationType.FriendRequestAccepted:
                    ShowFriendshipManagement();
                    break;
                case dravivioNotificationType.AchievementReached:
                case dravivioNotificationType.FormTestResult:
                case dravivioNotificationType.GoalStatusChanged:
                    ShowMyCareer();
                    break;
                case dravivioNotificationType.ChallengeJoined:
                case dravivioNotificationType.ChallengeLeft:
                case dravivioNotificationType.ChallengeExpired:
                case dravivioNotificationType.ChallengeUpcoming:
                case dravivioNotificationType.ChallengeWon:
                case dravivioNotificationType.ChallengeRankWarning:
                    // For challenge, route and workout types, Value carries the id string that is
                    // handed to the matching starter.
                    ShowChallengeDetail(notification.Value);
                    break;
                case dravivioNotificationType.EventRouteScheduled:
                case dravivioNotificationType.RouteReady:
                    ShowRoutePretraining(notification.Value);
                    break;
                case dravivioNotificationType.WorkoutReady:
                    ShowWorkoutPretraining(notification.Value);
                    break;
                default:
                    // Covers every type not listed above, including followed-user, chat and
                    // invitation notifications.
                    ReadOther();
                    break;
            }
        }

        private void ReadOther() {
            // Text takes precedence over WebUrl. If both are empty, reading only marks the
            // notification as read.
            if (!string.IsNullOrEmpty(Notification.Text)) {
                var view = new NotificationDetailView();
                // The detail view binds to this same view model, so it sees the same Title,
                // Created and colours.
                VTBind.BindModel(view, this);
                _messenger.PublishOnUIThread(new MainNavigateMessage(view));
            } else if (Notification.WebUrl != null) {
                OpenWebUrl();
            }
        }

        private void ShowFriendshipManagement() {
            // Opens an external friends-management page built from the current user's name rather
            // than navigating inside the app.
            OpenUriHelper.Open(OpenUriHelper.GenerateUrlForFriendsManagement(_user.UserName));
        }

        private void ShowMyCareer() {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new MyCareerView()));
        }

        private void ShowChallengeDetail(string strId) {
            var starter = new ChallengeDetailStarter();
            starter.Start(strId);
        }

        private void ShowRoutePretraining(string strId) {
            _routeStarter = new PretrainingRouteStarter();
            _routeStarter.Start(strId);
        }

        private void ShowWorkoutPretraining(string strId) {
            _workoutStarter = new PretrainingWorkoutStarter();
            _workoutStarter.Start(strId);
        }

        /// <summary>
        /// Returns resource keys that UIHelper resolves as PathGeometry. The grouping mirrors Read,
        /// but it also gives distinct icons to types that Read sends to ReadOther, such as chat
        /// messages and fitness assessment results.
        /// </summary>
        private string TypeToIconName() {
            switch (Notification.Type) {
                case dravivioNotificationType.UserFollowed: return "vt_notification_alert";
                case dravivioNotificationType.NewChatMessage:
                case dravivioNotificationType.TrainingMateInvitation:
                    return "vt_notification_chat";
                case dravivioNotificationType.FriendRequested:
                case dravivioNotificationType.FriendRequestAccepted:
                case dravivioNotificationType.FriendDeleted:
                    return "materialdesign_account_multiple";
                case dravivioNotificationType.AchievementReached:
                case dravivioNotificationType.FormTestResult:
                case dravivioNotificationType.GoalStatusChanged:
                    return "materialdesign_trophy";
                case dravivioNotificationType.ChallengeJoined:
                case dravivioNotificationType.ChallengeLeft:
                case dravivioNotificationType.ChallengeExpired:
                case dravivioNotificationType.ChallengeUpcoming:
                case dravivioNotificationType.ChallengeWon:
                case dravivioNotificationType.ChallengeRankWarning:
                    return "materialdesign_shield";
                case dravivioNotificationType.FitnessAssessmentResult: return "vt_ftp";
                case dravivioNotificationType.RouteReady:
                case dravivioNotificationType.EventRouteScheduled:
                    return "vt_terrain";
                case dravivioNotificationType.WorkoutReady: return "vt_chart";
                default: return "vt_notification_info";
            }
        }

        private void Notification_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Re-raising by the same name works because Title, IsReadAny and LogoUrl share their
            // names with the notification's properties.
            NotifyOfPropertyChange(e.PropertyName);
            // TypeIconData is derived from LogoUrl and has no counterpart on the notification, so
            // it needs its own change notice.
            if (e.PropertyName == nameof(Notification.LogoUrl)) {
                NotifyOfPropertyChange(() => TypeIconData);
            }
        }
    }
}
