namespace SmartShareRestart
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// Run by SmartShareSetting as "start", "start firewall", "start firewall option" or "start firewall tray":
        /// "firewall" applies the firewall rules, then the parts that the dialog's close button would start for that
        /// mode are started, each only if its file exists.
        /// </summary>
        [STAThread]
        static void Main(string[] aryParameter)
        {
            foreach(Process pp in Process.GetProcessesByName("SmartShareRestart"))
            {
                // One copy per session, as SmartShareRename checks.
                if((pp.Id != Process.GetCurrentProcess().Id) && (pp.SessionId == Process.GetCurrentProcess().SessionId))
                {
                    return;
                }
            }

            if(Array.IndexOf(aryParameter, "firewall") >= 0)
            {
                csFWMgr_RS.SetRule();
                csFWMgr_RS.SetRule_DMSDMR();
            }

            string sRoot = Directory.GetParent(Application.StartupPath).FullName;

            if(Array.IndexOf(aryParameter, "option") >= 0)
            {
                StartIfExists(sRoot + "\\DMS\\SmartShareOption.exe");
            }
            else if(Array.IndexOf(aryParameter, "tray") < 0)
            {
                StartIfExists(sRoot + "\\DMC\\SmartShareIntro.exe");
            }

            StartIfExists(sRoot + "\\Update\\SmartShareTray.exe");
        }

        private static void StartIfExists(string sPath)
        {
            if(File.Exists(sPath) == true)
            {
                Process.Start(sPath, "start");
            }
        }
    }
}
