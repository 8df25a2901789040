/*
 * Fills the route list from the supplied find function each time the model loads, with the main
 * busy indicator shown during the wait.
 */
using System;
using System.Threading.Tasks;
using alroVel.Route;
using EvriNia.Main;
using EvriNia.Routes.PreTraining;

namespace EvriNia.Routes
{
    /// <summary>
    /// A list of routes; a route chosen opens its pre-training.
    /// </summary>
    public class RoutesViewModel : ViewModelBase
    {
        private readonly Func<Task<dravivioRouteOverview[]>> _find;
        private dravivioRouteOverview[] _routes;

        /// <summary>
        /// find gives the routes; null where the backend can't say.
        /// </summary>
        public RoutesViewModel(Func<Task<dravivioRouteOverview[]>> find)
        {
            _find = find;
        }

        public dravivioRouteOverview[] Routes
        {
            get { return _routes; }
            private set
            {
                _routes = value;
                NotifyOfPropertyChange("Routes");
            }
        }

        protected override async void DoLoad()
        {
            base.DoLoad();
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            // Routes is assigned even when the result is null, so a failed load clears the earlier
            // list.
            Routes = await _find();
            // The indicator is hidden before the null check, so it also goes away after a failed
            // load.
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            if (Routes == null)
                NotificationError(Properties.Resources.errInternetTryAgain);
        }

        public void Open(dravivioRouteOverview route)
        {
            // Only the route's id is passed; the starter downloads the full route, shows its own
            // error if that fails, and navigates to the pre-training.
            new PretrainingRouteStarter().Start(route.ID);
        }
    }
}
