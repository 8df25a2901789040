using System;
using System.Collections.Generic;
using System.Linq;
using alroVel.Activity;
using alroVel.Device.Command;
using alroVel.Route.SplitResult;
using alroVel.Training.Member;
using alroVel.User;

namespace alroVel.Training.Profile
{
    /// <summary>
    /// The local rider of a ride along a route: in the main part the trainer simulates the slope
    /// under the rider each second, the rider moves on at the speed the power gives on it, and the
    /// video follows; the rider's times are taken at the splits. The rider stops at the route's end.
    /// </summary>
    public class dravivioTrainingProfileLocalUser : dravivioTrainingLocalUser, dravivioITrainingProfileMember
    {
        public dravivioTrainingProfileLocalUser(dravivioTrainingProfile training, dravivioUser user, dravivioActivityManager activityManager) : base(training, user, activityManager)
        {
        }

        public dravivioTrainingProfile ProfileTraining
        {
            get { return (dravivioTrainingProfile)training; }
        }

        public virtual int RaceNumber
        {
            get { return Array.IndexOf(training.Members, this) + 1; }
        }

        /// <summary>
        /// The rider has reached the route's end.
        /// </summary>
        public bool InFinish { get; private set; }

        /// <summary>
        /// % under the rider.
        /// </summary>
        public float Slope { get; private set; }

        /// <summary>
        /// s of the route's video where the rider is.
        /// </summary>
        public double VideoTime { get; private set; }

        /// <summary>
        /// The rider's time and place at each split passed, in the route's order.
        /// </summary>
        public List<dravivioUserSplitResult> SplitResults { get; } = new List<dravivioUserSplitResult>();

        protected override string GetActivityName()
        {
            return ProfileTraining.Route.OverView.Name;
        }

        protected override void training_TrainingStarted(dravivioTraining training)
        {
            base.training_TrainingStarted(training);
            mainActivity.TrainingType = training.TrainingType;
            mainActivity.VirtualRouteId = ProfileTraining.Route.Id;
            mainActivity.RaceRecord = ProfileTraining.Race;
        }

        protected override void TrainingChanged()
        {
            if (training.IsStarted && !InFinish)
            {
                Slope = ProfileTraining.Route.GetSlope(_elapsedDistance);
                trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.SlopeControl);
                trainer.SetSlope(Slope);
                UpdateSpeedAndDistance(Slope);
                if (_elapsedDistance >= ProfileTraining.Route.Length)
                {
                    _elapsedDistance = ProfileTraining.Route.Length;
                    InFinish = true;
                }
                VideoTime = ProfileTraining.Route.GetVideoTime(_elapsedDistance);
                PassSplits();
            }

            base.TrainingChanged();
        }

        private void PassSplits()
        {
            List<dravivioRouteSplitResult> splits = ProfileTraining.Route.Splits;
            while (SplitResults.Count < splits.Count && _elapsedDistance >= splits[SplitResults.Count].Distance)
            {
                long timeMs = (long)(training.ElapsedTime * 1000);
                SplitResults.Add(new dravivioUserSplitResult()
                {
                    UserId = user.Id, UserName = user.UserName, UserCountryCode = user.CountryCode, UserAvatarURL = user.AvatarURL, TimeMs = timeMs,
                    Position = 1 + splits[SplitResults.Count].UserResults.Count(r => r.TimeMs < timeMs)
                });
            }
        }
    }
}
