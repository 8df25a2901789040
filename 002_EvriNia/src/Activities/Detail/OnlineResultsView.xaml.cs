namespace EvriNia.Activities.Detail
{
    /// <summary>
    /// Interaction logic for OnlineResultsView.xaml
    /// </summary>
    public partial class OnlineResultsView : System.Windows.Controls.UserControl
    {
        public OnlineResultsView()
        {
            // Loads the XAML content; nothing declared there exists before this call.
            InitializeComponent();
        }
    }
}
