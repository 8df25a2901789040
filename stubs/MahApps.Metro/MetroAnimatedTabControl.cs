// Stand-in for MahApps.Metro's MetroAnimatedTabControl (not served here): a plain TabControl,
// without the animation when the tab changes.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A TabControl; the program uses only its SelectedIndex and Items.
    /// </summary>
    public class MetroAnimatedTabControl : TabControl
    {
    }
}
