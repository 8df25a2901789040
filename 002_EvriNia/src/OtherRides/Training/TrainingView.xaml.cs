/*
 * Keeps a video slider and the player's position in step in both directions, and hands the player
 * to the view model, whose DataContext must already be a TrainingViewModel at construction. Two
 * flags stop a feedback loop: a slider move caused by playback is not sent back as a seek, and a
 * seek caused by the slider does not move the slider again.
 */
using System;
using System.Windows;
using EvriNia.Controls.Video;
using EvriNia.Training;

namespace EvriNia.OtherRides.Training
{
    /// <summary>
    /// Interakční logika pro TrainingView.xaml
    /// </summary>
    public partial class TrainingView : TrainingBase
    {
        private bool sliderDrag;
        private bool sliderMediaChange;

        public TrainingView()
        {
            InitializeComponent();
            // event pro sledovani zmeny pozice videa a posouvani slideru
            videoPlayer.MediaUriPlayer.MediaPositionChanged += MediaUriPlayer_MediaPositionChanged;
            videoPlayerSlider.ValueChanged += VideoPlayerSlider_ValueChanged;
            (DataContext as TrainingViewModel).VideoPlayer = videoPlayer;
        }

        private void MediaUriPlayer_MediaPositionChanged(object sender, EventArgs e)
        {
            if (sliderDrag)
                return;
            Dispatcher.BeginInvoke(new Action(ChangeSlideValue));
        }
        private void ChangeSlideValue()
        {
            if (sliderDrag)
                return;

            sliderMediaChange = true;
            // Position over duration gives a 0 to 1 fraction scaled to the slider's maximum. For
            // example, 30 of 120 with a maximum of 100 sets the slider to 25.
            var rate = (double)videoPlayer.MediaPosition / videoPlayer.MediaDuration;
            videoPlayerSlider.Value = videoPlayerSlider.Maximum * rate;
            sliderMediaChange = false;
        }

        private void ChangeMediaPosition()
        {
            if (sliderMediaChange)
                return;

            sliderDrag = true;
            // The inverse mapping: a slider value of 25 of 100 with a duration of 120 seeks to 30.
            var rate = videoPlayerSlider.Value / videoPlayerSlider.Maximum;
            videoPlayer.MediaPosition = (long) (videoPlayer.MediaDuration * rate);
            sliderDrag = false;
        }

        private void VideoPlayerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sliderMediaChange)
                return;
            Dispatcher.BeginInvoke(new Action(ChangeMediaPosition));
        }
    } // class
} // namespace
