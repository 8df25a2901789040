/*
 * The code-behind only loads its markup and creates no model.
 */
using System.Windows.Controls;

namespace EvriNia.Routes.PreTraining
{
    public partial class RealPartnerView : UserControl
    {
        public RealPartnerView()
        {
            InitializeComponent();
        }
    }
}
