namespace EvriNia.Settings
{
    /// <summary>
    /// The program's version, as the settings show it and the AR viewer is told.
    /// </summary>
    public class AboutViewModel
    {
        public string Version
        {
            get { return VersionToHuman(alroVel.AssemblyInfoHelper.GetInformationalVersion()); }
        }

        /// <summary>
        /// The informational version without its build metadata: "1.2.3+abc…" gives "1.2.3".
        /// </summary>
        public static string VersionToHuman(string version)
        {
            return version?.Split('+')[0];
        }
    }
}
