/*
 * Code-behind for a race list control that shows at most one detail popup over its items. A single
 * click on an item opens an OnlineRaceDetailView under that item's bottom centre, or closes it if
 * that race's popup is already open. A double click closes any popup and asks the parent's list
 * view model to start the race. A flag set by the double click makes the next click handler do
 * nothing once. Changing the DataContext closes the popup.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using alroVel;
using alroVel.OnlineRace;

namespace EvriNia.OnlineRaces
{
    /// <summary>
    /// Interaction logic for OnlineRaceListBox.xaml
    /// </summary>
    public partial class OnlineRaceListBox : UserControl
    {
        private readonly alroVel.User.dravivioUser _user;
        /// <summary>
        /// The last MouseDown was a double-click's second; its MouseUp opens no popup.
        /// </summary>
        private bool _doubleClicked;
        public alroVel.User.dravivioUser.dravivioUserUnitSystem UnitSystem
        {
            // Falls back to Metric when there is no user, as in the designer.
            get { return (_user != null ? _user.UnitSystem : alroVel.User.dravivioUser.dravivioUserUnitSystem.Metric); }
        }

        public OnlineRaceListBox()
        {
            // In design mode the IoC lookup is skipped and _user stays null.
            _user = DesignerProperties.GetIsInDesignMode(this) ? null : IoC.Get<dravivioApplicationBackend>().LoggedUser;
            InitializeComponent();
        }

        private void thisUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CloseDetail();
        }

        private void Item_MouseClick(object sender, RoutedEventArgs e)
        {
            if (_doubleClicked)
            {
                _doubleClicked = false;
                return;
            }

            var item = (FrameworkElement)sender;

            var race = item.DataContext as dravivioOnlineRace;
            if (race == null)
                return;

            if (IsDetailOpened(race))
            {
                CloseDetail();
                return;
            }

            // Uses the item's bottom centre; an item 200 wide and 40 high gives (100, 40), which
            // is then mapped into this control's coordinates.
            var locationInControl = item.TranslatePoint(
                new Point(item.ActualWidth / 2d, item.ActualHeight),
                thisUC);

            OpenDetail(locationInControl, race);
        }

        private void Item_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Ignores single presses, so only a true second click starts a race.
            if (e.ClickCount < 2)
                return;

            var item = (FrameworkElement)sender;

            var race = item.DataContext as dravivioOnlineRace;
            if (race == null)
                return;

            CloseDetail();

            _doubleClicked = true;

            // The parent element's DataContext must be a list view model; otherwise nothing
            // starts. StartRace applies its own status and rider checks.
            var viewmodel = ((FrameworkElement)Parent).DataContext as OnlineRaceListViewModelBase;
            if (viewmodel == null)
                return;

            viewmodel.StartRace(race, _user);
        }

        public bool IsDetailOpened(dravivioOnlineRace race)
        {
            // Matches by reference to the race object shown in each popup.
            return gPanel.Children.OfType<OnlineRaceDetailView>().Any(a => a.Race == race);
        }

        private void OpenDetail(Point position, dravivioOnlineRace race)
        {
            CloseDetail();

            // Converts from this control's coordinates into gPanel's, where the popup is placed.
            position = TranslatePoint(position, gPanel);
            gPanel.Children.Add(new OnlineRaceDetailView(race, position));
        }

        private void CloseDetail()
        {
            // Walks backwards so that RemoveAt doesn't shift indexes not yet visited; only detail
            // popups are removed and other children stay.
            for (int i = gPanel.Children.Count - 1; i >= 0; i--)
            {
                var panel = gPanel.Children[i] as OnlineRaceDetailView;
                if (panel == null)
                    continue;
                gPanel.Children.RemoveAt(i);
            }
        }
    }
}
