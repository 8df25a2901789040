using System.Windows.Controls;

namespace EvriNia.RightBar
{
    /// <summary>
    /// A notification's text, bound to its NotificationViewModel.
    /// </summary>
    public partial class NotificationDetailView : UserControl
    {
        public NotificationDetailView()
        {
            InitializeComponent();
        }
    }
}
