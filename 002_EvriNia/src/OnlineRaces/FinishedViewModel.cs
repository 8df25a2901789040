/*
 * Lists only the online races that report themselves finished, filtering the full race array that
 * the shared list base class passes in.
 */
using alroVel.OnlineRace;
using System.Collections.Generic;
using System.Linq;

namespace EvriNia.OnlineRaces
{
    public class FinishedViewModel : OnlineRaceListViewModelBase
    {
        private bool IsFinished(dravivioOnlineRace race) {
            return race.IsFinished();
        }

        protected override IEnumerable<dravivioOnlineRace> DoSelectRaces(dravivioOnlineRace[] allRaces)
        {
            return allRaces.Where(IsFinished);
        }

    } // class
} // namespace
