using System;
using System.Globalization;

namespace EvriNia.Helper
{
    public static class CultureHelper
    {
        /// <summary>
        /// The languages the program has texts in.
        /// </summary>
        private static readonly string[] SupportedLangs = { "en" };

        /// <summary>
        /// The two-letter code of the user's language where the program has its texts, else the
        /// first supported language.
        /// </summary>
        public static string CurrentSupportedLang
        {
            get
            {
                string lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return Array.IndexOf(SupportedLangs, lang) >= 0 ? lang : SupportedLangs[0];
            }
        }
    }
}
