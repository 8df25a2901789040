using System.Reflection;
using Caliburn.Micro;
using alroVel;

namespace EvriNia.Main
{
    /// <summary>
    /// Opens a screen for the id of what it shows; an id given as text (a notification's or a
    /// career task's value) that is no number is logged and shown as an error.
    /// </summary>
    public abstract class IdStarter
    {
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        protected readonly IEventAggregator _messenger = IoC.Get<IEventAggregator>();
        private readonly string _what;

        /// <param name="what">What the id is of, in the error: "Route".</param>
        protected IdStarter(string what)
        {
            _what = what;
        }

        public abstract void Start(int id);

        public void Start(string strId)
        {
            int id;
            if (!int.TryParse(strId, out id))
            {
                log.Error(_what + " id=" + strId);
                _messenger.PublishOnUIThread(NotificationMessage.Error(_what + " id=" + strId));
                return;
            }
            Start(id);
        }
    }
}
