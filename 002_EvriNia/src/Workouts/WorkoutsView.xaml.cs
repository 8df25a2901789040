/*
 * Builds the list screen from its XAML and holds no logic of its own.
 */
using System.Windows.Controls;

namespace EvriNia.Workouts
{
    /// <summary>
    /// Bound to WorkoutsViewModel.
    /// </summary>
    public partial class WorkoutsView : UserControl
    {
        public WorkoutsView()
        {
            InitializeComponent();
        }
    }
}
