using System;
using System.Globalization;

namespace SmartShareOption.ViewUtils
{
    /// <summary>
    /// The user's language and this PC's Windows version.
    /// </summary>
    public class csCommon
    {
        private static readonly string[] languages = { "ko-KR", "pt-BR", "pt-PT", "da-DK", "de-DE", "es-ES", "fi-FI", "fr-FR", "nb-NO", "sv-SE", "tr-TR", "zh-CN", "zh-TW", "cs-CZ", "nl-NL", "el-GR", "hu-HU", "it-IT", "ja-JP", "pl-PL", "RU-RU", "TH-TH" };

        /// <summary>
        /// The UI culture's name when it is one of the programs' languages (the renderer's list,
        /// 009 systemIO), else "en-US".
        /// </summary>
        public string g_Get_UserSelectedLanguage()
        {
            foreach (string language in languages)
            {
                if (string.Equals(language, CultureInfo.CurrentUICulture.Name, StringComparison.OrdinalIgnoreCase))
                    return language;
            }
            return "en-US";
        }

        /// <summary>
        /// The Windows code that ssSystemInfo.GetOSVersion (008, 014) puts before the first '-':
        /// "XP", "VS" (Vista), "W7", "W8", else "Unknow Windows".
        /// </summary>
        public string g_Get_OSVersion()
        {
            Version version = Environment.OSVersion.Version;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return "Unknow Windows";
            if (version.Major == 5 && version.Minor != 0)
                return "XP";
            if (version.Major == 6 && version.Minor <= 2)
                return new string[] { "VS", "W7", "W8" }[version.Minor];
            return "Unknow Windows";
        }
    }
}
