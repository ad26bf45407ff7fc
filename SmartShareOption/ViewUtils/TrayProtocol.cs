/*
 * Sends request codes to the current user's tray window, found by its title, through the Win32
 * SendMessage call, and returns the tray's reply as a RespondType. ThreadSendMessage does the same
 * on a background worker and discards the reply.
 */
using System;
using System.Runtime.InteropServices;
using DMCStack.Utils;

namespace SmartShareOption.ViewUtils
{
    public class TrayProtocol
    {
        #region [SingleToon]
        private static TrayProtocol instance = new TrayProtocol();

        private TrayProtocol()
        {
        }

        public static TrayProtocol Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("Shell32.dll")]
        public static extern int ShellExecuteEx(SHELLEXECUTEINFO lpExecInfo);

        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        public string TrayTitle
        {
            get
            {
                return "SmartShareTray_" + SmartShareInfo.UserName;
            }
        }

        public string TrayClassName
        {
            get
            {
                return "";
            }
        }

        public const int WM_USER = 3004;
        /// <summary>
        /// Blocks until the tray window handles message 3004. The request code travels in wParam
        /// and lParam is zero. With no window titled TrayTitle, the result is RespondType.NULL and
        /// nothing is logged.
        /// </summary>
        public RespondType SendMessage(RequestType msg)
        {

            IntPtr hWnd = FindWindow(null, TrayTitle);
            if (hWnd != IntPtr.Zero)
            {              
                FileLogger.Instance.Log(LogLevel.OFF, string.Format("Set TrayProtocol : {0}", msg.ToString()));
                return (RespondType)SendMessage(hWnd, WM_USER, (IntPtr)(int)msg, (IntPtr)0);
            }
            else
                return RespondType.NULL;
        }

        /// <summary>
        /// Returns at once; the caller never sees the reply or any exception from the send.
        /// </summary>
        public void ThreadSendMessage(RequestType msg)
        {
            System.ComponentModel.BackgroundWorker worker =
                    new System.ComponentModel.BackgroundWorker();

            worker.DoWork += (s, e) => SendMessage(msg);

            worker.RunWorkerAsync();
        }
    }
}
