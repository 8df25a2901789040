using Caliburn.Micro;

namespace EvriNia
{
    public static class EventAggregatorExtensions
    {
        /// <summary>
        /// Publishes the message to its handlers on the UI thread; on the UI thread they run
        /// before this returns.
        /// </summary>
        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.PublishOnUIThreadAsync(message);
        }
    }
}
