using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace EvriNia.Controls.Video
{
    /// <summary>
    /// The ride's video: a MediaElement that the ride plays and pauses (Play, Pause); it tells of
    /// its position every half second while the video is open, in ticks of 100 ns as
    /// MediaPosition and MediaDuration give it.
    /// </summary>
    public class TrainingSimpleVideoElement : MediaElement
    {
        private readonly DispatcherTimer positionTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };

        public TrainingSimpleVideoElement()
        {
            LoadedBehavior = MediaState.Manual;
            ScrubbingEnabled = true;
            positionTimer.Tick += PositionTimer_Tick;
            Loaded += (s, e) => positionTimer.Start();
            Unloaded += (s, e) => positionTimer.Stop();
        }

        /// <summary>
        /// The element plays the video itself.
        /// </summary>
        public TrainingSimpleVideoElement MediaUriPlayer
        {
            get { return this; }
        }

        /// <summary>
        /// Raised on the UI thread, only while the video's length is known.
        /// </summary>
        public event EventHandler MediaPositionChanged;

        /// <summary>
        /// Setting it seeks.
        /// </summary>
        public long MediaPosition
        {
            get { return Position.Ticks; }
            set { Position = TimeSpan.FromTicks(value); }
        }

        /// <summary>
        /// 0 until the video is open.
        /// </summary>
        public long MediaDuration
        {
            get { return NaturalDuration.HasTimeSpan ? NaturalDuration.TimeSpan.Ticks : 0; }
        }

        private void PositionTimer_Tick(object sender, EventArgs e)
        {
            if (MediaDuration > 0)
                MediaPositionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
