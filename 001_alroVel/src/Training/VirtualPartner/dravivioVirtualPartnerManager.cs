using System.Collections.Generic;
using System.Threading.Tasks;
using alroVel.Route.RouteRecords;
using alroVel.User;

namespace alroVel.Training.VirtualPartner
{
    /// <summary>
    /// The records of a route, among which the user picks virtual partners.
    /// </summary>
    public class dravivioVirtualPartnerManager
    {
        private readonly int routeId;
        private readonly dravivioUser user;

        public dravivioVirtualPartnerManager(int routeId, dravivioUser user)
        {
            this.routeId = routeId;
            this.user = user;
        }

        /// <summary>
        /// The count records from start on, as the filter selects and sorts them; null when the
        /// backend can't say.
        /// </summary>
        public async Task<IList<dravivioRouteRecord>> SearchAsync(dravivioApiOperationGetRouteRecords.Filter filter, int start, int count)
        {
            dravivioApiOperationGetRouteRecords op = new dravivioApiOperationGetRouteRecords(user, routeId, filter, start, count);
            await op.Start();
            return op.Result;
        }
    }
}
