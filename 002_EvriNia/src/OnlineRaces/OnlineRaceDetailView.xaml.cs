using System;
using System.Windows;
using System.Windows.Controls;
using alroVel.OnlineRace;
using EvriNia.Controls;

namespace EvriNia.OnlineRaces
{
    /// <summary>
    /// The pop-up of a race in the race list, hung below the clicked point.
    /// </summary>
    public partial class OnlineRaceDetailView : UserControl
    {
        public OnlineRaceDetailView(dravivioOnlineRace race, Point position)
        {
            InitializeComponent();
            Race = race;
            Margin = new Thickness(Math.Max(0, position.X - Width / 2), position.Y, 0, 0);
            this.BindModel(new OnlineRaceDetailViewModel(race));
        }

        public dravivioOnlineRace Race { get; private set; }
    }
}
