/*
 * Locates and talks to a running SmartShare process in the current Windows session through one
 * shared instance. It finds SmartShare's window by its per-user title and sends an
 * IntroRequestType code to it as the wParam of one custom window message. It can also kill other
 * SmartShare processes in the same session. SmartShareHwnd looks the window up again on every
 * read, and both send methods read it first and send nothing when no window matches.
 */
namespace SmartShareIntro
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;

    using DMCStack.Utils;

    public class DMCProtocol
    {
        /// <summary>
        /// Created eagerly when the class is first used; the private constructor means this is the
        /// only instance.
        /// </summary>
        private static DMCProtocol instance = new DMCProtocol();

        public static DMCProtocol Instance
        {
            get
            {
                return DMCProtocol.instance;
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(
              IntPtr hWnd, // handle to destination window 
              int Msg, // message 
              IntPtr wParam, // first message parameter 
              IntPtr lParam // second message parameter 
              );

        IntPtr smartShareHwnd = IntPtr.Zero;

        public IntPtr MainWinHandle = (IntPtr)0;

        /// <summary>
        /// FindWindow must match this title exactly, so it depends on the current user name and
        /// differs per user.
        /// </summary>
        public string DMSTitle
        {
            get
            {
                return "SmartShare_" + UserInfo.UserName;
            }
        }

        /// <summary>
        /// True only if a SmartShare process runs in this process's session, so other users'
        /// sessions are ignored; any failure while listing processes counts as not started.
        /// </summary>
        public bool IsDMCStart
        {
            get
            {
                try
                {
                    Process[] processes = System.Diagnostics.Process.GetProcessesByName("SmartShare");

                    foreach (Process p in processes)
                    {
                        if (p.SessionId == Process.GetCurrentProcess().SessionId)
                        {
                            return true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    return false;
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 0x0400 + 0x0438 = 0x0838 (2104); the receiving window must handle this same message
        /// number.
        /// </summary>
        public const int WM_USER = 0x0400 + 0x0438;

        /// <summary>
        /// SendMessage is synchronous and blocks until SmartShare's window handles the message; the
        /// reply is discarded, and true only means a window was found.
        /// </summary>
        public bool SendMessage(IntroRequestType msg)
        {
            IntPtr hwnd = this.SmartShareHwnd;
            if (hwnd != IntPtr.Zero)
            {
                FileLogger.Instance.Log(LogLevel.DEBUG, "INTRO SendMessage : " + msg);
                SendMessage(hwnd, WM_USER, (IntPtr)(int)msg, IntPtr.Zero);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Kills each SmartShare process in the current session except this process itself; the Id
        /// check keeps it from killing itself if it has the same name.
        /// </summary>
        public void DMCKill()
        {
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("SmartShare");

            foreach (Process p in processes)
            {
                // The try sits inside the loop, so one process that cannot be killed or has
                // already exited does not stop the rest.
                try
                {
                    if (System.Diagnostics.Process.GetCurrentProcess().Id != p.Id &&
                        System.Diagnostics.Process.GetCurrentProcess().SessionId == p.SessionId)
                    {
                        p.Kill();
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the target window's reply, or -1 when no window is found, so a reply of -1 looks
        /// the same as no window.
        /// </summary>
        public int SendMessageToReturn(IntroRequestType msg)
        {
            IntPtr hwnd = this.SmartShareHwnd;
            if (hwnd != IntPtr.Zero)
            {


                FileLogger.Instance.Log(LogLevel.DEBUG, "INTRO SendMessage : " + msg);
                int ret = SendMessage(hwnd, WM_USER, (IntPtr)(int)msg, IntPtr.Zero);
                FileLogger.Instance.Log(LogLevel.DEBUG, "INTRO SendMessage : " + msg + " Return : " + ret);
                return ret;
            }
            else
            {
                FileLogger.Instance.Log(LogLevel.DEBUG, "INTRO SendMessage : " + msg + " Return : -1");
                return -1;
            }
        }

        public IntPtr SmartShareHwnd
        {
            get
            {
                try
                {
                    IntPtr returnW = IntPtr.Zero;
                    // A null class name matches a window of any class; IntPtr.Zero means no window
                    // has this title.
                    returnW = FindWindow(null, this.DMSTitle);
                    FileLogger.Instance.Log(LogLevel.DEBUG, "INTRO GETSmartShareHwnd : " + returnW.ToString());
                    this.smartShareHwnd = returnW;
                    return returnW;
                }
                catch (Exception ex)
                {
                    FileLogger.Instance.Log(LogLevel.ERROR, "INTRO GETSmartShareHwnd : " + ex.ToString());
                    return IntPtr.Zero;
                }
            }
        }

        private DMCProtocol() { }
    }
}
