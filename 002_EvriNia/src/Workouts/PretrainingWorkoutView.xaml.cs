/*
 * A workout's pre-training view; its constructor binds no model, the caller does, as
 * PretrainingWorkoutStarter does.
 */
using System.Windows.Controls;

namespace EvriNia.Workouts
{
    /// <summary>
    /// Bound to PretrainingWorkoutViewModel.
    /// </summary>
    public partial class PretrainingWorkoutView : UserControl
    {
        public PretrainingWorkoutView()
        {
            InitializeComponent();
        }
    }
}
