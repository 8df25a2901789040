namespace EvriNia.Routes.Training
{
    /// <summary>
    /// Get request for Training View -> which view I am currently in ?
    /// </summary>
    public class GetViewMessage
    {
        /// <summary>
        /// Carries no data; the message type alone asks which view is current.
        /// </summary>
        public GetViewMessage()
        {
        }
    }
}
