using System.Windows.Controls;

namespace EvriNia.Routes
{
    /// <summary>
    /// Bound to RoutesViewModel.
    /// </summary>
    public partial class RoutesView : UserControl
    {
        public RoutesView()
        {
            InitializeComponent();
        }
    }
}
