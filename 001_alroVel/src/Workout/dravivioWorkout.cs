using System.Collections.Generic;
using System.Linq;

namespace alroVel.Workout
{
    /// <summary>
    /// A planned ride: segments one after another, and instructions shown at given times.
    /// </summary>
    public class dravivioWorkout
    {
        /// <summary>
        /// The backend's id; 0 for a workout that is not the backend's (read from a file, or the FTP
        /// test's).
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Training Stress Score of a ride of the whole workout.
        /// </summary>
        public int TSS { get; set; }

        /// <summary>
        /// The riders' average rating, 0 to 5.
        /// </summary>
        public float Rating { get; set; }

        /// <summary>
        /// Seconds: the segments' sum.
        /// </summary>
        public int Duration => Segments.Sum(s => s.Duration);

        public dravivioWorkoutType Type { get; set; }
        public List<dravivioWorkoutSegment> Segments { get; } = new List<dravivioWorkoutSegment>();
        public List<dravivioWorkoutInstruction> Instructions { get; } = new List<dravivioWorkoutInstruction>();
    }
}
