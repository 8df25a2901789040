using System.Windows.Controls;

namespace EvriNia.Training
{
    /// <summary>
    /// Bound to PretrainingChecker: says when the route needs a subscription the rider hasn't.
    /// </summary>
    public partial class PretrainingCheckerView : UserControl
    {
        public PretrainingCheckerView()
        {
            InitializeComponent();
        }
    }
}
