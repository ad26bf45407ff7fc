using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace libSSMessage
{
    /// <summary>
    /// The logged-on user, the language code of the language files (Update\xml\lgss_lang_&lt;code&gt;.xml) and the UI
    /// culture name; each dialog fills them as it loads.
    /// </summary>
    public class csInfo
    {
        public static string UserName = string.Empty;
        public static string UserLang = "eng";
        public static string LCName = string.Empty;

        /// <summary>
        /// The user logged on to this session (LogonUI's data for the session), without its domain; the process user
        /// where that is not found.
        /// </summary>
        public static string gGetUserName()
        {
            try
            {
                RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32)
                    .OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\LogonUI\SessionData\" + Process.GetCurrentProcess().SessionId, false);
                string strUserName = key.GetValue("LoggedOnUsername").ToString();
                return strUserName.Substring(strUserName.LastIndexOf("\\") + 1);
            }
            catch
            {
                return Environment.UserName;
            }
        }
    }
}
