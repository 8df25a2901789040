/*
 * Code-behind that only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace EvriNia.Activities
{
    public partial class PowerWorkView : UserControl
    {
        public PowerWorkView()
        {
            InitializeComponent();
        }
    }
}
