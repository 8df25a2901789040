/*
 * Backs a WPF user control whose constructor only loads the layout defined in its markup.
 */
using System.Windows.Controls;

namespace EvriNia.Main
{
    /// <summary>
    /// Interaktionslogik für MenuView.xaml
    /// </summary>
    public partial class MenuView : UserControl
    {
        public MenuView()
        {
            // Builds the markup's elements; fields for any named elements stay unset until this
            // runs.
            InitializeComponent();
        }
    }
}
