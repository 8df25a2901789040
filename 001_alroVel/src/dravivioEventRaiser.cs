using System;

namespace alroVel
{
    /// <summary>
    /// Base of the classes that raise their events through dravivioWeakEvent fields.
    /// </summary>
    public class dravivioEventRaiser
    {
        /// <summary>
        /// Raises the event with the given arguments; does nothing while nobody has subscribed
        /// (the field is still null).
        /// </summary>
        protected void CallEvent<TDel>(dravivioWeakEvent<TDel> weakEvent, params object[] args) where TDel : Delegate
        {
            weakEvent?.Invoke(args);
        }
    }
}
