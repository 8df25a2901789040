/*
 * Code-behind of the settings screen: it only builds the controls its XAML declares.
 */
using System.Windows.Controls;

namespace EvriNia.Settings
{
    /// <summary>
    /// Bound to SettingsViewModel.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
