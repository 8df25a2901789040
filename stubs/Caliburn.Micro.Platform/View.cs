// Stand-in for the WPF part of Caliburn.Micro (not served here): View.Model, which shows a model
// through its located view, e.g. in an ItemsControl's item template.
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// View.Model="{Binding}" on a ContentControl: its content is the model's located view, bound
    /// to the model.
    /// </summary>
    public static class View
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject element)
        {
            return element.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject element, object value)
        {
            element.SetValue(ModelProperty, value);
        }

        static void OnModelChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            UIElement view = e.NewValue == null ? null : ViewLocator.LocateForModel(e.NewValue);
            if (view != null)
                ViewModelBinder.Bind(e.NewValue, view, null);
            ((ContentControl)element).Content = view;
        }
    }
}
