using System.Collections.Generic;
using System.Linq;
using alroVel.Activity;
using alroVel.Training;
using alroVel.Training.Profile;
using alroVel.Workout;
using EvriNia.Training;

namespace EvriNia.Routes.Training
{
    /// <summary>
    /// A local rider's values on a route ride's window; the target is the slope under him (%).
    /// The other riders on the window's display show their values with his and leave the ride
    /// with him.
    /// </summary>
    public class RouteRiderViewModel : IntervalTrainingViewModelBase<dravivioTrainingProfileLocalUser>
    {
        /// <param name="screenMembers">The other riders on this window's display.</param>
        public RouteRiderViewModel(dravivioTrainingProfileLocalUser member, List<dravivioTrainingProfileLocalUser> screenMembers)
            : base(member, false)
        {
            _loadControl.LoadType = dravivioWorkoutType.WATTS_RESISTANCE;
            ScreenMembers = (screenMembers ?? new List<dravivioTrainingProfileLocalUser>()).Select(m => new RouteRiderViewModel(m, null)).ToList();
        }

        public List<RouteRiderViewModel> ScreenMembers { get; private set; }

        protected override void OnTimeChanged(dravivioTraining training)
        {
            base.OnTimeChanged(training);
            _loadControl.TargetLoad = _localTraining.Slope;
        }

        /// <summary>
        /// A screen member's ride opens no detail; the window's rider shows his own.
        /// </summary>
        protected override void ShowActivityDetail(dravivioActivity activity)
        {
        }

        /// <summary>
        /// Each screen member's ride ends with the window's, and his trainer goes back to its
        /// default power.
        /// </summary>
        protected override void DoUnload()
        {
            base.DoUnload();
            foreach (RouteRiderViewModel member in ScreenMembers)
                member.DoUnload();
        }
    }
}
