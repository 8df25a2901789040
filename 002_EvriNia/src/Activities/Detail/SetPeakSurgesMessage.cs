/*
 * Carries one activity to whichever view handles peak surges.
 */
using alroVel.Activity;

namespace EvriNia.Activities.Detail
{
    public class SetPeakSurgesMessage
    {
        public dravivioActivity Activity { get; private set; }

        public SetPeakSurgesMessage(dravivioActivity activity)
        {
            Activity = activity;
        }
    }
}
