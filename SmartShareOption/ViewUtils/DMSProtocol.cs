using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using DMCStack.Utils;

namespace SmartShareOption.ViewUtils
{
    /// <summary>
    /// Talks to this user's media server (DMS\SmartShareDMS.exe) through its window, found by the
    /// title SmartShareDMS_&lt;user&gt;, with message 3004; the reply is the SendMessage result.
    /// </summary>
    public class DMSProtocol
    {
        private static DMSProtocol instance = new DMSProtocol();

        private DMSProtocol()
        {
        }

        public static DMSProtocol Instance
        {
            get { return instance; }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        public const int WM_USER = 3004;

        public string DMSTitle
        {
            get { return "SmartShareDMS_" + SmartShareInfo.UserName; }
        }

        /// <summary>
        /// The window with this title; zero when there is none, or no user32 (not Windows).
        /// </summary>
        internal static IntPtr FindWindowByTitle(string title)
        {
            try
            {
                return FindWindow(null, title);
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        public bool IsDMSStart
        {
            get { return FindWindowByTitle(DMSTitle) != IntPtr.Zero; }
        }

        /// <summary>
        /// Blocks until the server has handled the request; NULL when the server window is not
        /// found.
        /// </summary>
        public RespondType SendMessage(RequestType msg)
        {
            IntPtr hWnd = FindWindowByTitle(DMSTitle);
            if (hWnd == IntPtr.Zero)
                return RespondType.NULL;

            FileLogger.Instance.Log(LogLevel.OFF, string.Format("Set DMSProtocol : {0}", msg));
            return (RespondType)SendMessage(hWnd, WM_USER, (IntPtr)(int)msg, IntPtr.Zero);
        }

        /// <summary>
        /// Sends on a worker thread; the reply comes back as a 3004 message to the options window.
        /// </summary>
        public void ThreadSendMessage(RequestType msg)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) => SendMessage(msg);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Starts the server from the install folder with -autoservice; false when it cannot be
        /// started.
        /// </summary>
        public bool StartDMSService()
        {
            try
            {
                Process.Start(SmartShareInfo.DMSDirectory + "SmartShareDMS.exe", "-autoservice");
                return true;
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, "StartDMSService : " + e.Message);
                return false;
            }
        }

        public void DMSKill()
        {
            Kill("SmartShareDMS");
        }

        /// <summary>
        /// Ends the processes of this name in this logon session; one that has already exited is
        /// skipped.
        /// </summary>
        internal static void Kill(string processName)
        {
            foreach (Process p in Process.GetProcessesByName(processName))
            {
                try
                {
                    if (p.SessionId == Process.GetCurrentProcess().SessionId)
                        p.Kill();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
