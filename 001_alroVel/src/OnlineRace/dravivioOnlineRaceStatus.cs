namespace alroVel.OnlineRace
{
    /// <summary>
    /// Where a race is in its course, in that order: registration, entering before the start,
    /// running, over.
    /// </summary>
    public enum dravivioOnlineRaceStatus
    {
        Scheduled,
        /// <summary>
        /// The registered riders may enter; the race starts soon.
        /// </summary>
        Entering,
        Running,
        Finished
    }
}
