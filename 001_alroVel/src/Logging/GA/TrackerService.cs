using System;
using System.Reflection;

namespace alroVel.Logging.GA
{
    /// <summary>
    /// Counts the use of the program's features. The analytics service is outside the program and
    /// not here: each hit is written to the log.
    /// </summary>
    public class TrackerService
    {
        private static readonly log4net.ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        public void TrackEventFeatureHit(Type screen, string feature)
        {
            log.Info("Feature hit: " + screen.Name + " " + feature);
        }
    }
}
