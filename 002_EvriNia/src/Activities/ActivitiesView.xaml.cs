/*
 * Code-behind of the activities list view; it only builds the view from its XAML.
 */
using System.Windows.Controls;

namespace EvriNia.Activities
{
    /// <summary>
    /// Bound to ActivitiesViewModel.
    /// </summary>
    public partial class ActivitiesView : UserControl
    {
        public ActivitiesView()
        {
            InitializeComponent();
        }
    }
}
