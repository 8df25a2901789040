/*
 * Configures an activity graph on top of ProfileGraphViewModelBase. The constructor uses the
 * activity's training type to choose the heart fill opacity and the default power maximum. For
 * VideoGame and Erc activities it also tries to build a workout profile to draw. Visibility
 * toggles notify the view when changed, while the Has*Data properties report whether each series
 * has any points. DoLoad runs the base loading and then stops the inherited _timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriNia.Controls.Graph;
using alroVel;
using alroVel.Activity;
using alroVel.User;
using OxyPlot;
using alroVel.Workout;
using EvriNia.Routes.Training;

namespace EvriNia.Activities
{

    public class StaticGraphViewModel : ProfileGraphViewModelBase
    {
        private bool _showPower = true;
        private bool _showSpeed = true;
        private bool _showCadence = true;
        private bool _showHeart = true;
        private bool _showPedals = true;
        /// <summary>
        /// Null unless the training type is VideoGame or Erc and ProfileFactory.CreateFromActivity
        /// returned a factory; ShowProfile reports exactly this.
        /// </summary>
        private readonly Profile _profile;
        private readonly double _heartFillOpacity;
        /// <summary>
        /// Fixed in the constructor and exposed through the DefaultMaxPower override.
        /// </summary>
        private readonly double _defaultMaxPower;


        public Profile Profile
        {
            get
            {
                return _profile;
            }
        }

        public double HeartFillOpacity
        {
            get
            {
                return _heartFillOpacity;
            }
        }

        protected override double DefaultMaxPower
        {
            get
            {
                return _defaultMaxPower;
            }
        }

        public bool ShowProfile
        {
            get
            {
                return _profile != null;
            }
        }

        public bool ShowPower
        {
            get
            {
                return _showPower;
            }
            set
            {
                // Notifies only on a real change, so setting the same value twice raises no event;
                // the Speed, Cadence and Heart toggles below follow the same rule.
                if (_showPower != value)
                {
                    _showPower = value;
                    NotifyOfPropertyChange("ShowPower");
                }
            }
        }

        public bool ShowSpeed
        {
            get
            {
                return _showSpeed;
            }
            set
            {
                if (_showSpeed != value)
                {
                    _showSpeed = value;
                    NotifyOfPropertyChange("ShowSpeed");
                }
            }
        }

        public bool ShowCadence
        {
            get
            {
                return _showCadence;
            }
            set
            {
                if (_showCadence != value)
                {
                    _showCadence = value;
                    NotifyOfPropertyChange("ShowCadence");
                }
            }
        }

        public bool ShowHeart
        {
            get
            {
                return _showHeart;
            }
            set
            {
                if (_showHeart != value)
                {
                    _showHeart = value;
                    NotifyOfPropertyChange("ShowHeart");
                }
            }
        }

        public bool ShowPedalBalance
        {
            get { return _showPedals; }
            set
            {
                // Unlike the other toggles, this setter notifies on every set and also raises
                // HasPedalBalanceData, so anything bound to that property is re-evaluated too.
                _showPedals = value;
                this.NotifyOfPropertyChange("ShowPedalBalance");
                this.NotifyOfPropertyChange("HasPedalBalanceData");
            }
        }

        public bool HasPowerData
        {
            get
            {
                // Any() enumerates the series again on each read. Apart from HasPedalBalanceData,
                // these getters raise no change notification in this class.
                return PowerData.Any();
            }
        }

        public bool HasCadenceData
        {
            get
            {
                return CadenceData.Any();
            }
        }

        public bool HasSpeedData
        {
            get
            {
                return SpeedData.Any();
            }
        }

        public bool HasHeartRateData
        {
            get
            {
                return HeartData.Any();
            }
        }

        public bool HasPedalBalanceData
        {
            get
            {
                return PedalBalanceData.Any();
            }
        }


        /// <summary>
        /// Calls ReadActivityData with the pedal balance attribute on every access; nothing is
        /// cached in this class.
        /// </summary>
        public IEnumerable<DataPoint> PedalBalanceData { get { return ReadActivityData(dravivioAttribute.PedalBalanceLpp); } }

        public StaticGraphViewModel(dravivioActivity activity)
            : base(activity)
        {
            // Example: with an _ftpPower of 250 and a non-Erg profile whose MaxSize is 320, the
            // default maximum becomes 320. An Erg profile, a missing factory or any other training
            // type keeps 250.
            switch (activity.TrainingType)
            {
                case alroVel.Training.dravivioTrainingType.Outdoor:
                case alroVel.Training.dravivioTrainingType.Indoor:
                case alroVel.Training.dravivioTrainingType.Mpp:
                case alroVel.Training.dravivioTrainingType.VideoExercise:
                    _heartFillOpacity = 0.5;
                    _defaultMaxPower = _ftpPower;
                    break;

                case alroVel.Training.dravivioTrainingType.VideoGame:
                case alroVel.Training.dravivioTrainingType.Erc:
                    _heartFillOpacity = 0.0;
                    // VideoGame and Erc activities always get a heart fill opacity of zero, even
                    // when no profile can be built.
                    ProfileFactory factory = ProfileFactory.CreateFromActivity(activity);
                    // When no factory can be built, _profile stays null and the power axis
                    // defaults to FTP.
                    if (factory == null)
                    {
                        _defaultMaxPower = _ftpPower;
                        break;
                    }

                    _profile = factory.Build();
                    // Erg workouts keep the _ftpPower default. Other workout types take the larger
                    // of _ftpPower and the profile's MaxSize, so the default never drops below
                    // _ftpPower.
                    if (_profile.WorkoutType == dravivioWorkoutType.Erg)
                        _defaultMaxPower = _ftpPower;
                    else
                        _defaultMaxPower = Math.Max(_ftpPower, _profile.MaxSize);
                    break;

                default:
                    _heartFillOpacity = 0.5;
                    _defaultMaxPower = _ftpPower;
                    break;
            }

            // Runs after the switch for every training type, including the early break when no
            // factory exists.
            _time.SetAbsoluteMaximum(activity.Duration);
        }

        protected override void DoLoad()
        {
            base.DoLoad();
            // The base load runs first; _timer is stopped only after it returns.
            _timer.Stop();
        }

    }
}
