using System.IO;
using alroVel;

namespace EvriNia.Properties
{
    /// <summary>
    /// Settings of the program's installation, not of the user.
    /// </summary>
    public static class SydenorIni
    {
        /// <summary>
        /// The AR viewer's program, relative to the program's folder (".exe" is added on Windows).
        /// </summary>
        public static string ARExe
        {
            get { return Path.Combine("ARViewer", "ARViewer"); }
        }

        /// <summary>
        /// The AR viewer's log, in the program's data folder.
        /// </summary>
        public static string ARLogFile
        {
            get { return Path.Combine(dravivioApplicationBackendConfig.DataDir.FullName, "ARViewer.log"); }
        }

        /// <summary>
        /// The AR viewer runs its route test instead of a ride.
        /// </summary>
        public static bool ARRouteTest
        {
            get { return false; }
        }
    }
}
