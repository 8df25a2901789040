using Caliburn.Micro;
using EvriNia.Properties;

namespace EvriNia.OtherRides.Training
{
    /// <summary>
    /// The free ride's settings while it runs: the video on or off, the slope or the power held
    /// (FreeRideSettings, saved); the ride follows their changes.
    /// </summary>
    public class SettingsViewModel : PropertyChangedBase
    {
        private readonly TrainingViewModel _training;
        private bool _showVideo;

        public SettingsViewModel(TrainingViewModel training)
        {
            _training = training;
        }

        public bool ShowVideo
        {
            get { return _showVideo; }
            set
            {
                _showVideo = value;
                NotifyOfPropertyChange("ShowVideo");
            }
        }

        public bool HasVideo
        {
            get { return _training.HasVideo; }
        }

        public bool CanSlopeMode
        {
            get { return _training.CanSlopeMode; }
        }

        public bool SlopeMode
        {
            get { return FreeRideSettings.Default.SlopeMode; }
            set
            {
                FreeRideSettings.Default.SlopeMode = value;
                FreeRideSettings.Default.SaveQuietly();
                NotifyOfPropertyChange("SlopeMode");
            }
        }

        public void Close()
        {
            _training.Settings = null;
        }
    }
}
