using System;
using System.Runtime.InteropServices;
using System.Windows;
using SmartShareDMR.Utils;

namespace SmartShareDMR
{
    public partial class App : Application
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The media browser starts the renderer with -autoserviceDMC_requestplay_wplplaylist to play
        /// the user's DMRPlayList.xml: a running renderer gets it as message 3005/701 and this start
        /// ends; otherwise autoserviceDMC = 1 makes the new window play it once loaded.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (Array.IndexOf(e.Args, "-autoserviceDMC_requestplay_wplplaylist") >= 0)
            {
                IntPtr running = FindWindow(null, "SmartShareDMR_" + systemIO.UserName);
                if (running != IntPtr.Zero)
                {
                    SendMessage(running, 3005, new IntPtr(701), IntPtr.Zero);
                    // Ends here: Shutdown would still load the StartupUri window, a second renderer.
                    Environment.Exit(0);
                }
                new regedit().fctSetReg("GALRALIO\\SELSALIO Smart Share", "autoserviceDMC", 1);
            }
            base.OnStartup(e);
        }
    }
}
