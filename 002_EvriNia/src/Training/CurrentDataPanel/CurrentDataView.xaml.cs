using System.Windows.Controls;

namespace EvriNia.Training.CurrentDataPanel
{
    /// <summary>
    /// The values of a ride as it goes, on the ride screens.
    /// </summary>
    public partial class CurrentDataView : UserControl
    {
        public CurrentDataView()
        {
            InitializeComponent();
        }
    }
}
