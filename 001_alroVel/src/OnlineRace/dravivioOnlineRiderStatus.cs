namespace alroVel.OnlineRace
{
    /// <summary>
    /// A rider's state in a race. A name from another version stands for the value it means.
    /// </summary>
    public enum dravivioOnlineRiderStatus
    {
        /// <summary>
        /// Registered, not riding yet.
        /// </summary>
        StatusRegistered,
        /// <summary>
        /// Riding: the distance is the last one the rider sent.
        /// </summary>
        StatusAlmostLive,
        StatusFinished,
        /// <summary>
        /// Did not ride before the race ended.
        /// </summary>
        StatusDnF,
        Finished = StatusFinished
    }
}
