/*
 * Shows which device requirements an online race sets, using a flag filter taken from the
 * DataContext. On each DataContext change, three indicator controls are shown or hidden from the
 * filter's flags.
 */
using System.Windows;
using System.Windows.Controls;
using alroVel.OnlineRace;
using EvriNia.Helper;

namespace EvriNia.OnlineRaces
{
    /// <summary>
    /// Interakční logika pro DeviceFilterControl.xaml
    /// </summary>
    public partial class DeviceFilterControl : UserControl
    {
        public DeviceFilterControl()
        {
            InitializeComponent();
            DataContextChanged += DeviceFilterControl_DataContextChanged;
        }

        dravivioOnlineRaceDeviceFilter DeviceFilter
        {
            get {
                // Any DataContext that is not a filter, null included, is treated as None.
                return (DataContext is dravivioOnlineRaceDeviceFilter) ? ((dravivioOnlineRaceDeviceFilter)DataContext) : dravivioOnlineRaceDeviceFilter.None;
            }
        }

        private void DeviceFilterControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            var filter = DeviceFilter;
            ControlAllTrainers.Visibility = UIHelper.BoolToVisibility(filter.HasFlag(dravivioOnlineRaceDeviceFilter.AllTrainers));
            // The no-power and no-speed indicators are inverted: they show when the flag is
            // absent, so a filter with neither flag shows both.
            ControlNoPower.Visibility = UIHelper.BoolToVisibility(!filter.HasFlag(dravivioOnlineRaceDeviceFilter.HasPower));
            ControlNoSpeed.Visibility = UIHelper.BoolToVisibility(!filter.HasFlag(dravivioOnlineRaceDeviceFilter.HasSpeed));
        }

    } // class
} // namespace
