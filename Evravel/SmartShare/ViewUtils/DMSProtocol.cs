/*
 * Finds the media server window by its class name and a per-user title, starts the server or a
 * companion executable from the DMS folder of the setup path, and sends synchronous request
 * messages to that window. SendMessage reports only whether the window was found. SendMessage2
 * returns the server's reply as a DMSRespondType, or NULL when no window exists.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using DMCStack.MediaServerAggregation;
using DMCStack.Common;
using DMCStack.Utils;
using System.Windows.Controls;
using System.Windows;
using Evravel.ViewUtils;


namespace SmartShare.ViewUtils
{
    public class DMSProtocol 
    {
        public const int WM_USER = 0x0bb4;

        /// <summary>
        /// The private constructor makes this field, reached through Instance, the only instance.
        /// </summary>
        private static DMSProtocol instance = new DMSProtocol();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("Shell32.dll")]
        public static extern int ShellExecuteEx(SHELLEXECUTEINFO lpExecInfo);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        private DMSProtocol() 
        {
        }

        public static DMSProtocol Instance
        {
            get { return DMSProtocol.instance; }
        }

        /// <summary>
        /// FindWindow here must match both this title and DMSClassName, whereas the renderer lookup
        /// matches by title alone.
        /// </summary>
        public string DMSTitle
        {
            get { return "SmartShareDMS_" + DMCStack.Utils.UserInfo.UserName; }
        }

        public string DMSClassName
        {
            get { return "SmartShareDMSCls"; }
        }

        // DMS Start
        public void StartDMSService()
        {
            // Process.Start returns once the process is launched and does not wait for its window,
            // so IsDMSStart can still be false right after this call.
            Process proc = new Process();
            proc.StartInfo.FileName = SetupApplicationDirectory + "DMS\\SmartShareDMS.exe";
            proc.StartInfo.Arguments = "-autoservice";
            proc.Start();
        }

        // QPayToExe
        public void StartQPlayToExe()
        {

            Process proc = new Process();
            proc.StartInfo.FileName = SetupApplicationDirectory + "DMS\\QPlayto.exe";
            proc.StartInfo.Arguments = "-autoservice";
            proc.Start();
        }

        private static string SetupApplicationDirectory
        {
            get
            {
                return UserSettings.Instance.SmartShareSetupPath + "\\";
            }
        }

        // Check DMS
        public bool IsDMSStart
        {
            get
            {
                IntPtr Wind = FindWindow(DMSClassName, DMSTitle);
                if (Wind == System.IntPtr.Zero)
                { 
                    return false; 
                }

                return true;
            }

        }

        /// <summary>
        /// Blocks until the server's window procedure handles the message; the reply is dropped,
        /// and true means only that the window was found.
        /// </summary>
        public bool SendMessage(DMSRequestType msg)
        {
            IntPtr Wind = FindWindow(DMSClassName, DMSTitle);
            if (Wind != System.IntPtr.Zero)
            {
                FileLogger.Instance.Log(LogLevel.Normal, string.Format("Set DMSProtocol : {0}", msg));
                SendMessage(Wind, WM_USER, (IntPtr)msg, (IntPtr)0);
                return true;
            }

            return false;
        }

        public DMSRespondType SendMessage2(DMSRequestType msg)
        {
            IntPtr Wind = FindWindow(DMSClassName, DMSTitle);
            if (Wind != System.IntPtr.Zero)
            {
                FileLogger.Instance.Log(LogLevel.Normal, string.Format("Set DMSProtocol : {0}", msg));
                // The int returned by the server's window procedure is cast straight to
                // DMSRespondType, so a value with no named member still comes back as that number.
                return (DMSRespondType)SendMessage(Wind, WM_USER, (IntPtr)msg, (IntPtr)0);
            }

            return DMSRespondType.NULL;
        }
    }
}
