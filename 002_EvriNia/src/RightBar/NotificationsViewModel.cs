/*
 * Asks the notification manager for the signed-in user's notifications when the model loads, and
 * wraps each one in a NotificationViewModel for the view to bind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using alroVel.Notification;
using alroVel.User;
using EvriNia.Main;

namespace EvriNia.RightBar
{
    /// <summary>
    /// The signed-in user's notifications, newest first, as the right bar shows them.
    /// </summary>
    public class NotificationsViewModel : ViewModelBase
    {
        private readonly dravivioNotificationManager _manager = IoC.Get<dravivioNotificationManager>();
        private readonly dravivioUsersManager _usersManager = IoC.Get<dravivioUsersManager>();
        private IList<NotificationViewModel> _notifications;

        public IList<NotificationViewModel> Notifications
        {
            get { return _notifications; }
            private set
            {
                _notifications = value;
                // The list is replaced as a whole rather than changed in place, so this
                // notification is what updates the view.
                NotifyOfPropertyChange("Notifications");
            }
        }

        protected override async void DoLoad()
        {
            base.DoLoad();
            // A null result means the load failed, while an empty array simply gives an empty
            // list.
            dravivioNotification[] notifications = await _manager.LoadNotifications();
            if (notifications == null)
            {
                NotificationError(Properties.Resources.errInternetTryAgain);
                return;
            }
            // One moment is taken for all items, so every notification is measured against the
            // same now.
            DateTime now = DateTime.Now;
            Notifications = notifications.Select(n => new NotificationViewModel(n, _usersManager.LoggedUser, _messenger).WithNow(now)).ToList();
        }
    }
}
