using System.Windows;
using Caliburn.Micro;

namespace EvriNia.Main
{
    /// <summary>
    /// Shows again the content of the main window that was shown before.
    /// </summary>
    public class GoBackAction
    {
        public GoBackAction(object goBackContent)
        {
            GoBackContent = goBackContent;
        }

        public object GoBackContent { get; private set; }

        public void GoBack()
        {
            IoC.Get<IEventAggregator>().PublishOnUIThread(new MainNavigateMessage((FrameworkElement)GoBackContent));
        }
    }
}
