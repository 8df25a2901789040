// Stand-in for the WPF part of Caliburn.Micro (not served here): Bind.Model, which binds a view
// made in XAML to its model.
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Bind.Model="{Binding}": the element is bound to the model as ViewModelBinder binds a located
    /// view (the x:Name conventions, and the model learns its view).
    /// </summary>
    public static class Bind
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(Bind), new PropertyMetadata(null, OnModelChanged));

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
            if (e.NewValue != null)
                ViewModelBinder.Bind(e.NewValue, element, null);
        }
    }
}
