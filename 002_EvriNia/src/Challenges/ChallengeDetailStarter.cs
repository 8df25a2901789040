using Caliburn.Micro;
using EvriNia.Main;

namespace EvriNia.Challenges
{
    /// <summary>
    /// Shows one challenge (a notification's value): the challenges with it chosen.
    /// </summary>
    public class ChallengeDetailStarter : IdStarter
    {
        public ChallengeDetailStarter() : base("Challenge")
        {
        }

        public override void Start(int id)
        {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new ChallengesView(id)));
        }
    }
}
