using System.Windows;
using System.Windows.Controls;

namespace EvriNia.Controls
{
    /// <summary>
    /// Asks the user with a message and a choice of buttons.
    /// </summary>
    public class DialogService
    {
        /// <summary>
        /// The text of the button the user chose; null when the dialog was closed. The message is a
        /// text or an element.
        /// </summary>
        public string ShowMessageDialog(string[] buttons, object message, string title)
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(message as UIElement ?? new TextBlock { Text = (string)message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            StackPanel buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            panel.Children.Add(buttonPanel);
            InfoWindow window = new InfoWindow(panel, title);
            foreach (string text in buttons)
            {
                Button button = new Button { Content = text, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
                button.Click += (s, e) => window.CloseWithResult(text);
                buttonPanel.Children.Add(button);
            }
            window.ShowDialog();
            return (string)window.Result;
        }
    }
}
