/*
 * Code-behind for the activities filter control; its constructor only loads the XAML layout
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvriNia.Activities
{
    /// <summary>
    /// Interaction logic for ActivitiesFilterView.xaml
    /// </summary>
    public partial class ActivitiesFilterView : UserControl
    {
        public ActivitiesFilterView()
        {
            InitializeComponent();
        }
    }
}
