/*
 * Code-behind for a WPF user control whose constructor only loads the content defined in its XAML.
 */
using EvriNia.Activities.Detail;

namespace EvriNia.Activities.Detail
{
    /// <summary>
    /// Interaction logic for GraphPageView.xaml
    /// </summary>
    public partial class GraphPageView : System.Windows.Controls.UserControl
    {
        public GraphPageView()
        {
            InitializeComponent();
        }
    }
}
