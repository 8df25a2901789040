namespace alroVel.Workout
{
    /// <summary>
    /// A text shown to the rider from TimeFromStart for ShowTimeDuration seconds.
    /// </summary>
    public class dravivioWorkoutInstruction
    {
        public int ShowTimeDuration { get; set; }
        public int TimeFromStart { get; set; }
        public string Text { get; set; }
    }
}
