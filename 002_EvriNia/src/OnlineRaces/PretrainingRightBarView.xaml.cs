using System.Windows.Controls;

namespace EvriNia.OnlineRaces
{
    /// <summary>
    /// Interakční logika pro PretrainingRightBarView.xaml
    /// </summary>
    public partial class PretrainingRightBarView : UserControl
    {
        public PretrainingRightBarView()
        {
            InitializeComponent();
        }
    }
}
