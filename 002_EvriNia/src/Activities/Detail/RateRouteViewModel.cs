/*
 * Lets the user rate and comment on a route after an activity. On load it asks for the "rating"
 * content. A Messages.SetRateRouteMessage then supplies the route id and a callback. RatingSet
 * records the chosen stars, and Send posts the rating and comment to the route manager, calls the
 * callback with "summary" and reports success or failure as a notification. Handle must run before
 * Send, because Send calls the callback without a check.
 */
using Caliburn.Micro;
using alroVel;
using alroVel.User;
using System;
using EvriNia.Main;
using EvriNia.Properties;

namespace EvriNia.Activities.Detail
{
    using Settings = EvriNia.Properties.Settings;  // the user's settings, not the namespace EvriNia.Settings

    /// <summary>
    /// Pairs a route id with the action to run once the rating has been sent.
    /// </summary>
    public class SetRateRouteMessage
    {
        public int RouteId { get; private set; }
        public Action<string> RatingCompletedAction { get; private set; }

        public SetRateRouteMessage(int routeId, Action<string> ratingCompletedAction)
        {
            RouteId = routeId;
            RatingCompletedAction = ratingCompletedAction;
        }
    }

    public class RateRouteViewModel : SubscribedViewModelBase, IHandle<Messages.SetRateRouteMessage>
    {
        /// <summary>
        /// Upper bound on the comment's length, also shown as the denominator in CommentLength.
        /// </summary>
        private const int COMMENT_LENGTH_LIMIT = 2000;

        private string _comment = string.Empty;
        private int routeId;
        /// <summary>
        /// Stays 0 until RatingSet is called, so Send can post a rating of 0.
        /// </summary>
        private int rating;
        private readonly dravivioUser loggedUser;
        private alroVel.Route.dravivioRouteManager routeManager;
        private Action<string> ratingCompletedAction;

        public string Comment
        {
            get { return _comment; }
            set
            {
                // A value longer than the limit is ignored, not truncated. The previous text stays
                // and no notification is raised.
                if (value.Length > COMMENT_LENGTH_LIMIT)
                {
                    return;
                } //if long comment? kill it!

                _comment = value;
                NotifyOfPropertyChange("Comment");
                // CommentLength and ShowPlaceholder are derived from Comment, so they are notified
                // with it.
                NotifyOfPropertyChange("CommentLength");
                NotifyOfPropertyChange("ShowPlaceholder");
            }
        }

        public bool ShowPlaceholder
        {
            get { return Comment.Length == 0; }
        }

        public bool DoNotShow
        {
            get
            {
                return Settings.Default.DoNotShowRouteRating;
            }
            set
            {
                // The new value is saved straight away, so it persists beyond this view model.
                Settings.Default.DoNotShowRouteRating = value;
                Settings.Default.SaveQuietly();
                NotifyOfPropertyChange("DoNotShow");
            }
        }

        public string CommentLength
        {
            get
            {
                // Example: a 12-character comment gives "12/2000".
                return string.Format("{0}/{1}", Comment.Length, COMMENT_LENGTH_LIMIT);
            }
        }

        public RateRouteViewModel()
        {
            loggedUser = IoC.Get<dravivioApplicationBackend>().LoggedUser;
            routeManager = IoC.Get<dravivioApplicationBackend>().Routes;
        }

        protected override void DoLoad()
        {
            base.DoLoad();

            _messenger.PublishOnUIThread(new Messages.RequestContentMessage("rating"));
        }

        public void RatingSet(Routes.RatingPanel panel)
        {
            rating = panel.Rating;
        }

        /// <summary>
        /// The callback and the notification run after AddComment completes, whatever its result.
        /// This method is async void, so callers cannot await it.
        /// </summary>
        public async void Send()
        {
            var result = await routeManager.AddComment(routeId, rating, Comment);
            ratingCompletedAction.Invoke("summary");
            _messenger.PublishOnUIThread(result ? NotificationMessage.Info(Resources.txtCommentAdded) : NotificationMessage.Error(Resources.txtCommentError));
        }

        /// <summary>
        /// Stores the target route and callback for the next Send. A second message replaces both.
        /// </summary>
        public void Handle(Messages.SetRateRouteMessage message)
        {
            routeId = message.RouteId;
            ratingCompletedAction = message.RatingCompletedAction;
        }
    }
}
