using System.Windows.Controls;

namespace EvriNia.Training
{
    /// <summary>
    /// The menu of a ride's window, for the ride's view model; without one, for the window's.
    /// </summary>
    public partial class TrainingMenuView : UserControl
    {
        public TrainingMenuView()
        {
            InitializeComponent();
        }

        public TrainingMenuView(object viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
