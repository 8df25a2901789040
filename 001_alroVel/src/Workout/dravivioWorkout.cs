using System.Collections.Generic;

namespace alroVel.Workout
{
    /// <summary>
    /// A planned ride: segments one after another, and instructions shown at given times.
    /// </summary>
    public class dravivioWorkout
    {
        public dravivioWorkoutType Type { get; set; }
        public List<dravivioWorkoutSegment> Segments { get; } = new List<dravivioWorkoutSegment>();
        public List<dravivioWorkoutInstruction> Instructions { get; } = new List<dravivioWorkoutInstruction>();
    }
}
