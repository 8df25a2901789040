/*
 * The code-behind only loads its markup and binds no model itself.
 */
using System.Windows.Controls;

namespace EvriNia.Routes.PreTraining
{
    public partial class PartnerGoalListView : UserControl
    {
        public PartnerGoalListView()
        {
            InitializeComponent();
        }
    }
}
