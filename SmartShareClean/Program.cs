using System;
using System.IO;

namespace SmartShareClean
{
    static class Program
    {
        /// <summary>
        /// Run by SmartShareRename as "SmartShareClean.exe start" after an update, hidden, and
        /// waited for before the client programs start again. It removes every user's caches that
        /// the programs rebuild by themselves: the folder User\&lt;user&gt;\Cache\ under the data
        /// folder, which holds the aggregation cache (CacheList.xml) and the thumbnail cache
        /// (Cache\Thumbnail\). Any other argument does nothing.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 0 || args[0] != "start")
            {
                return;
            }

            // Without GetVersionEx (no kernel32) the version stays unknown, which is not XP.
            String strOSVersion = "Unknow Windows";
            try
            {
                strOSVersion = new ssSystemInfo().GetOSVersion();
            }
            catch
            {
            }

            // The data folder as the other parts find it: on XP a ProgramData folder on the drive
            // of the common data folder, otherwise the common data folder itself (%ProgramData%).
            String strPath = Environment.GetEnvironmentVariable("ProgramData");
            if (String.IsNullOrEmpty(strPath))
            {
                strPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            if (strOSVersion.Contains("XP"))
            {
                strPath = strPath.Substring(0, 3) + "\\ProgramData\\SELSALIO Software\\SELSALIO Smart Share\\";
            }
            else
            {
                strPath = strPath + "\\SELSALIO Software\\SELSALIO Smart Share\\";
            }

            if (!Directory.Exists(strPath + "User"))
            {
                return;
            }

            foreach (String strUserPath in Directory.GetDirectories(strPath + "User"))
            {
                // A cache that cannot be removed is left for the next update.
                try
                {
                    if (Directory.Exists(strUserPath + "\\Cache"))
                    {
                        Directory.Delete(strUserPath + "\\Cache", true);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
