/*
 * Asks for a training view, handing the mode, the detail and both display flags unchanged to the
 * base.
 */
using EvriNia.Training;

namespace EvriNia.Routes.Training
{
    public class SetViewMessage : ViewMessageBase
    {
        public SetViewMessage(TrainingViewMode mode, DetailType detail, bool showMiniGraph,bool showElevation)
            : base(mode, detail, showMiniGraph, showElevation)
        {
        }
    }
}
