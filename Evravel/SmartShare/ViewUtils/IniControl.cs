/*
 * Thin wrappers over the Win32 private profile functions that read or write one key value in an
 * INI file given by path.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace SmartShare.ViewUtils
{
    class IniControl
    {
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32.dll")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        public static void SetData(string Section, string Key, string Value, string avsPath)
        {
            WritePrivateProfileString(Section, Key, Value, avsPath);
        }

        public static string GetData(string Section, string Key, string avsPath)
        {
            // At most 1999 characters plus the terminator fit, so longer values are cut, and a
            // missing key or file yields the empty default.
            StringBuilder temp = new StringBuilder(2000);
            GetPrivateProfileString(Section, Key, "", temp, 2000, avsPath);
            return temp.ToString();
        }
    }
}
