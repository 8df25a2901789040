/*
 * Logs a process's file name, then starts it.
 */
using System.Diagnostics;
using System.Reflection;
using alroVel;

namespace EvriNia.Helper
{
    public static class StartProcessHelper
    {
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        public static void Start(Process process)
        {
            // Logged first, so the line stays even when Start throws.
            log.Info("Starting " + process.StartInfo.FileName);
            process.Start();
        }
    }
}
