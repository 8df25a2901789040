using System.Windows.Controls;

namespace EvriNia.OnlineRaces
{
    /// <summary>
    /// Interakční logika pro ConfirmEndView.xaml
    /// </summary>
    public partial class ConfirmEndView : UserControl
    {
        public ConfirmEndView()
        {
            InitializeComponent();
        }
    }
}
