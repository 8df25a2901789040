/*
 * Shows the career tasks; its constructor binds a new MyCareerViewModel to the view.
 */
using System.Windows.Controls;
using EvriNia.Controls;

namespace EvriNia.User
{
    /// <summary>
    /// Bound to MyCareerViewModel.
    /// </summary>
    public partial class MyCareerView : UserControl
    {
        public MyCareerView()
        {
            InitializeComponent();
            this.BindModel(new MyCareerViewModel());
        }
    }
}
