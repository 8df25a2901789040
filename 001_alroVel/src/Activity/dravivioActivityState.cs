namespace alroVel.Activity
{
    /// <summary>
    /// NotFinished while recorded; Import until the backend has it; Finished after that, or when
    /// it came from the backend.
    /// </summary>
    public enum dravivioActivityState
    {
        NotFinished,
        Finished,
        Import
    }
}
