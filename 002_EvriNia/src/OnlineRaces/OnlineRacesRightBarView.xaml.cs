/*
 * Loads the races page's right bar from its markup.
 */
using System.Windows.Controls;

namespace EvriNia.OnlineRaces
{
    /// <summary>
    /// Bound to OnlineRacesRightBarViewModel.
    /// </summary>
    public partial class OnlineRacesRightBarView : UserControl
    {
        public OnlineRacesRightBarView()
        {
            // Its model is bound by OnlineRacesView afterwards.
            InitializeComponent();
        }
    }
}
