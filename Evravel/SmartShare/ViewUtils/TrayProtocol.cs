/*
 * Locates a tray program's window by its per-user title and sends it a user-defined window message
 * through Win32 imports; a single eagerly created instance exposes the message number and title.
 */
using System;
using System.Runtime.InteropServices;


namespace SmartShare.ViewUtils
{

    public class TrayProtocol
    {
        #region Singleton

        private static TrayProtocol instance = new TrayProtocol();
        private TrayProtocol()
        { }

        public static TrayProtocol Instance
        {
            get
            {
                return instance;
            }
        }

        #endregion

        #region Dll Import

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("Shell32.dll")]
        public static extern int ShellExecuteEx(SHELLEXECUTEINFO lpExecInfo);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        #endregion

        public int WM_USER
        {
            get
            {
                return 3037;
            }
        }

        public string TrayTitle
        {
            get
            {
                // The user name suffix makes the title, and so the FindWindow match, specific to
                // the current user.
                return @"SmartShareTray_" + DMCStack.Utils.UserInfo.UserName;
            }
        }

        public string TrayClassName
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// 트레이프로그램에게 숨김 메세지를 보냅니다.
        /// </summary>
        public void SendMessageIsHidden()
        {
            // 자신의 hidden window에 대한 핸들 구하기
            IntPtr self = (IntPtr)9910;

            // 핸들 구하기
            IntPtr hWnd = FindWindow(null, TrayTitle);
            
            // FindWindow returns zero when no window has that title, for example when the tray
            // program is not running, and the message is then skipped; SendMessage blocks until
            // the target window handles it.
            if (hWnd != IntPtr.Zero)
            {
                // 상대 hidden window에 메시지 전달..
                SendMessage(hWnd, WM_USER, self, (IntPtr)0);
            }            
        }
    }
}
