using System.Windows;

namespace EvriNia.Main
{
    /// <summary>
    /// Asks the main window to show the element as its content.
    /// </summary>
    public class MainNavigateMessage
    {
        public FrameworkElement Content { get; private set; }

        public MainNavigateMessage(FrameworkElement content)
        {
            Content = content;
        }
    }
}
