using System.Windows.Controls;

namespace EvriNia.OtherRides
{
    /// <summary>
    /// The free ride's screen: the ride view, which makes its model.
    /// </summary>
    public partial class FreeRideView : UserControl
    {
        public FreeRideView()
        {
            InitializeComponent();
        }
    }
}
