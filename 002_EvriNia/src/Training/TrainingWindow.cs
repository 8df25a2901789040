/*
 * Builds a ride's window from its menu and view, placed on the given display or else owned by the
 * main window, and shows it maximized: CreateWindow comes first, then ShowWindow.
 */
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;

namespace EvriNia.Training
{
    /// <summary>
    /// The window of a ride: the ride's menu above the ride's view, on the display it is given,
    /// full screen.
    /// </summary>
    public class TrainingWindow : Window
    {
        public static TrainingWindow CreateWindow(string title, FrameworkElement view, TrainingMenuView menuView, Forms.Screen screen)
        {
            DockPanel panel = new DockPanel();
            // The menu docks at the top; the view, the panel's last child, fills what is left.
            DockPanel.SetDock(menuView, Dock.Top);
            panel.Children.Add(menuView);
            panel.Children.Add(view);
            TrainingWindow window = new TrainingWindow { Title = title, Content = panel, DataContext = view.DataContext };
            if (screen != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = screen.WorkingArea.Left;
                window.Top = screen.WorkingArea.Top;
            }
            else
                window.Owner = Application.Current.MainWindow;
            return window;
        }

        public void ShowWindow()
        {
            Show();
            // Maximized only after Show, so the window fills the display it was placed on.
            WindowState = WindowState.Maximized;
        }
    }
}
