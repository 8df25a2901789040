using System.Linq;
using alroVel.Route;

namespace alroVel.Training.Profile
{
    /// <summary>
    /// A ride along a route; the main part ends when every local rider has reached the route's
    /// end.
    /// </summary>
    public class dravivioTrainingProfile : dravivioTraining
    {
        public dravivioTrainingProfile(dravivioRoute route, bool race)
        {
            Route = route;
            Race = race;
        }

        public dravivioRoute Route { get; private set; }

        /// <summary>
        /// Ridden as a race: the rides are race records.
        /// </summary>
        public bool Race { get; private set; }

        public override dravivioTrainingType TrainingType
        {
            get { return dravivioTrainingType.dravivioTrainingTypeRoute; }
        }

        protected override bool IsPartOver()
        {
            if (IsStarted)
                return Members.OfType<dravivioTrainingProfileLocalUser>().All(m => m.InFinish);
            return base.IsPartOver();
        }
    }
}
