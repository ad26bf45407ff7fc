/*
 * Finds mini controller windows by a title built from a fixed prefix, the renderer's entry from
 * RendererListManager and the renderer's uuid, then starts those controllers or sends them
 * requests. Messages go through SendMessage, so each call waits until the controller window has
 * processed it. The bool results report only whether a window was found.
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
using SmartShare.ViewUtils;

namespace SmartShare.ViewUtils
{
    public class MiniControllerProtocol
    {
        /// <summary>
        /// Message id sent to the mini controller windows.
        /// </summary>
        public const int WM_USER = 0x0bb5;

        private MiniControllerProtocol() { }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("Shell32.dll")]
        public static extern int ShellExecuteEx(SHELLEXECUTEINFO lpExecInfo);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        public static MiniControllerProtocol Instance = new MiniControllerProtocol();

        public string miniControllerTitle
        {
            get { return "MiniController_"; }
        }

        public string MiniControllerTitle(string uuid)
        {
            // For id "abc" the title is "MiniController_", then the renderer entry for "uuid:abc",
            // then "_uuid:abc", so the id must be passed without its uuid prefix.
            string title = miniControllerTitle + Evravel.ViewUtils.RendererListManager.Instance.GetRendererItem("uuid:" + uuid) + "_uuid:" + uuid;
            return title;
        }

        /// <summary>
        /// The lookups in this class pass null directly, so any window class matches.
        /// </summary>
        public string MiniControllerClassName
        {
            get { return null; }
        }

        // DMRController Start
        public void StartMiniController(string uuid)
        {
            // Starts the process directly, with no three-second repeat check like the shell launch
            // in MiniControllerPlayLists.
            Process proc = new Process();
            proc.StartInfo.FileName = SetupApplicationDirectory + "DMC\\DMRController.exe";
            proc.StartInfo.Arguments = uuid;
            proc.Start();
        }

        private static string SetupApplicationDirectory
        {
            get
            {
                return UserSettings.Instance.SmartShareSetupPath + "\\";
            }
        }

        public bool IsMiniControllerStart(string uuid)
        {
            IntPtr Wind = FindWindow(null, MiniControllerTitle(uuid));
            if (Wind == System.IntPtr.Zero)
            {
                return false;
            }

            return true;
        }

        public void ActiveMiniController(string uuid)
        {
            SendMessage(uuid, MiniRequestType.MINIREQ_TOPMOST);
        }

        public bool SendMessage(string uuid, MiniRequestType msg)
        {
            IntPtr Wind = FindWindow(null, MiniControllerTitle(uuid));
            if (Wind != System.IntPtr.Zero)
            {
                FileLogger.Instance.Log(LogLevel.Normal, string.Format("Set MiniController : {0}", msg.ToString()));
                SendMessage(Wind, WM_USER, (IntPtr)msg, (IntPtr)0);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the title from the given name and uuid as they are, so uuid must already carry
        /// its "uuid:" prefix to match MiniControllerTitle.
        /// </summary>
        public bool SendMessage(string name, string uuid, MiniRequestType msg)
        {
            IntPtr Wind = FindWindow(null, miniControllerTitle + name + "_" + uuid);
            if (Wind != System.IntPtr.Zero)
            {
                FileLogger.Instance.Log(LogLevel.Normal, string.Format("Set MiniController : {0}", msg.ToString()));
                SendMessage(Wind, WM_USER, (IntPtr)msg, (IntPtr)0);
                return true;
            }

            return false;
        }
    }
}
