using System;
using alroVel.OnlineRace;

namespace EvriNia.Routes.Training
{
    /// <summary>
    /// A rider's row in the results of a race: rank, who, time and the time behind the winner.
    /// </summary>
    public class RouteResult
    {
        public RouteResult(int rank, string avatarUrl, string countryCode, string userName, TimeSpan time, TimeSpan delta, dravivioOnlineRiderStatus status)
        {
            Rank = rank;
            AvatarUrl = avatarUrl;
            CountryCode = countryCode;
            UserName = userName;
            Time = time;
            Delta = delta;
            Status = status;
        }

        public int Rank { get; private set; }

        public string AvatarUrl { get; private set; }

        public string CountryCode { get; private set; }

        public string UserName { get; private set; }

        public TimeSpan Time { get; private set; }

        public TimeSpan Delta { get; private set; }

        public dravivioOnlineRiderStatus Status { get; private set; }
    }
}
