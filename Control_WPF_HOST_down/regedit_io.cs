using System;
using Microsoft.Win32;

namespace Control_WPF_HOST_bottom
{
    /// <summary>
    /// The bottom bar's registry values under HKLM\SOFTWARE, read and written as the renderer
    /// program's regedit does (the program hosts this bar, so the bar cannot use its class).
    /// </summary>
    class regedit_io
    {
        /// <summary>
        /// Returns 0 on success and -1 when the key is missing or not writable.
        /// </summary>
        public int fctSetReg(string regPath, string regKey, object regValue)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + regPath, true))
                    key.SetValue(regKey, regValue);
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// defaultValue when the key or the value is missing or not a number.
        /// </summary>
        public int fctGetReg(string regPath, string regKey, int defaultValue)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + regPath))
                    return Convert.ToInt32(key.GetValue(regKey, defaultValue));
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
