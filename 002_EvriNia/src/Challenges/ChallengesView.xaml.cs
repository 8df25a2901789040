using System.Windows.Controls;
using EvriNia.Controls;

namespace EvriNia.Challenges
{
    /// <summary>
    /// Bound to ChallengesViewModel.
    /// </summary>
    public partial class ChallengesView : UserControl
    {
        public ChallengesView() : this(0)
        {
        }

        /// <summary>
        /// With the challenge of that id chosen (0: none).
        /// </summary>
        public ChallengesView(int challengeId)
        {
            InitializeComponent();
            this.BindModel(new ChallengesViewModel(challengeId));
        }
    }
}
