using Caliburn.Micro;
using alroVel.User;
using EvriNia.Main;

namespace EvriNia.User
{
    /// <summary>
    /// Signs in with a user name and a password, then shows the dashboard. The user name and the
    /// session are kept in the settings, and the next start signs in with them.
    /// </summary>
    public class SignInViewModel : PropertyChangedBase
    {
        private readonly dravivioUsersManager _usersManager = IoC.Get<dravivioUsersManager>();
        private readonly IEventAggregator _messenger = IoC.Get<IEventAggregator>();
        private string _userName = EvriNia.Properties.Settings.Default.UserName;

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                NotifyOfPropertyChange("UserName");
            }
        }

        public string Password { get; set; }

        public async void SignIn()
        {
            if (!await _usersManager.SignIn(UserName, Password))
            {
                _messenger.PublishOnUIThread(NotificationMessage.Error("Sign-in failed: check the user name, the password and the connection.", this));
                return;
            }
            EvriNia.Properties.Settings.Default.UserName = UserName;
            EvriNia.Properties.Settings.Default.Session = _usersManager.LoggedUser.Session;
            EvriNia.Properties.Settings.Default.Save();
            IoC.Get<MenuViewModel>().Dashboard();
        }
    }
}
