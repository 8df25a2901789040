/*
 * Code-behind that only loads the XAML layout for a single virtual partner.
 */
using System.Windows.Controls;
using EvriNia.Controls;

namespace EvriNia.Routes.PreTraining.VirtualPartners
{
    /// <summary>
    /// Interaction logic for VirtualPartnerView.xaml
    /// </summary>
    public partial class VirtualPartnerView : UserControl
    {
        public VirtualPartnerView()
        {
            InitializeComponent();
        }
    }
}
