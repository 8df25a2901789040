/*
 * Lets the user search recorded rides on the current route and pick one as a virtual partner. On
 * load the dialog asks the pre-training screen for its route by message. The reply builds a
 * partner manager and a lazy-loading collection fed by the nested provider, then starts the first
 * search. The dialog's filter and the provider's filter are separate copies: each search copies
 * the first into the second, and a finished load compares the two to rerun a search that was
 * skipped while loading. Picking a record closes the info window with that record as its result.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Caliburn.Micro;
using EvriNia.Controls;
using alroVel.Route.RouteRecords;
using EvriNia.Helper.DataVirtualization;
using alroVel.Training.VirtualPartner;
using alroVel.User;
using EvriNia.Routes.Messages;

namespace EvriNia.Routes.PreTraining.VirtualPartners
{
    public class VirtualPartnersDialogViewModel : SubscribedViewModelBase, IHandle<CurrentRouteResponseMessage>
    {
        private LazyLoadingCollection<dravivioRouteRecord> _routeRecords;
        private string _routeName;

        private readonly VirtualPartnerDialogFilter _filter;

        private readonly dravivioUser _user;

        private readonly VirtualPartnerProvider _partnerProvider;


        public VirtualPartnersDialogViewModel()
        {
            _user = IoC.Get<dravivioUsersManager>().LoggedUser;

            _filter = new VirtualPartnerDialogFilter();
            // A sort change searches at once, while a name change takes effect only on Return or
            // on the next sort change.
            _filter.SortChanged = StartSearch;

            _partnerProvider = new VirtualPartnerProvider();
        }

        public IInfoWindow InfoWindow
        {
            private get;
            set;
        }

        public LazyLoadingCollection<dravivioRouteRecord> RouteRecords
        {
            get { return _routeRecords; }
            set
            {
                _routeRecords = value;
                NotifyOfPropertyChange(nameof(RouteRecords));
            }
        }

        public string RouteName
        {
            get { return _routeName; }
            set
            {
                _routeName = value;
                NotifyOfPropertyChange(nameof(RouteName));
            }
        }

        public VirtualPartnerDialogFilter Filter
        {
            get { return _filter; }
        }

        #region Override

        protected override void DoLoad()
        {
            base.DoLoad();

            _messenger.PublishOnUIThread(new CurrentRouteRequestMessage());
        }

        #endregion

        public void PartnerSelected(dravivioRouteRecord selectedPartner)
        {
            // InfoWindow must be set before a pick, since the record goes back as the dialog
            // result.
            InfoWindow.CloseWithResult(selectedPartner);
        }

        public void FilterUserNameKeyDowm(KeyEventArgs e)
        {
            // Keys already handled elsewhere are ignored, and only Return starts a search.
            if (e.Handled)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                    StartSearch();
                    break;
            }
        }

        public void StartSearch()
        {
            // A search is skipped before the route's answer has made the records, and while a
            // load is running: LoadingFinished checks for a filter change and starts it again.
            if (RouteRecords == null || RouteRecords.IsLoading)
            {
                return;
            }

            // Fetches use the provider's copy, so it stays fixed during a load even while the
            // dialog's filter is edited.
            _partnerProvider.Filter.Update(_filter.Filter);
            RouteRecords.StartLoading();
        }

        #region IHandle Members

        public void Handle(CurrentRouteResponseMessage message)
        {
            RouteName = message.Route.Name;
            // Each reply builds a new manager for the route's ID and the logged user.
            _partnerProvider.PartnerManager = new dravivioVirtualPartnerManager(message.Route.ID, _user);

            RouteRecords = new LazyLoadingCollection<dravivioRouteRecord>(_partnerProvider, 100, null);
            RouteRecords.LoadingFinished += RouteRecords_LoadingFinished;

            StartSearch();
        }

        private void RouteRecords_LoadingFinished(object sender, System.EventArgs e)
        {
            // e.g. the user changes a sort while a page loads: StartSearch returns early, and here
            // the copies differ, so the search is queued on the view's dispatcher at background
            // priority instead of running inside this handler.
            if (!_partnerProvider.Filter.Equals(_filter.Filter))
            {
                // sometimes filter is changed during loading
                // start loading again
                ((DispatcherObject)GetView()).Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                 new System.Action(StartSearch));
            }
        }

        #endregion

        #region VirtualPartnerProvider

        internal class VirtualPartnerProvider : IItemsProvider<dravivioRouteRecord>
        {
            private readonly dravivioApiOperationGetRouteRecords.Filter _filter = new dravivioApiOperationGetRouteRecords.Filter();

            internal dravivioVirtualPartnerManager PartnerManager
            {
                get;
                set;
            }

            internal dravivioApiOperationGetRouteRecords.Filter Filter
            {
                get { return _filter; }
            }

            #region IItemsProvider<dravivioRouteRecord> Members

            public async Task<System.Collections.Generic.IList<dravivioRouteRecord>> FetchRange(int offset, int pageSize)
            {
                if (PartnerManager == null)
                {
                    // No manager exists before the route reply arrives, so a fetch made then
                    // returns null.
                    return null;
                }

                return await PartnerManager.SearchAsync(Filter, offset, pageSize);
            }

            #endregion
        }

        #endregion
    }
}
