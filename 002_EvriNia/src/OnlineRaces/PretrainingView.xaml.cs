using System.Windows.Controls;
using alroVel.OnlineRace;
using EvriNia.Controls;
using EvriNia.Main;
using EvriNia.Training;

namespace EvriNia.OnlineRaces
{
    /// <summary>
    /// Interaction logic for PretrainingView.xaml
    /// </summary>
    public partial class PretrainingView : UserControl, IHasRightBar
    {
        /// <summary>
        /// Created with the view and exposed through IHasRightBar.
        /// </summary>
        private readonly PretrainingRightBarView _rightBar;

        public PretrainingView()
        {
            InitializeComponent();

            _rightBar = new PretrainingRightBarView();
        }

        /// <summary>
        /// Binds a view model for the given race, and the right bar's, whose Start it handles; the
        /// parameterless constructor binds none.
        /// </summary>
        public PretrainingView(dravivioOnlineRace race)
            : this()
        {
            this.BindModel(new PretrainingViewModel(race));
            _rightBar.BindModel(new PretrainingRightBarViewModel());
        }

        public System.Windows.FrameworkElement RightBar
        {
            get { return _rightBar; }
        }
    }
}
