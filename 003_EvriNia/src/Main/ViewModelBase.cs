using System;
using System.Windows;
using Caliburn.Micro;

namespace EvriNia.Main
{
    /// <summary>
    /// A view model whose DoLoad and DoUnload run each time its view is loaded and unloaded, with
    /// the messenger and the notifications of the main window.
    /// </summary>
    public abstract class ViewModelBase : ViewAware
    {
        protected readonly IEventAggregator _messenger = IoC.Get<IEventAggregator>();

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);

            FrameworkElement element = view as FrameworkElement;
            if (element == null)
                return;
            element.Loaded += View_Loaded;
            element.Unloaded += View_Unloaded;
            if (element.IsLoaded)
                DoLoad();
        }

        private void View_Loaded(object sender, EventArgs e)
        {
            DoLoad();
        }

        private void View_Unloaded(object sender, EventArgs e)
        {
            DoUnload();
        }

        protected virtual void DoLoad()
        {
        }

        protected virtual void DoUnload()
        {
        }

        protected void NotificationError(string text)
        {
            _messenger.PublishOnUIThread(NotificationMessage.Error(text, this));
        }

        protected void NotificationWarn(string text)
        {
            _messenger.PublishOnUIThread(NotificationMessage.Warn(text, this));
        }

        /// <summary>
        /// Hides the text this view model has shown, not another's.
        /// </summary>
        protected void NotificationHide()
        {
            _messenger.PublishOnUIThread(NotificationMessage.Hide(this, true));
        }
    }
}
