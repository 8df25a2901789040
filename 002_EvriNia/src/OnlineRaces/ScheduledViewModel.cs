/*
 * Filters the shared race list down to races whose IsFinished reports false; ordering comes from
 * the base class.
 */
using System.Collections.Generic;
using System.Linq;
using alroVel;
using alroVel.OnlineRace;

namespace EvriNia.OnlineRaces
{
    public class ScheduledViewModel : OnlineRaceListViewModelBase
    {
        private bool IsScheduled(dravivioOnlineRace race)
        {
            return !race.IsFinished();
        }

        protected override IEnumerable<dravivioOnlineRace> DoSelectRaces(dravivioOnlineRace[] allRaces)
        {
            return allRaces.Where(IsScheduled);
        }
    }
}
