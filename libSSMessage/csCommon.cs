using System.Collections.Generic;
using System.Globalization;

namespace libSSMessage
{
    public class csCommon
    {
        /// <summary>
        /// Language codes of the language files, by the UI language; any other language is English.
        /// </summary>
        private static readonly Dictionary<string, string> langCodes = new Dictionary<string, string>
        {
            { "ko", "kor" }, { "pt", "brz" }, { "da", "dan" }, { "de", "deu" }, { "es", "esn" }, { "fi", "fin" },
            { "fr", "fra" }, { "nb", "nor" }, { "nn", "nor" }, { "no", "nor" }, { "sv", "sve" }, { "tr", "trk" }, { "it", "ita" }
        };

        /// <summary>
        /// The user's UI language: returns its language-file code (e.g. "kor") and sets lcName to the culture name.
        /// </summary>
        public string g_Get_UserSelectedLanguage(ref string lcName)
        {
            CultureInfo cultureInfo = CultureInfo.CurrentUICulture;
            lcName = cultureInfo.Name;

            string lang;
            return langCodes.TryGetValue(cultureInfo.TwoLetterISOLanguageName, out lang) ? lang : "eng";
        }
    }
}
