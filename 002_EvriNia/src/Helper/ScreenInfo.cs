using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace EvriNia.Helper
{
    /// <summary>
    /// A display of this computer that a ride's window or the AR viewer is shown on.
    /// </summary>
    public class ScreenInfo
    {
        public ScreenInfo(Screen screen)
        {
            Screen = screen;
        }

        public Screen Screen { get; private set; }

        /// <summary>
        /// The display's number for the AR viewer (its -adapter): its place among the displays.
        /// </summary>
        public int UnityNumber
        {
            get { return Array.IndexOf(Screen.AllScreens, Screen); }
        }

        /// <summary>
        /// The display the main window is on.
        /// </summary>
        public static ScreenInfo Selected
        {
            get { return new ScreenInfo(Screen.FromHandle(new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle)); }
        }

        public override bool Equals(object obj)
        {
            return obj is ScreenInfo other && other.Screen.Equals(Screen);
        }

        public override int GetHashCode()
        {
            return Screen.GetHashCode();
        }
    }
}
