namespace alroVel.OnlineRace
{
    /// <summary>
    /// A registered rider of a race and the progress the rider sent.
    /// </summary>
    public class dravivioOnlineRider
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string UserCountryCode { get; set; }
        public string UserAvatarURL { get; set; }

        /// <summary>
        /// The rider's number in the race, from 1.
        /// </summary>
        public int RaceNumber { get; set; }

        public dravivioOnlineRiderStatus Status { get; set; }

        /// <summary>
        /// m ridden.
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        /// s ridden since the start; at the finish, the rider's time.
        /// </summary>
        public double RideTime { get; set; }
    }
}
