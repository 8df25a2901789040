using Caliburn.Micro;
using alroVel.Workout;

namespace EvriNia.Training
{
    /// <summary>
    /// The load the ride holds on the trainer, as the screen shows it: W, or in slope mode % of
    /// slope. The ride's local user sets the trainer to it each second.
    /// </summary>
    public class LoadControl : PropertyChangedBase
    {
        private float _targetLoad;
        private dravivioWorkoutType _loadType = dravivioWorkoutType.NORMAL;

        public float TargetLoad
        {
            get { return _targetLoad; }
            set
            {
                _targetLoad = value;
                NotifyOfPropertyChange("TargetLoad");
            }
        }

        public dravivioWorkoutType LoadType
        {
            get { return _loadType; }
            set
            {
                _loadType = value;
                NotifyOfPropertyChange("LoadType");
                NotifyOfPropertyChange("Unit");
            }
        }

        public string Unit
        {
            get { return _loadType == dravivioWorkoutType.WATTS_RESISTANCE ? "%" : "W"; }
        }
    }
}
