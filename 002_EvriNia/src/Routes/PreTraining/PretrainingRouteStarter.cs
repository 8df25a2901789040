using System.Reflection;
using Caliburn.Micro;
using alroVel;
using alroVel.Route;
using EvriNia.Controls;
using EvriNia.Main;

namespace EvriNia.Routes.PreTraining
{
    /// <summary>
    /// Opens the pre-training of a route by its id.
    /// </summary>
    public class PretrainingRouteStarter
    {
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        private readonly IEventAggregator _messenger = IoC.Get<IEventAggregator>();

        /// <summary>
        /// The route is downloaded first (the error is shown where it can't be); the pre-training
        /// starts with it.
        /// </summary>
        public async void Start(int id)
        {
            dravivioRoute route = await IoC.Get<RouteService>().GetOrDownloadRoute(id);
            if (route == null)
                return;
            PretrainingView view = new PretrainingView(route.OverView);
            VTBind.GetBindModel<PretrainingViewModel>(view).SetFullRoute(route);
            _messenger.PublishOnUIThread(new MainNavigateMessage(view));
        }

        public void Start(string strId)
        {
            int id;
            // A non-numeric id is logged and shown as an error.
            if (!int.TryParse(strId, out id))
            {
                log.Error("Route id=" + strId);
                _messenger.PublishOnUIThread(NotificationMessage.Error("Route id=" + strId));
                return;
            }
            Start(id);
        }
    }
}
