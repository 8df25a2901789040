/*
 * Carries the activity for a detail page, and refuses to be built without one.
 */
using alroVel.Activity;
using System;

namespace EvriNia.Activities.Detail
{
    public class SetActivityMessage
    {
        private readonly dravivioActivity _activity;
        public dravivioActivity Activity { get { return _activity; } }

        public SetActivityMessage(dravivioActivity activity)
        {
            // Rejecting null here means a handler can read Activity without checking it.
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            } //if we dont have activity? error

            _activity = activity;
        }
    }
}
