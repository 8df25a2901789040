// Stand-in for the WPF part of Caliburn.Micro (not served here): binds a view to its view model
// with the x:Name conventions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class ViewModelBinder
    {
        /// <summary>
        /// Sets the view's DataContext and joins its named elements to the model: a method runs on
        /// the Click of a Button or MenuItem; a property fills a ContentControl (a model gets its
        /// located view), an ItemsControl's ItemsSource, a TextBox's or TextBlock's Text or a
        /// toggle's IsChecked. Then the model learns its view.
        /// </summary>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            FrameworkElement element = view as FrameworkElement;
            if (element != null)
            {
                element.DataContext = viewModel;
                foreach (FrameworkElement named in GetNamedElements(element))
                    ApplyConvention(viewModel, named);
            }
            (viewModel as IViewAware)?.AttachView(view, context);
        }

        static IEnumerable<FrameworkElement> GetNamedElements(FrameworkElement root)
        {
            Stack<object> stack = new Stack<object>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                object current = stack.Pop();
                FrameworkElement element = current as FrameworkElement;
                if (element != null && element != root && !string.IsNullOrEmpty(element.Name))
                    yield return element;
                if (current is DependencyObject dependencyObject)
                {
                    // A UserControl inside the view has its own names, model and conventions.
                    foreach (object child in LogicalTreeHelper.GetChildren(dependencyObject))
                        if (!(child is UserControl))
                            stack.Push(child);
                }
            }
        }

        static void ApplyConvention(object viewModel, FrameworkElement element)
        {
            Type modelType = viewModel.GetType();
            string name = element.Name;

            MethodInfo method = modelType.GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method != null)
            {
                if (element is MenuItem menuItem)
                    menuItem.Click += (s, e) => method.Invoke(viewModel, null);
                else if (element is ButtonBase button)
                    button.Click += (s, e) => method.Invoke(viewModel, null);
                return;
            }

            if (modelType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance) == null)
                return;

            if (element is ToggleButton)
                BindingOperations.SetBinding(element, ToggleButton.IsCheckedProperty, new Binding(name) { Mode = BindingMode.TwoWay });
            else if (element is ContentControl && !(element is ButtonBase))
                BindingOperations.SetBinding(element, ContentControl.ContentProperty, new Binding(name) { Converter = ModelToViewConverter.Instance });
            else if (element is ItemsControl)
                BindingOperations.SetBinding(element, ItemsControl.ItemsSourceProperty, new Binding(name));
            else if (element is TextBox)
                BindingOperations.SetBinding(element, TextBox.TextProperty, new Binding(name) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            else if (element is TextBlock)
                BindingOperations.SetBinding(element, TextBlock.TextProperty, new Binding(name));
        }

        /// <summary>
        /// Shows an element as it is and a view model through its located, bound view.
        /// </summary>
        class ModelToViewConverter : IValueConverter
        {
            public static readonly ModelToViewConverter Instance = new ModelToViewConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null || value is UIElement || value is string || value.GetType().IsPrimitive)
                    return value;
                UIElement view = ViewLocator.LocateForModel(value);
                Bind(value, view, null);
                return view;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
