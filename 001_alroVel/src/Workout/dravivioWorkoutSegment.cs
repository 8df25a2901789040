namespace alroVel.Workout
{
    /// <summary>
    /// A part of a workout: its length and the value held, in the unit of the workout's Type.
    /// </summary>
    public class dravivioWorkoutSegment
    {
        /// <summary>
        /// Seconds.
        /// </summary>
        public int Duration { get; set; }
        public string Text { get; set; }
        public float Value { get; set; }
    }
}
