using System.Windows;
using Caliburn.Micro;
using alroVel.User;
using EvriNia.RightBar;

namespace EvriNia.Main
{
    /// <summary>
    /// The main window: the menu beside the content that MainNavigateMessage shows with its right
    /// bar, a busy indicator and a notification text.
    /// </summary>
    public class ShellViewModel : PropertyChangedBase, IHandle<MainNavigateMessage>, IHandle<MainProgressMessage>, IHandle<NotificationMessage>
    {
        private FrameworkElement _activeContent;
        private bool _isBusy;
        private NotificationMessage _notification;
        private readonly dravivioUsersManager _usersManager;
        private readonly MenuViewModel _menu;

        public ShellViewModel(IEventAggregator messenger, MenuViewModel menu, dravivioUsersManager usersManager)
        {
            _menu = menu;
            _usersManager = usersManager;
            messenger.SubscribeOnUIThread(this);
        }

        /// <summary>
        /// Only while a user is signed in: the sign-in shows without it.
        /// </summary>
        public MenuViewModel Menu
        {
            get { return _usersManager.LoggedUser == null ? null : _menu; }
        }

        public FrameworkElement ActiveContent
        {
            get { return _activeContent; }
            private set
            {
                _activeContent = value;
                NotifyOfPropertyChange("ActiveContent");
                // The sign-in, the resumed session and the logout each show new content.
                NotifyOfPropertyChange("Menu");
                NotifyOfPropertyChange("RightBar");
            }
        }

        /// <summary>
        /// The content's own right bar, where it has one; else the signed-in user's notifications,
        /// loaded anew with each content.
        /// </summary>
        public FrameworkElement RightBar
        {
            get
            {
                FrameworkElement own = (_activeContent as IHasRightBar)?.RightBar;
                if (own != null || _usersManager.LoggedUser == null)
                    return own;
                return new NotificationsView();
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                _isBusy = value;
                NotifyOfPropertyChange("IsBusy");
            }
        }

        public string NotificationText
        {
            get { return _notification?.Text; }
        }

        private void ShowNotification(NotificationMessage notification)
        {
            _notification = notification;
            NotifyOfPropertyChange("NotificationText");
        }

        public void Handle(MainNavigateMessage message)
        {
            // Content shown for the first time goes back to the content shown before it.
            ICanGoBack canGoBack = message.Content?.DataContext as ICanGoBack;
            if (canGoBack != null && canGoBack.GoBackAction == null && _activeContent != null)
                canGoBack.GoBackAction = new GoBackAction(_activeContent);
            ActiveContent = message.Content;
            if (_notification != null && _notification.Flag)
                ShowNotification(null);
        }

        public void Handle(MainProgressMessage message)
        {
            IsBusy = message.IsBusy;
        }

        public void Handle(NotificationMessage message)
        {
            if (message.Type != NotificationMessage.NotificationType.Hide)
                ShowNotification(message);
            else if (!message.Flag || (_notification != null && _notification.Source == message.Source))
                ShowNotification(null);
        }
    }
}
