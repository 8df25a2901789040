using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace EvriNia.Helper
{
    /// <summary>
    /// Web pages of the backend (ServerUrl setting), opened in the user's browser.
    /// </summary>
    public static class OpenUriHelper
    {
        public static void Open(string url)
        {
            StartProcessHelper.Start(new Process { StartInfo = new ProcessStartInfo(url) { UseShellExecute = true } });
        }

        private static string GenerateUrl(string path, string userName)
        {
            return Properties.Settings.Default.ServerUrl.TrimEnd('/') + path + "?user=" + Uri.EscapeDataString(userName ?? "");
        }

        public static string GenerateUrlForOnlineRaceDetail(string userName, int raceId)
        {
            return GenerateUrl("/races/" + raceId, userName);
        }

        public static string GenerateUrlForCreateOnlineRace(string userName)
        {
            return GenerateUrl("/races/create", userName);
        }

        public static string GenerateUrlForFriendsManagement(string userName)
        {
            return GenerateUrl("/friends", userName);
        }

        /// <summary>
        /// The hash a race keeps of its password: SHA-256 of the UTF-8 text, in lowercase hex.
        /// </summary>
        public static string GetPasswordControlHash(string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password))).ToLowerInvariant();
        }
    }
}
