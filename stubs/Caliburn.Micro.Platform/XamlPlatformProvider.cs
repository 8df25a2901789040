// Stand-in for the WPF part of Caliburn.Micro (not served here): the dispatcher and view
// life-cycle hooks that Caliburn.Micro.Core asks of its platform.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Runs UI work on the dispatcher of the thread that created it and calls the view hooks of
    /// ViewAware when a view is loaded.
    /// </summary>
    public class XamlPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        public bool InDesignMode
        {
            // Always false, whereas Caliburn.Micro reads the WPF designer flag.
            get { return false; }
        }

        public bool PropertyChangeNotificationsOnUIThread
        {
            get { return true; }
        }

        public void BeginOnUIThread(Action action)
        {
            dispatcher.BeginInvoke(action);
        }

        public Task OnUIThreadAsync(Func<Task> action)
        {
            if (dispatcher.CheckAccess())
                return action();
            return dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public void OnUIThread(Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        public object GetFirstNonGeneratedView(object view)
        {
            return view;
        }

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            FrameworkElement element = view as FrameworkElement;
            if (element == null)
                return;
            if (element.IsLoaded)
            {
                handler(element);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            FrameworkElement element = view as FrameworkElement;
            if (element == null)
                return;
            EventHandler updated = null;
            updated = (s, e) =>
            {
                element.LayoutUpdated -= updated;
                handler(element);
            };
            element.LayoutUpdated += updated;
        }

        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            // Ignores viewModel, dialogResult and the token, whereas Caliburn.Micro closes through
            // the model's parent conductor when it has one and sets the window's DialogResult when
            // one is given.
            return token =>
            {
                foreach (object view in views)
                {
                    Window window = view as Window ?? Window.GetWindow(view as DependencyObject);
                    if (window != null)
                    {
                        window.Close();
                        break;
                    }
                }
                return Task.CompletedTask;
            };
        }
    }
}
