/*
 * The view of the TrainingPeaks workouts of the day; its constructor binds no model.
 */
using System.Windows.Controls;

namespace EvriNia.Workouts
{
    /// <summary>
    /// Bound to TrainingPeaksViewModel.
    /// </summary>
    public partial class TrainingPeaksView : UserControl
    {
        public TrainingPeaksView()
        {
            InitializeComponent();
        }
    }
}
