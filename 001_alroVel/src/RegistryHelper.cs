/*
 * Reads registry values without throwing, logging any failure and returning null; string reads
 * under HKEY_LOCAL_MACHINE fall back to a caller default.
 */
using System;
using Microsoft.Win32;

namespace alroVel
{
    public static class RegistryHelper
    {
        private static readonly log4net.ILog log = dravivioLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

        public static object GetValueSilently(RegistryKey regKey, string path, string key)
        {
            try
            {
                // A missing subkey yields null, so null is returned rather than thrown.
                using (var args = regKey.OpenSubKey(path))
                    return args?.GetValue(key);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Error getting registry key: {0}\\{1} {2}", regKey.Name, path, key), ex);
                return null;
            }
        }

        public static string HKLM_GetString(string path, string key, string def = null)
        {
            var result = GetValueSilently(Registry.LocalMachine, path, key)?.ToString();
            // Empty text counts as missing, so it also yields def.
            if (string.IsNullOrEmpty(result)) return def;
            return result;
        }
    }
}
