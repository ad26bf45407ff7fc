using System.Runtime.InteropServices;
using System.Text;

namespace SmartShareDMR.Utils
{
    /// <summary>
    /// INI read and write through the Win32 profile functions, as the other parts do it.
    /// </summary>
    class writePrivate
    {
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// Returns "" when the section, the key or the file is missing.
        /// </summary>
        public string G_IniReadValue(string section, string key, string path)
        {
            StringBuilder value = new StringBuilder(255);
            GetPrivateProfileString(section, key, "", value, 255, path);
            return value.ToString();
        }

        public void G_IniWriteValue(string section, string key, string value, string path)
        {
            WritePrivateProfileString(section, key, value, path);
        }
    }
}
