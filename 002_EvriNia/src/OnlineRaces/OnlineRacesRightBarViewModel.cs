/*
 * Right-bar view model for the race list; it captures the logged-in user at construction and
 * exposes the user-excluded state.
 */
using Caliburn.Micro;
using alroVel.User;
using EvriNia.Helper;
using EvriNia.User;

namespace EvriNia.OnlineRaces
{
    public class OnlineRacesRightBarViewModel : PropertyChangedBase
    {
        private dravivioUser _user;

        public UserExcludedViewModel UserExcluded { get; } = new UserExcludedViewModel();

        public OnlineRacesRightBarViewModel(dravivioUsersManager usersManager)
        {
            _user = usersManager.LoggedUser;
        }

        /// <summary>
        /// Opens the generated create-race address for the user only when the exclusion check
        /// allows it.
        /// </summary>
        public void CreateOnlineRace()
        {
            var checker = new UserExcludedRegistrationChecker();
            if (!checker.CheckRegistration())
                return;

            OpenUriHelper.Open(OpenUriHelper.GenerateUrlForCreateOnlineRace(_user.UserName));
        }
    }
}
