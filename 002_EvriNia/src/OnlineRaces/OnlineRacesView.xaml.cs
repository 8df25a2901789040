using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using EvriNia.Controls;
using EvriNia.Main;

namespace EvriNia.OnlineRaces
{
    /// <summary>
    /// The races page: the scheduled, the finished and the user's races, each list synchronized
    /// with the backend as its tab shows; the right bar creates a race.
    /// </summary>
    public partial class OnlineRacesView : UserControl, IHasRightBar
    {
        private readonly OnlineRacesRightBarView _rightBar = new OnlineRacesRightBarView();

        /// <param name="tab">The tab shown first: "scheduled", "finished" or "myraces".</param>
        public OnlineRacesView(string tab)
        {
            InitializeComponent();
            // The countdowns count on the server's clock.
            IoC.Get<ServerTimeService>().Refresh();
            Scheduled.BindModel(new ScheduledViewModel());
            Finished.BindModel(new FinishedViewModel());
            MyRaces.BindModel(new MyRacesViewModel());
            Tabs.SelectedItem = Tabs.Items.OfType<TabItem>().FirstOrDefault(t => (string)t.Tag == tab);
            _rightBar.BindModel(IoC.Get<OnlineRacesRightBarViewModel>());
        }

        public FrameworkElement RightBar
        {
            get { return _rightBar; }
        }
    }
}
