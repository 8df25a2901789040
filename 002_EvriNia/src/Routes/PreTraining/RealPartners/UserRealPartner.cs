/*
 * Wraps a user as a real partner that always reports the selected screen, so the multi-screen
 * training puts it inside the logged user's window; GetPartner returns the wrapper itself, which
 * an IRealPartner type check finds.
 */
using alroVel.User;
using EvriNia.Helper;

namespace EvriNia.Routes.PreTraining.RealPartners
{
    public class UserRealPartner : IPartnerHolder, IRealPartner
    {
        private dravivioUser _user;

        public UserRealPartner(dravivioUser user)
        {
            _user = user;
        }

        public dravivioUser User
        {
            get { return _user; }
        }


        #region IPartnerHolder

        public object GetPartner()
        {
            return this;
        }

        #endregion

        #region IRealPartner

        public ScreenInfo Screen
        {
            get { return ScreenInfo.Selected; }
        }

        #endregion
    }
}
