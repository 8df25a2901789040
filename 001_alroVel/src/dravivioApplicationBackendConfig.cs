using System.IO;

namespace alroVel
{
    /// <summary>
    /// Settings the program sets at its start, before the core uses them.
    /// </summary>
    public static class dravivioApplicationBackendConfig
    {
        /// <summary>
        /// Folder of the program's data (in the user's local application data).
        /// </summary>
        public static DirectoryInfo DataDir { get; set; }

        /// <summary>
        /// Version of the program, sent in the User-Agent.
        /// </summary>
        public static string AppVersion { get; set; }

        /// <summary>
        /// Address of the backend, e.g. "http://127.0.0.1:5080"; the API operations append their paths.
        /// </summary>
        public static string ServerUrl { get; set; }
    }
}
