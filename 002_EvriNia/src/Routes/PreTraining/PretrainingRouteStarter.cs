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
    public class PretrainingRouteStarter : IdStarter
    {
        public PretrainingRouteStarter() : base("Route")
        {
        }

        /// <summary>
        /// The route is downloaded first (the error is shown where it can't be); the pre-training
        /// starts with it.
        /// </summary>
        public override async void Start(int id)
        {
            dravivioRoute route = await IoC.Get<RouteService>().GetOrDownloadRoute(id);
            if (route == null)
                return;
            PretrainingView view = new PretrainingView(route.OverView);
            VTBind.GetBindModel<PretrainingViewModel>(view).SetFullRoute(route);
            _messenger.PublishOnUIThread(new MainNavigateMessage(view));
        }
    }
}
