using System.Windows;

namespace EvriNia.Helper
{
    public static class UIHelper
    {
        public static Visibility BoolToVisibility(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A brush, geometry or other resource of the program by its key (App.xaml).
        /// </summary>
        public static T GetResource<T>(string key)
        {
            return (T)Application.Current.FindResource(key);
        }
    }
}
