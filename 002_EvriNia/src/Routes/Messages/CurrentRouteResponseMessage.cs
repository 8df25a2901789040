/*
 * Carries the route overview in answer to CurrentRouteRequestMessage; Route is set only by the
 * constructor.
 */
using alroVel.Route;

namespace EvriNia.Routes.Messages
{
    public class CurrentRouteResponseMessage
    {
        public CurrentRouteResponseMessage(dravivioRouteOverview route)
        {
            Route = route;
        }

        public dravivioRouteOverview Route { get; private set; }
    }
}
