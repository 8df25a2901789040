using Caliburn.Micro;
using EvriNia.Main;

namespace EvriNia
{
    /// <summary>
    /// A view model that receives its messages while its view is loaded: it is subscribed, and
    /// DoSubscribe has run, before a subclass's DoLoad goes on after base.DoLoad().
    /// </summary>
    public abstract class SubscribedViewModelBase : ViewModelBase
    {
        protected override void DoLoad()
        {
            _messenger.SubscribeOnUIThread(this);
            DoSubscribe();
            base.DoLoad();
        }

        /// <summary>
        /// Runs once the view model is subscribed, e.g. to ask for its content.
        /// </summary>
        protected virtual void DoSubscribe()
        {
        }

        protected override void DoUnload()
        {
            _messenger.Unsubscribe(this);
            base.DoUnload();
        }
    }
}
