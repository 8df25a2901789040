using System.Windows.Controls;
using alroVel.Workout;
using EvriNia.Controls;

namespace EvriNia.Workouts
{
    /// <summary>
    /// The ride screen of a workout.
    /// </summary>
    public partial class WorkoutTrainingView : UserControl
    {
        public WorkoutTrainingView(dravivioWorkout workout)
        {
            InitializeComponent();
            this.BindModel(new WorkoutTrainingViewModel(workout));
        }
    }
}
