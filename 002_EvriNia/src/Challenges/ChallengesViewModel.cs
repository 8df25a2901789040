using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using alroVel.Challenge;
using EvriNia.Main;

namespace EvriNia.Challenges
{
    /// <summary>
    /// The signed-in user's challenges with the user's progress; the one chosen shows its figures.
    /// </summary>
    public class ChallengesViewModel : ViewModelBase
    {
        private readonly dravivioChallengeManager _manager = IoC.Get<dravivioChallengeManager>();
        private readonly int _chosenId;
        private IList<dravivioChallenge> _challenges;
        private dravivioChallenge _challenge;

        /// <summary>
        /// Opens with the challenge of that id chosen (0: none).
        /// </summary>
        public ChallengesViewModel(int chosenId)
        {
            _chosenId = chosenId;
        }

        public IList<dravivioChallenge> Challenges
        {
            get { return _challenges; }
            private set
            {
                _challenges = value;
                NotifyOfPropertyChange("Challenges");
            }
        }

        /// <summary>
        /// The challenge whose figures are shown; null while none is chosen.
        /// </summary>
        public dravivioChallenge Challenge
        {
            get { return _challenge; }
            private set
            {
                _challenge = value;
                NotifyOfPropertyChange("Challenge");
            }
        }

        protected override async void DoLoad()
        {
            base.DoLoad();
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            IList<dravivioChallenge> challenges = await _manager.GetChallenges();
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            if (challenges == null)
            {
                NotificationError(Properties.Resources.errInternetTryAgain);
                return;
            }
            Challenge = challenges.FirstOrDefault(c => c.Id == _chosenId);
            Challenges = challenges;
        }

        public void Open(dravivioChallenge challenge)
        {
            Challenge = challenge;
        }
    }
}
