using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DMCStack.Utils;

namespace SmartShareOption.ViewUtils
{
    /// <summary>
    /// Talks to this user's renderer (DMR\SmartShareDMR.exe) through its window, found by the
    /// title SmartShareDMR_&lt;user&gt;, with message 3005, the one its WndProc handles.
    /// </summary>
    public class DMRProtocol
    {
        private static DMRProtocol instance = new DMRProtocol();

        private DMRProtocol()
        {
        }

        public static DMRProtocol Instance
        {
            get { return instance; }
        }

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.Dll", EntryPoint = "PostMessageA", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        public const int WM_USER = 3005;

        public string DMRTitle
        {
            get { return "SmartShareDMR_" + SmartShareInfo.UserName; }
        }

        public bool IsDMRStart
        {
            get { return DMSProtocol.FindWindowByTitle(DMRTitle) != IntPtr.Zero; }
        }

        /// <summary>
        /// Posts without waiting; nothing is sent when the renderer window is not found.
        /// </summary>
        public void DMRPostMessage(DMRRequestType type)
        {
            IntPtr hWnd = DMSProtocol.FindWindowByTitle(DMRTitle);
            if (hWnd != IntPtr.Zero)
            {
                FileLogger.Instance.Log(LogLevel.OFF, string.Format("Set DMRProtocol : {0}", type));
                PostMessage(hWnd, WM_USER, (int)type, 0);
            }
        }

        /// <summary>
        /// Sends on a worker thread and drops the reply.
        /// </summary>
        public void ThreadSendMessage(RequestType msg)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) =>
            {
                IntPtr hWnd = DMSProtocol.FindWindowByTitle(DMRTitle);
                if (hWnd != IntPtr.Zero)
                {
                    FileLogger.Instance.Log(LogLevel.OFF, string.Format("Set DMRProtocol : {0}", msg));
                    SendMessage(hWnd, WM_USER, (IntPtr)(int)msg, IntPtr.Zero);
                }
            };
            worker.RunWorkerAsync();
        }

        public void DMRKill()
        {
            DMSProtocol.Kill("SmartShareDMR");
        }
    }
}
