/*
 * Narrows the shared race list to races the logged-in user owns, matched by user name ignoring
 * case under the current culture, or has a rider registered in. The logged-in user is read once,
 * at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using alroVel;
using alroVel.OnlineRace;
using alroVel.User;

namespace EvriNia.OnlineRaces
{
    public class MyRacesViewModel : OnlineRaceListViewModelBase
    {
        private readonly dravivioUser _loggedUser;

        public MyRacesViewModel()
        {
            _loggedUser = IoC.Get<dravivioApplicationBackend>().LoggedUser;
        }
        private bool IsMyRace(dravivioOnlineRace race)
        {
            return String.Equals(race.OwnerUserName, _loggedUser.UserName, StringComparison.CurrentCultureIgnoreCase) ||
                   race.IsRiderRegistered(_loggedUser.Id);
        }

        protected override IEnumerable<dravivioOnlineRace> DoSelectRaces(dravivioOnlineRace[] allRaces)
        {
            return allRaces.Where(IsMyRace);
        }
    }
}
