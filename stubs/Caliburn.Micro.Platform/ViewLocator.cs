// Stand-in for the WPF part of Caliburn.Micro (not served here): finds the view of a view model
// by name, X.YViewModel -> X.YView.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        /// <summary>
        /// The view type of a view model type, in the same assembly: "ViewModel" at the end of the
        /// name becomes "View", another name gets "View"; null where there is none.
        /// </summary>
        public static Type LocateTypeForModelType(Type modelType)
        {
            string name = modelType.FullName;
            return modelType.Assembly.GetType(name.EndsWith("ViewModel") ? name.Substring(0, name.Length - "Model".Length) : name + "View");
        }

        /// <summary>
        /// A new view for the model; a placeholder text where the model has no view.
        /// </summary>
        public static UIElement LocateForModel(object model)
        {
            Type viewType = LocateTypeForModelType(model.GetType());
            if (viewType == null)
                return new TextBlock { Text = "Cannot find view for " + model.GetType() };
            return (UIElement)Activator.CreateInstance(viewType);
        }
    }
}
