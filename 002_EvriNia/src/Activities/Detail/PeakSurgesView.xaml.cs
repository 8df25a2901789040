namespace EvriNia.Activities.Detail
{
    /// <summary>
    /// Interaction logic for PeakSurgesView.xaml
    /// </summary>
    public partial class PeakSurgesView : System.Windows.Controls.UserControl
    {
        public PeakSurgesView()
        {
            // Loads the XAML content; nothing declared there exists before this call.
            InitializeComponent();
        }
    }
}
