using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using alroVel.User;
using EvriNia.Main;

namespace EvriNia.Routes.PreTraining
{
    /// <summary>
    /// The places for the partners of a route ride, each of which can hold a virtual or a real
    /// partner.
    /// </summary>
    public class PartnerGoalListViewModel : PropertyChangedBase
    {
        private readonly dravivioUser _user;

        public PartnerGoalListViewModel(dravivioUser user, int count, Func<PartnerGoalSelectViewModel> createPlace)
        {
            _user = user;
            Partners = Enumerable.Range(0, count).Select(i => createPlace()).ToList();
            foreach (PartnerGoalSelectViewModel place in Partners)
                place.PropertyChanged += (s, e) => NotifyOfPropertyChange("Partners");
        }

        public List<PartnerGoalSelectViewModel> Partners { get; private set; }

        /// <summary>
        /// The chosen partners: records of virtual partners and real partners.
        /// </summary>
        public List<object> GetSelectedPartners()
        {
            return Partners.Where(p => p.PartnerViewModel != null).Select(p => p.PartnerViewModel.GetPartner()).ToList();
        }

        /// <summary>
        /// False, with the error shown, where a real partner is the rider or is chosen twice: each
        /// rides a trainer of their own.
        /// </summary>
        public bool CheckRealPartners(List<IRealPartner> realPartners)
        {
            List<int> ids = realPartners.Select(p => p.User.Id).ToList();
            if (!ids.Contains(_user.Id) && ids.Distinct().Count() == ids.Count)
                return true;
            IoC.Get<IEventAggregator>().PublishOnUIThread(NotificationMessage.Error(Resources.errRealPartnerTwice, this));
            return false;
        }

        /// <summary>
        /// Real partners can be chosen, or not; hidden, the chosen ones are taken away.
        /// </summary>
        public void SetShowRealPartners(bool show)
        {
            foreach (PartnerGoalSelectViewModel place in Partners)
            {
                place.ShowRealPartners = show;
                if (!show && place.PartnerViewModel is RealPartnerViewModel)
                    place.Remove();
            }
        }
    }
}
