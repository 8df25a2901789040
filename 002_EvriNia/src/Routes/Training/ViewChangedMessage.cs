/*
 * Reports a training view with the same mode, detail and display flags as a view request, plus a
 * CanPause flag fixed at construction.
 */
using EvriNia.Training;

namespace EvriNia.Routes.Training
{
    public class ViewChangedMessage : ViewMessageBase
    {
        public bool CanPause { get { return _canPause; } }

        readonly bool _canPause;
        public ViewChangedMessage(TrainingViewMode mode, DetailType detail, bool showMiniGraph,bool showElevation, bool canPause)
            : base(mode, detail, showMiniGraph,showElevation)
        {
            _canPause = canPause;
        }
    }
}
