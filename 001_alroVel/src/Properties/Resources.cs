using System.Resources;

namespace alroVel.Properties
{
    /// <summary>
    /// The library's texts, read from Resources.resx.
    /// </summary>
    public static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("alroVel.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Shown during the FTP test's measuring segment.
        /// </summary>
        public static string FtpTestInstruction
        {
            get { return resourceManager.GetString("FtpTestInstruction"); }
        }
    }
}
