/*
 * Code-behind of the latest activities view; it only builds the view from its XAML.
 */
using System.Windows.Controls;

namespace EvriNia.Activities
{
    /// <summary>
    /// Bound to LatestActivitiesViewModel.
    /// </summary>
    public partial class LatestActivitiesView : UserControl
    {
        public LatestActivitiesView()
        {
            InitializeComponent();
        }
    }
}
