/*
 * Code-behind of the route results panel; it only builds its XAML controls.
 */
using System.Windows.Controls;

namespace EvriNia.Routes.Training
{
    public partial class RouteResultsView : UserControl
    {
        public RouteResultsView()
        {
            InitializeComponent();
        }
    }
}
