/*
 * Builds a fixed, non-live profile graph for a finished activity on top of
 * ProfileGraphViewModelBase. The constructor looks at the training type to choose the heart-fill
 * opacity and the power scale. For instant trainings and ZWO workouts it also tries to build a
 * workout profile to draw. It then caps the time axis at the activity's timeseries duration.
 * Toggle properties switch each data series on or off, and the Has…Data properties report whether
 * a series has any points.
 */
using Caliburn.Micro;
using alroVel;
using alroVel.Activity;
using OxyPlot;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;
using EvriNia.Controls.Graph;
using EvriNia.Routes.Training;

namespace EvriNia.Activities.Detail
{
    public class StaticGraphViewModel : ProfileGraphViewModelBase
    {
        /// <summary>
        /// Null unless the activity is an instant training or a ZWO workout and ProfileFactory
        /// returns a factory. ShowProfile reports this.
        /// </summary>
        private readonly Profile _profile;
        private readonly double _heartFillOpacity;
        /// <summary>
        /// The power value the base graph uses as its default scale. It is fixed in the constructor
        /// and read through DefaultMaxPower.
        /// </summary>
        private readonly double _defaultMaxPower;

        public Profile Profile { get { return _profile; } }
        public double HeartFillOpacity { get { return _heartFillOpacity; } }

        protected override double DefaultMaxPower
        {
            get { return _defaultMaxPower; }
        }

        public bool ShowProfile
        {
            get { return _profile != null; }
        }

        /// <summary>
        /// Every series starts visible. Each setter notifies only on an actual change.
        /// </summary>
        private bool _showPower = true;
        public bool ShowPower
        {
            get { return _showPower; }
            set
            {
                if (_showPower != value)
                {
                    _showPower = value;
                    NotifyOfPropertyChange("ShowPower");
                }
            }
        }

        private bool _showSpeed = true;
        public bool ShowSpeed
        {
            get { return _showSpeed; }
            set
            {
                if (_showSpeed != value)
                {
                    _showSpeed = value;
                    NotifyOfPropertyChange("ShowSpeed");
                }
            }
        }

        private bool _showCadence = true;
        public bool ShowCadence
        {
            get { return _showCadence; }
            set
            {
                if (_showCadence != value)
                {
                    _showCadence = value;
                    NotifyOfPropertyChange("ShowCadence");
                }
            }
        }

        private bool _showHeart = true;
        public bool ShowHeart
        {
            get { return _showHeart; }
            set
            {
                if (_showHeart != value)
                {
                    _showHeart = value;
                    NotifyOfPropertyChange("ShowHeart");
                }
            }
        }

        private bool _showPedals = true;

        public bool ShowPedalBalance
        {
            get
            {
                return _showPedals;
            }
            set
            {
                // Unlike the other toggles, this one always notifies, and it also refreshes
                // HasPedalBalanceData.
                _showPedals = value;
                NotifyOfPropertyChange("ShowPedalBalance");
                NotifyOfPropertyChange("HasPedalBalanceData");
            }
        }

        public bool HasPowerData
        {
            // These properties enumerate the data on every read and stop at the first point. A
            // series with no points reports false.
            get { return PowerData.Any(); }
        }

        public bool HasCadenceData
        {
            get {return CadenceData.Any(); }
        }

        public bool HasSpeedData
        {
            get { return SpeedData.Any(); }
        }

        public bool HasHeartRateData
        {
            get { return HeartData.Any(); }
        }

        public bool HasPedalBalanceData
        {
            get { return PedalBalanceData.Any(); }
        }

        /// <summary>
        /// Reads the pedal balance from the activity again on every get. Nothing is cached.
        /// </summary>
        public IEnumerable<DataPoint> PedalBalanceData { get { return ReadActivityData(dravivioAttribute.PowerBalancePedal); } }


        public StaticGraphViewModel(dravivioActivity activity)
            : base(activity)
        {
            // Route, open-mode, online-race, virtual-partner and unknown types all draw a
            // half-opaque heart fill and scale power to FTP. Only the two workout types below
            // differ.
            switch (activity.TrainingType)
            {
                case alroVel.Training.dravivioTrainingType.dravivioTrainingTypeRoute:
                case alroVel.Training.dravivioTrainingType.dravivioTrainingTypeOpenMode:
                case alroVel.Training.dravivioTrainingType.dravivioTrainingTypeOnlineRace:
                case alroVel.Training.dravivioTrainingType.dravivioTrainingTypeVirtualPartner:
                    _heartFillOpacity = 0.5;
                    _defaultMaxPower = _ftpPower;
                    break;
                case alroVel.Training.dravivioTrainingType.dravivioTrainingTypeInstantTraining:
                case alroVel.Training.dravivioTrainingType.dravivioTrainingTypeZwoWorkout:
                    // Workout graphs get no heart fill.
                    _heartFillOpacity = 0;
                    var factory = ProfileFactory.CreateFromActivity(activity);
                    // Without a factory there is no profile to draw, so the scale falls back to
                    // FTP and _profile stays null.
                    if (factory == null)
                    {
                        _defaultMaxPower = _ftpPower;
                        break;
                    }

                    _profile = factory.Build();

                    if (_profile.WorkoutType == alroVel.Workout.dravivioWorkoutType.dravivioWorkoutTypeFTP)
                    {
                        _defaultMaxPower = _ftpPower;
                    }
                    else
                    {
                        // The scale never drops below FTP. Example: with FTP 250 and a profile
                        // MaxSize of 320 the scale is 320. With a MaxSize of 200 it stays 250.
                        _defaultMaxPower = Math.Max(_ftpPower, _profile.MaxSize);
                    } //if ftp training? set default power to ftp otherwise accept as is

                    break;
                default:
                    _heartFillOpacity = 0.5;
                    _defaultMaxPower = _ftpPower;
                    break;
            }

            // Limits the time axis to the recorded duration, so the graph cannot be scrolled or
            // zoomed past the activity's end.
            _time.SetAbsoluteMaximum(activity.TimeseriesDuration());
        }

        protected override void DoLoad()
        {
            base.DoLoad();

            // _timer is stopped only after base.DoLoad has run. For a fixed activity graph, no
            // timer-driven updates are needed.
            _timer.Stop();
        }
    }
}
