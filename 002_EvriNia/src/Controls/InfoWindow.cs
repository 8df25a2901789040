using System.Windows;
using System.Windows.Controls;
using EvriNia.Main;

namespace EvriNia.Controls
{
    /// <summary>
    /// A dialog window over the main window that shows a view, with the scroll bars the view
    /// chooses, until the view closes it with its result.
    /// </summary>
    public class InfoWindow : Window, IInfoWindow
    {
        public InfoWindow(FrameworkElement view, string title)
        {
            Title = title;
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            ScrollBarConfig config = (view as IHasScrollBarConfig)?.ScrollBarConfig;
            Content = new ScrollViewer
            {
                Content = view,
                HorizontalScrollBarVisibility = config == null || config.HorizontalScrollBar ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = config == null || config.VerticalScrollBar ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled
            };
        }

        /// <summary>
        /// Null when the window was closed without a result.
        /// </summary>
        public object Result { get; private set; }

        public void CloseWithResult(object result)
        {
            Result = result;
            DialogResult = true;
        }
    }
}
