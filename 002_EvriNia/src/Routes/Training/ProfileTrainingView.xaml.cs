using System.Collections.Generic;
using alroVel.Training.NetRace;
using alroVel.Training.Profile;
using EvriNia.Controls;
using EvriNia.OnlineRaces;
using EvriNia.Routes.GoogleMapsComponent;
using System.Windows.Controls;

namespace EvriNia.Routes.Training
{
    /// <summary>
    /// The ride of a local rider along a route, with the map of the route.
    /// </summary>
    public partial class ProfileTrainingView : UserControl
    {
        /// <param name="pauseEnabled">The rider may pause the ride.</param>
        /// <param name="showRemaining">The distance left shows.</param>
        /// <param name="multiScreen">The ride has windows on several displays.</param>
        /// <param name="screenMembers">The other riders on this window's display.</param>
        public ProfileTrainingView(dravivioTrainingProfileLocalUser member, VideoTypeSelection video, bool pauseEnabled, bool showRemaining, bool multiScreen,
            List<dravivioTrainingProfileLocalUser> screenMembers = null)
        {
            InitializeComponent();
            GoogleMaps map = new GoogleMaps(member.ProfileTraining.Route);
            MapHost.Content = map;
            ProfileTrainingViewModel viewModel = member.ProfileTraining is dravivioTrainingNetRace ? new OnlineRaceTrainingViewModel(member, map, video.IsSelected())
                : new ProfileTrainingViewModel(member, map, video.IsSelected(), showRemaining, multiScreen || screenMembers?.Count > 0, screenMembers);
            viewModel.PauseEnabled = pauseEnabled;
            viewModel.VideoTypeSelection = video;
            viewModel.VideoPlayer = videoPlayer;
            this.BindModel(viewModel);
        }
    }
}
