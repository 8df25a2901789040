/*
 * Opens the online races screen, opened on its scheduled argument, from a race id given as a
 * number or a string. A string that is not an integer is logged and shown as an error notification
 * instead of navigating.
 */
using log4net;
using System.Reflection;
using EvriNia.Main;
using Caliburn.Micro;
using alroVel.Challenge;
using EvriNia.Helper;

namespace EvriNia.OnlineRaces
{

    public class OnlineRaceDetailStarter
    {
        static ILog log = alroVel.dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        private readonly IEventAggregator _messenger;

        private dravivioChallengeManager _manager;

        public OnlineRaceDetailStarter()
        {
            _messenger = IoC.Get<IEventAggregator>();
            _manager = IoC.Get<dravivioChallengeManager>();
        }

        public void Start(int id)
        {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new OnlineRacesView("scheduled")));
        }

        public void Start(string strId)
        {
            int id;
            // Non-numeric input, null and empty included, fails TryParse and never reaches
            // navigation.
            if (!int.TryParse(strId, out id))
            {
                NotifyError("OnlineRace id="+strId);
                return;
            }
            Start(id);
        }

        void NotifyError(string err)
        {
            log.Error(err);
            _messenger.PublishOnUIThread(NotificationMessage.Error(err));
        }

    } // class
} // namespace
