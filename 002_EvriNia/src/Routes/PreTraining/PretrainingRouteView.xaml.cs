/*
 * Only loads its markup; unlike PretrainingView, it creates no model itself.
 */
using System.Windows.Controls;

namespace EvriNia.Routes.PreTraining
{
    public partial class PretrainingRouteView : UserControl
    {
        public PretrainingRouteView()
        {
            InitializeComponent();
        }
    }
}
