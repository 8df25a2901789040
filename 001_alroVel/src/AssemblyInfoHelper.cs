using System.IO;
using System.Reflection;

namespace alroVel
{
    /// <summary>
    /// Facts of the program's assembly (the entry assembly).
    /// </summary>
    public static class AssemblyInfoHelper
    {
        private static Assembly Assembly => Assembly.GetEntryAssembly() ?? typeof(AssemblyInfoHelper).Assembly;

        public static string GetInformationalVersion()
        {
            return Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        }

        /// <summary>
        /// The path taken from the folder that holds the assembly.
        /// </summary>
        public static string GetPathRelativeToAssembly(string path)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.Location), path);
        }
    }
}
