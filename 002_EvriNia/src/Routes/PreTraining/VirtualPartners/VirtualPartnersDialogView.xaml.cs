/*
 * Code-behind for the virtual-partner dialog; through IHasScrollBarConfig it reports that neither
 * scroll bar is shown, and the config is built before InitializeComponent so it exists while the
 * XAML loads.
 */
using System.Windows.Controls;
using EvriNia.Main;

namespace EvriNia.Routes.PreTraining.VirtualPartners
{
    /// <summary>
    /// Interaction logic for VirtualPartnersDialogView.xaml
    /// </summary>
    public partial class VirtualPartnersDialogView : UserControl, IHasScrollBarConfig
    {
        private readonly ScrollBarConfig _scrollBarConfig;

        public VirtualPartnersDialogView()
        {
            _scrollBarConfig = new ScrollBarConfig { HorizontalScrollBar = false, VerticalScrollBar = false };
            InitializeComponent();
        }

        public ScrollBarConfig ScrollBarConfig
        {
            get { return _scrollBarConfig; }
        }
    }
}
