namespace alroVel.Training
{
    /// <summary>
    /// The kind of a ride; its number is the backend's "activitysourcetype". A name from another
    /// version stands for the value it means.
    /// </summary>
    public enum dravivioTrainingType
    {
        /// <summary>
        /// Filter value: every kind.
        /// </summary>
        All = -1,
        FreeRide = 0,
        FTPTest = 1,
        /// <summary>
        /// A ride on a virtual route.
        /// </summary>
        Cycling = 2,
        Workout = 3,
        dravivioTrainingTypeOnlineRace = 4,
        dravivioTrainingTypeVirtualPartner = 5,
        dravivioTrainingTypeInstantTraining = 6,
        dravivioTrainingTypeZwoWorkout = 7,
        Outdoor = 8,
        Indoor = 9,
        Mpp = 10,
        VideoExercise = 11,
        VideoGame = 12,
        Erc = 13,
        dravivioTrainingTypeRoute = Cycling,
        dravivioTrainingTypeOpenMode = FreeRide
    }
}
