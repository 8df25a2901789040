using System.Threading.Tasks;
using Caliburn.Micro;
using alroVel.AR;
using alroVel.Route;
using EvriNia.Main;
using EvriNia.Properties;

namespace EvriNia.Routes
{
    /// <summary>
    /// The routes a ride needs, from this computer or the backend, with the busy indicator while
    /// they come and the error where they don't.
    /// </summary>
    public class RouteService
    {
        private readonly dravivioRouteManager _routeManager;
        private readonly dravivioARDataManager _arDataManager;
        private readonly IEventAggregator _messenger;

        public RouteService(dravivioRouteManager routeManager, dravivioARDataManager arDataManager, IEventAggregator messenger)
        {
            _routeManager = routeManager;
            _arDataManager = arDataManager;
            _messenger = messenger;
        }

        /// <summary>
        /// The AR viewer plays the route's video with the optical-flow data where it has one and
        /// the rider smooths the video.
        /// </summary>
        public static bool ShouldUseARVideoForRoute(dravivioRouteOverview route)
        {
            return route.HasARVideo && RideSettings.Default.ARVideoSmooth;
        }

        public Task<dravivioRoute> GetOrDownloadRoute(dravivioRouteOverview route)
        {
            return GetOrDownloadRoute(route.ID);
        }

        /// <summary>
        /// Null, with the error shown, where the route can't be had.
        /// </summary>
        public async Task<dravivioRoute> GetOrDownloadRoute(int routeId)
        {
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            dravivioRoute route = await _routeManager.GetOrDownloadRoute(routeId);
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            if (route == null)
                _messenger.PublishOnUIThread(NotificationMessage.Error(Resources.errRouteDownload + " " + Properties.Resources.errInternetTryAgain));
            return route;
        }

        /// <summary>
        /// The route's splits and records taken again where they are old; false where that failed
        /// or took longer than the timeout (ms, -1: no limit).
        /// </summary>
        public async Task<bool> SynchronizeRoute(dravivioRoute route, int timeout = -1)
        {
            Task<bool> synchronization = _routeManager.SynchronizeRoute(route);
            return await Task.WhenAny(synchronization, Task.Delay(timeout)) == synchronization && synchronization.Result;
        }

        /// <summary>
        /// The route's file for the AR viewer, downloaded where it isn't here; null where that
        /// failed.
        /// </summary>
        public Task<string> GetOrDownloadARFile(dravivioRouteOverview route)
        {
            return _arDataManager.GetOrDownloadARFileAsync(route);
        }

        /// <summary>
        /// Gets the route's AR file in the background, taken again where it is a day old, so that
        /// the start finds it here.
        /// </summary>
        public void StartRefreshArFile(dravivioRouteOverview route)
        {
            _arDataManager.GetOrDownloadARFileAsync(route);
        }
    }
}
