using System.Windows.Controls;

namespace EvriNia.Routes.Training
{
    /// <summary>
    /// Interaction logic for LapView.xaml
    /// </summary>
    public partial class LapView : UserControl
    {
        /// <summary>
        /// Logic lives in LapViewModel; this only loads the XAML.
        /// </summary>
        public LapView()
        {
            InitializeComponent();
        }
    }
}
