/*
 * Holds one partner place, whose PartnerViewModel is set either by picking a route record in a
 * modal dialog (virtual partner) or by signing in another rider with UserName and Password (real
 * partner). Every assignment of PartnerViewModel raises a property change, which
 * PartnerGoalListViewModel relays as a change of its Partners. The Password is filled by the
 * view's PasswordChanged handler.
 */
using Caliburn.Micro;
using alroVel.Api;
using alroVel.Route.RouteRecords;
using EvriNia.Controls;
using EvriNia.Main;
using EvriNia.Routes.PreTraining.RealPartners;
using EvriNia.Routes.PreTraining.VirtualPartners;

namespace EvriNia.Routes.PreTraining
{
    /// <summary>
    /// A place for a partner: a virtual partner chosen among the route's records, or a real partner
    /// who signs in here.
    /// </summary>
    public class PartnerGoalSelectViewModel : PropertyChangedBase
    {
        /// <summary>
        /// Null means the place is empty; GetSelectedPartners skips such places.
        /// </summary>
        private IPartnerHolder _partnerViewModel;
        private bool _showVirtualPartners;
        private bool _showRealPartners;

        public bool ShowVirtualPartners
        {
            get { return _showVirtualPartners; }
            set
            {
                _showVirtualPartners = value;
                NotifyOfPropertyChange("ShowVirtualPartners");
            }
        }

        public bool ShowRealPartners
        {
            get { return _showRealPartners; }
            set
            {
                _showRealPartners = value;
                NotifyOfPropertyChange("ShowRealPartners");
            }
        }

        public IPartnerHolder PartnerViewModel
        {
            get { return _partnerViewModel; }
            private set
            {
                _partnerViewModel = value;
                NotifyOfPropertyChange("PartnerViewModel");
            }
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The route's records, in a dialog; the one chosen is the virtual partner.
        /// </summary>
        public void SelectVirtualPartner()
        {
            VirtualPartnersDialogView view = new VirtualPartnersDialogView();
            VirtualPartnersDialogViewModel dialog = new VirtualPartnersDialogViewModel();
            view.BindModel(dialog);
            InfoWindow window = new InfoWindow(view, Resources.txtVirtualPartners);
            dialog.InfoWindow = window;
            window.ShowDialog();
            // Only a chosen record replaces the partner; any other result, such as closing the
            // window, keeps the current one.
            if (window.Result is dravivioRouteRecord record)
                PartnerViewModel = new VirtualPartnerViewModel(record);
        }

        /// <summary>
        /// The real partner signs in with a user name and password.
        /// </summary>
        public async void AddRealPartner()
        {
            // Uses the credentials as last typed; both may still be null if nothing was entered.
            dravivioApiOperationLogin login = new dravivioApiOperationLogin(UserName, Password);
            await login.Start();
            // A failed sign-in keeps the place's current partner and only publishes the error.
            if (!login.Success)
            {
                IoC.Get<IEventAggregator>().PublishOnUIThread(NotificationMessage.Error(Resources.errRealPartnerSignIn, this));
                return;
            }
            // As an async void method, no caller waits for this; the place changes only once the
            // sign-in completes.
            PartnerViewModel = new RealPartnerViewModel(new UserRealPartner(login.Result));
        }

        public void Remove()
        {
            // SetShowRealPartners calls this to clear places holding a real partner when real
            // partners are hidden.
            PartnerViewModel = null;
        }
    }
}
