/*
 * Presents one recorded ride as a virtual partner, with the logged user read once at construction
 * for the view.
 */
using Caliburn.Micro;
using alroVel.Route.RouteRecords;
using alroVel.Training.VirtualPartner;
using alroVel.User;
using EvriNia.Helper;

namespace EvriNia.Routes.PreTraining.VirtualPartners
{
    public class VirtualPartnerViewModel : PropertyChangedBase, IPartnerHolder
    {
        private dravivioRouteRecord _partner;
        private dravivioUser _loggedUser;

        public VirtualPartnerViewModel(dravivioRouteRecord partner)
        {
            _loggedUser = IoC.Get<dravivioUsersManager>().LoggedUser;
            _partner = partner;
        }

        public dravivioRouteRecord Partner
        {
            get { return _partner; }
        }

        public dravivioUser LoggedUser
        {
            get { return _loggedUser; }
        }

        public float AverageSpeed
        {
            // The record's speed, passed through UnitHelper.ConvertMpsToKmph for display.
            get { return UnitHelper.ConvertMpsToKmph(Partner.AverageSpeed); }
        }

        #region IPartnerHolder

        public object GetPartner()
        {
            // Returns the route record rather than this wrapper, so a type split over selected
            // partners sees a dravivioRouteRecord.
            return Partner;
        }

        #endregion
    }
}
