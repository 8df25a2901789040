/*
 * Shows the results of an online race next to one activity. After subscribing, it asks for the
 * "onlineResults" content. When a Messages.SetOnlineResultsMessage arrives, it downloads the race
 * fresh while a progress indicator is shown. It splits the riders into finished, almost-live and
 * DNF groups. It then fills UserResult for the logged-in user, when that user rode, and fills
 * Results with one numbered row per rider.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using alroVel;
using alroVel.OnlineRace;
using alroVel.User;
using EvriNia.Main;
using EvriNia.Routes.Training;

namespace EvriNia.Activities.Detail
{
    /// <summary>
    /// Carries the activity whose race results should be shown.
    /// </summary>
    public class SetOnlineResultsMessage
    {
        public alroVel.Activity.dravivioActivity Activity { get; private set; }

        public SetOnlineResultsMessage(alroVel.Activity.dravivioActivity activity)
        {
            Activity = activity;
        }
    }

    public class OnlineResultsViewModel : SubscribedViewModelBase, IHandle<Messages.SetOnlineResultsMessage>
    {
        private readonly dravivioOnlineRaceManager manager;
        private bool _hasUserResult;
        private RouteResult _userResult;
        private IEnumerable<RouteResult> _results;
        /// <summary>
        /// Read from the backend once in the constructor, so a later change of user is not picked
        /// up by this instance.
        /// </summary>
        private readonly dravivioUser loggedUser;

        /// <summary>
        /// Unlike Graph-style setters, every set raises the notification, even when the value is
        /// unchanged.
        /// </summary>
        public bool HasUserResult
        {
            get { return _hasUserResult; }
            set
            {
                _hasUserResult = value;
                NotifyOfPropertyChange("HasUserResult");
            }
        }

        public RouteResult UserResult
        {
            get { return _userResult; }
            set
            {
                _userResult = value;
                NotifyOfPropertyChange("UserResult");
            }
        }

        public IEnumerable<RouteResult> Results
        {
            get { return _results; }
            set
            {
                _results = value;
                NotifyOfPropertyChange("Results");
            }
        }

        /// <summary>
        /// Resolves the backend from the IoC container, so one must be registered before this view
        /// model is created.
        /// </summary>
        public OnlineResultsViewModel()
        {
            var backend = IoC.Get<dravivioApplicationBackend>();
            manager = backend.OnlineRaceManager;
            loggedUser = backend.LoggedUser;
        }

        protected override void DoSubscribe()
        {
            base.DoSubscribe();

            _messenger.PublishOnUIThread(new Messages.RequestContentMessage("onlineResults"));
        }

        /// <summary>
        /// The method is async void, so callers cannot await it, and an exception thrown by
        /// GetFreshRace is not caught here.
        /// </summary>
        public async void Handle(Messages.SetOnlineResultsMessage message)
        {
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            var race = await manager.GetFreshRace(message.Activity.NetRaceID);
            // The progress indicator is hidden before the null check, so it also goes away when
            // the download fails.
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);

            if (race == null)
            {
                // On failure, HasUserResult, UserResult and Results keep their earlier values.
                _messenger.PublishOnUIThread(NotificationMessage.Error(Resources.txtFailedToDownloadRace));
                return;
            }

            // These are deferred LINQ queries, so each Any, First and Concat below filters and
            // sorts race.Riders again. Finishers are ordered by shortest ride time, almost-live
            // riders by longest distance, and DNF riders keep the race's own order.
            var finished = race.Riders.Where(r => r.Status == dravivioOnlineRiderStatus.StatusFinished).OrderBy(r => r.RideTime);
            var finishedAlmostLive = race.Riders.Where(r => r.Status == dravivioOnlineRiderStatus.StatusAlmostLive).OrderByDescending(r => r.Distance);
            var dnf = race.Riders.Where(r => r.Status == dravivioOnlineRiderStatus.StatusDnF);

            // True if the user appears in any of the three groups. Riders with any other status
            // never count.
            HasUserResult = finished.Any(f => f.UserId == loggedUser.Id) || finishedAlmostLive.Any(f => f.UserId == loggedUser.Id) || dnf.Any(f => f.UserId == loggedUser.Id);

            // The fastest finisher, or null when nobody finished. Both deltas are measured against
            // this rider.
            var first = finished.FirstOrDefault();

            if (HasUserResult)
            {
                // The groups are searched in the same order as the rows, so a user found in
                // finished wins over the later groups.
                dravivioOnlineRider rider = null;
                if (finished.Any(f => f.UserId == loggedUser.Id))
                {
                    rider = finished.First(f => f.UserId == loggedUser.Id);
                }
                else if (finishedAlmostLive.Any(f => f.UserId == loggedUser.Id))
                {
                    rider = finishedAlmostLive.First(f => f.UserId == loggedUser.Id);
                }
                else if (dnf.Any(f => f.UserId == loggedUser.Id))
                {
                    rider = dnf.First(f => f.UserId == loggedUser.Id);
                }

                // The rank the rider has in the results list, e.g. third fastest gives 3.
                var rank = finished.Concat(finishedAlmostLive).Concat(dnf).ToList().IndexOf(rider) + 1;
                var avatar = rider.UserAvatarURL;
                var country = rider.UserCountryCode;
                var userName = rider.UserName;
                // Only a finished ride shows a time. Almost-live and DNF rows show zero.
                var time = rider.Status == dravivioOnlineRiderStatus.StatusFinished ? TimeSpan.FromSeconds(rider.RideTime) : TimeSpan.Zero;
                // Example: a rider at 3725 s behind a leader at 3600 s gets a delta of 125 s. With
                // no finisher at all, the delta is zero.
                var delta = first == null ? TimeSpan.Zero : TimeSpan.FromSeconds(rider.RideTime - first.RideTime);

                UserResult = new RouteResult(rank, avatar, country, userName, time, delta, rider.Status);
            }

            // Rows come out in the order finished, almost-live, then DNF.
            Results = CreateResultsList(finished, finishedAlmostLive, dnf, first);
        }

        /// <summary>
        /// Numbers the rows with one counter that keeps running across the three groups. Example:
        /// two finishers, one almost-live rider and one DNF rider get ranks 1, 2, 3 and 4, which
        /// matches the rank Handle computes for the user. Only finishers get a ride time and a
        /// delta. The other rows carry zero for both.
        /// </summary>
        public IEnumerable<RouteResult> CreateResultsList(IEnumerable<dravivioOnlineRider> finished, IEnumerable<dravivioOnlineRider> almostLive, IEnumerable<dravivioOnlineRider> dnf, dravivioOnlineRider first)
        {
            var results = new List<RouteResult>();

            var index = 1;
            // In Handle, first is null only when finished is empty, so skipping this loop drops no
            // rows there.
            if (first != null)
            {
                var firstTime = first.RideTime;
                foreach (var rider in finished)
                {
                    results.Add(new RouteResult(index++, rider.UserAvatarURL, rider.UserCountryCode, rider.UserName, TimeSpan.FromSeconds(rider.RideTime), TimeSpan.FromSeconds(rider.RideTime - firstTime), rider.Status));
                }
            }

            foreach (var rider in almostLive)
            {
                results.Add(new RouteResult(index++, rider.UserAvatarURL, rider.UserCountryCode, rider.UserName, TimeSpan.Zero, TimeSpan.Zero, rider.Status));
            }

            foreach (var rider in dnf)
            {
                results.Add(new RouteResult(index++, rider.UserAvatarURL, rider.UserCountryCode, rider.UserName, TimeSpan.Zero, TimeSpan.Zero, rider.Status));
            }

            return results;
        }
    }
}
