using System;
using System.Configuration;
using System.Reflection;
using alroVel;

namespace EvriNia.Properties
{
    public static class SettingsExtensions
    {
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        /// <summary>
        /// Saves the settings; a failure is only logged, as the settings stay in force until the end.
        /// </summary>
        public static void SaveQuietly(this ApplicationSettingsBase settings)
        {
            try
            {
                settings.Save();
            }
            catch (Exception e)
            {
                log.Error("Saving the settings failed.", e);
            }
        }
    }
}
