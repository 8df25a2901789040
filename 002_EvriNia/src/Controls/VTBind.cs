using System.Windows;
using Caliburn.Micro;

namespace EvriNia.Controls
{
    /// <summary>
    /// Binds a view to its model with Caliburn's conventions, and gives the model back.
    /// </summary>
    public static class VTBind
    {
        public static void BindModel(this FrameworkElement view, object viewModel)
        {
            ViewModelBinder.Bind(viewModel, view, null);
        }

        public static T GetBindModel<T>(FrameworkElement view) where T : class
        {
            return view.DataContext as T;
        }
    }
}
