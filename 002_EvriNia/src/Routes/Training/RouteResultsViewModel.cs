using System;
using System.Collections.Generic;
using System.Linq;
using alroVel.Route.SplitResult;
using alroVel.Training.Profile;
using EvriNia.Routes.Messages;

namespace EvriNia.Routes.Training
{
    /// <summary>
    /// The rider's results at the route's end: the time and the place at each split among the
    /// route's records.
    /// </summary>
    public class RouteResultsViewModel
    {
        private readonly ProfileTrainingViewModel _training;

        /// <param name="race">An online race: its window closes as the race ends, not on Continue.</param>
        public RouteResultsViewModel(dravivioTrainingProfileLocalUser member, bool race, ProfileTrainingViewModel training)
        {
            _training = training;
            Race = race;
            RouteName = member.ProfileTraining.Route.OverView.Name;
            Time = TimeSpan.FromSeconds(member.Training.ElapsedTime);
            List<dravivioRouteSplitResult> splits = member.ProfileTraining.Route.Splits;
            Splits = member.SplitResults.Select((result, i) => new { splits[i].SplitName, Time = TimeSpan.FromMilliseconds(result.TimeMs), result.Position }).ToList();
        }

        public bool Race { get; private set; }

        public string RouteName { get; private set; }

        public TimeSpan Time { get; private set; }

        public object Splits { get; private set; }

        /// <summary>
        /// The ride goes on to its cool-down, or ends.
        /// </summary>
        public void Continue()
        {
            _training.Handle(TrainingMessage.ShowCoolDown);
        }
    }
}
