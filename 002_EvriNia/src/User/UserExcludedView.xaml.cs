/*
 * Code-behind for a WPF user control whose layout comes from its XAML markup.
 */
using System.Windows.Controls;

namespace EvriNia.User
{
    public partial class UserExcludedView : UserControl
    {
        public UserExcludedView()
        {
            // Builds the XAML-declared elements; named elements are null before this call.
            InitializeComponent();
        }
    }
}
