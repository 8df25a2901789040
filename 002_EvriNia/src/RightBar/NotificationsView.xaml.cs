/*
 * Each view creates a NotificationsViewModel of its own and hands it to BindModel, so no model is
 * shared between views.
 */
using System.Windows.Controls;
using EvriNia.Controls;

namespace EvriNia.RightBar
{
    /// <summary>
    /// Bound to NotificationsViewModel.
    /// </summary>
    public partial class NotificationsView : UserControl
    {
        public NotificationsView()
        {
            InitializeComponent();
            this.BindModel(new NotificationsViewModel());
        }
    }
}
