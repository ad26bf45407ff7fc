using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Evravel.ViewUtils
{
    /// <summary>
    /// Hand-over between the intro, the background aggregation window and the background program
    /// (EvravelDaemon.exe beside this program; not in the tree).
    /// </summary>
    public class Daemon
    {
        private static Daemon instance = new Daemon();

        public static Daemon Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// A background aggregation was asked for; it is cleared by ClearBackAggregation once handled.
        /// </summary>
        public static bool BackAggregation = false;

        /// <summary>
        /// The main window is wanted, so a running background aggregation stops.
        /// </summary>
        public static bool Req_MainShowing = false;

        /// <summary>
        /// Set when the background aggregation window closes.
        /// </summary>
        public static EventWaitHandle isBackWindowCloseEvent = new EventWaitHandle(false, EventResetMode.AutoReset);

        public void ClearBackAggregation()
        {
            BackAggregation = false;
        }

        /// <summary>
        /// Starts the background program unless it already runs in this session.
        /// </summary>
        public void ProcessStart()
        {
            try
            {
                int session = Process.GetCurrentProcess().SessionId;
                foreach (Process process in Process.GetProcessesByName("EvravelDaemon"))
                {
                    if (process.SessionId == session)
                        return;
                }
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvravelDaemon.exe");
                if (File.Exists(file))
                    Process.Start(file);
            }
            catch (Exception)
            {
            }
        }
    }
}
