using System.Windows.Controls;

namespace EvriNia.Controls.Video
{
    public static class VideoHelper
    {
        /// <summary>
        /// Turns the video's sound off or on; nothing before the view has given its player.
        /// </summary>
        public static void Mute(MediaElement element, bool mute)
        {
            if (element != null)
                element.IsMuted = mute;
        }
    }
}
