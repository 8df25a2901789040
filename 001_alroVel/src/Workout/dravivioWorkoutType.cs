namespace alroVel.Workout
{
    /// <summary>
    /// What the values of a workout's segments are. A name from another version stands for the
    /// value it means.
    /// </summary>
    public enum dravivioWorkoutType
    {
        /// <summary>
        /// W the trainer holds.
        /// </summary>
        Power,
        /// <summary>
        /// Slope in % the trainer simulates.
        /// </summary>
        WATTS_RESISTANCE,
        /// <summary>
        /// % of the rider's FTP.
        /// </summary>
        dravivioWorkoutTypeFTP,
        NORMAL = Power,
        Erg = dravivioWorkoutTypeFTP
    }
}
