using System.Threading.Tasks;
using Caliburn.Micro;
using alroVel;
using alroVel.Api;
using alroVel.User;
using EvriNia.Main;

namespace EvriNia.Training
{
    /// <summary>
    /// The subscription check before a ride: a premium route is ridden by subscribers only; its
    /// view says so to a rider without one.
    /// </summary>
    public class PretrainingChecker : PropertyChangedBase
    {
        private bool _premium;

        public bool Premium
        {
            get { return _premium; }
            set
            {
                _premium = value;
                NotifyOfPropertyChange("Message");
            }
        }

        /// <summary>
        /// Shown while the route is premium and the rider has free access only.
        /// </summary>
        public string Message
        {
            get { return Premium && User.Subscription.IsFreeAccess ? Resources.errPremiumRoute : null; }
        }

        private static dravivioUser User
        {
            get { return IoC.Get<dravivioApplicationBackend>().LoggedUser; }
        }

        /// <summary>
        /// False, with the error shown, for a premium route and a rider with free access; the
        /// subscription is first taken again from the backend unless refresh is false.
        /// </summary>
        public async Task<bool> Check(bool refresh = true)
        {
            if (!Premium)
                return true;
            if (refresh)
            {
                dravivioApiOperationGetUser op = new dravivioApiOperationGetUser(User);
                await op.Start();
                if (op.Success)
                    User.Subscription = op.Result.Subscription;
                NotifyOfPropertyChange("Message");
            }
            if (!User.Subscription.IsFreeAccess)
                return true;
            IoC.Get<IEventAggregator>().PublishOnUIThread(NotificationMessage.Error(Resources.errPremiumRoute, this));
            return false;
        }
    }
}
