using System.Reflection;
using Caliburn.Micro;
using EvriNia.Main;

namespace EvriNia.Challenges
{
    /// <summary>
    /// Shows one challenge (a notification's value): the challenges with it chosen.
    /// </summary>
    public class ChallengeDetailStarter
    {
        static ILog log = alroVel.dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        private readonly IEventAggregator _messenger = IoC.Get<IEventAggregator>();

        public void Start(int id)
        {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new ChallengesView(id)));
        }

        public void Start(string strId)
        {
            int id;
            // A non-numeric id is logged and shown as an error.
            if (!int.TryParse(strId, out id))
            {
                log.Error("Challenge id=" + strId);
                _messenger.PublishOnUIThread(NotificationMessage.Error("Challenge id=" + strId));
                return;
            }
            Start(id);
        }
    }
}
