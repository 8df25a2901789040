/*
 * Code-behind that only loads the control's XAML layout in its constructor.
 */
using System.Windows.Controls;

namespace EvriNia.Activities
{
    public partial class ZonesLapsView : UserControl
    {
        public ZonesLapsView()
        {
            InitializeComponent();
        }
    }
}
