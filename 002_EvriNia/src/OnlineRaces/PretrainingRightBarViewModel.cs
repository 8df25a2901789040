/*
 * Right bar shown before an online race; its Start action publishes a StartOnlineRaceMessage on
 * the UI thread.
 */
using Caliburn.Micro;
using EvriNia.Training;

namespace EvriNia.OnlineRaces
{
    public class PretrainingRightBarViewModel : PretrainingRightBarViewModelBase
    {
        public PretrainingRightBarViewModel()
        {
        }

        public void Start() {
            _messenger.PublishOnUIThread(new StartOnlineRaceMessage());
        }
    }
}
