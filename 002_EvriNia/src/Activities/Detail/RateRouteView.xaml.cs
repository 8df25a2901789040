namespace EvriNia.Activities.Detail
{
    /// <summary>
    /// Interaction logic for RateRouteView.xaml
    /// </summary>
    public partial class RateRouteView :  System.Windows.Controls.UserControl
    {
        public RateRouteView()
        {
            // Loads the XAML content; nothing declared there exists before this call.
            InitializeComponent();
        }
    }
}
