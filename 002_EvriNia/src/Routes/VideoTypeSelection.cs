namespace EvriNia.Routes
{
    /// <summary>
    /// The video a route ride plays.
    /// </summary>
    public enum VideoTypeSelection
    {
        None,
        Stream,
        StreamHd,
        /// <summary>
        /// The route's video downloaded to this computer.
        /// </summary>
        Local
    }

    public static class VideoTypeSelectionExtensions
    {
        public static bool IsSelected(this VideoTypeSelection selection)
        {
            return selection != VideoTypeSelection.None;
        }

        public static bool IsHd(this VideoTypeSelection selection)
        {
            return selection == VideoTypeSelection.StreamHd;
        }

        public static bool IsLocal(this VideoTypeSelection selection)
        {
            return selection == VideoTypeSelection.Local;
        }
    }
}
