using Caliburn.Micro;
using alroVel;
using EvriNia.Main;

namespace EvriNia.User
{
    /// <summary>
    /// Races are for users with a subscription: a limited user is excluded from registering for
    /// a race and from creating one.
    /// </summary>
    public class UserExcludedRegistrationChecker
    {
        /// <summary>
        /// The text for the signed-in user when excluded; null when he may race.
        /// </summary>
        public static string ExcludedMessage
        {
            get { return IoC.Get<dravivioApplicationBackend>().LoggedUser.IsLimited ? Resources.txtUserExcluded : null; }
        }

        /// <summary>
        /// False, with the text shown, for an excluded user.
        /// </summary>
        public bool CheckRegistration()
        {
            string message = ExcludedMessage;
            if (message == null)
                return true;
            IoC.Get<IEventAggregator>().PublishOnUIThread(NotificationMessage.Error(message, this));
            return false;
        }
    }
}
