namespace alroVel.Training
{
    /// <summary>
    /// The kind of a ride; its number is the backend's "activitysourcetype".
    /// </summary>
    public enum dravivioTrainingType
    {
        FreeRide,
        FTPTest
    }
}
