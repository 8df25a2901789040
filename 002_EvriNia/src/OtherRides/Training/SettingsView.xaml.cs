/*
 * Loads the free ride's running settings panel from its markup; no model is bound here.
 */
using System.Windows.Controls;

namespace EvriNia.OtherRides.Training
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
