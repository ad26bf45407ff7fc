/*
 * Shows a topmost progress dialog that signals or stops helper processes, found by per-user window
 * titles, and then closes itself after ten seconds. Window_Loaded sets the shared csInfo user and
 * language fields, picks the language XML file, fills the message from it by WindowIndex, starts a
 * 70 ms spinner timer and a 10 second close timer, and then calls ServiceStart. WindowIndex 1 and
 * 2 decide which processes are stopped or started and which messages are sent, both in
 * ServiceStart and again when CloseTimer fires. CloseTimer_Tick ends the dialog by setting
 * DialogResult, which WPF allows only on a window opened with ShowDialog.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Diagnostics;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32; 

namespace libSSMessage
{
    /// <summary>
    /// SmartShareServiceIng.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SmartShareServiceIng : Window
    {
        #region - dll -
        [DllImport("psapi", EntryPoint = "EmptyWorkingSet", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int EmptyWorkingSet(IntPtr handle);

        /// <summary>
        /// A null class name makes the lookup match on window title alone, which is how every
        /// search here finds the other processes; IntPtr.Zero means no such window exists.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        public enum ChangeWindowMessageFilterFlags : uint
        {
            Add = 1,
            Remove = 2,
        }

        public const int WM_CLOSE = 0x0010;
        /// <summary>
        /// Message numbers sent to the DMS and DMR windows; they and the wParam values passed with
        /// them must match what those windows handle.
        /// </summary>
        public const int WM_USER_DMS = 0x0BBC;
        public const int WM_USER_DMR = 0x0BBD;

        /// <summary>
        /// Mirrors the Win32 SMTO_ values. Only SMTO_ABORTIFHUNG is passed here, so a hung receiver
        /// makes the call return without waiting out the timeout.
        /// </summary>
        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        /// <summary>
        /// Blocks the calling UI thread until the target handles the message or the timeout passes
        /// (1000 ms at every call here); the target's reply is written to the out parameter.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessageTimeout(IntPtr windowHandle, uint Msg, IntPtr wParam, IntPtr lParam,
           SendMessageTimeoutFlags flags, uint timeout, out IntPtr result);

        #endregion

        /// <summary>
        /// w becomes WindowIndex, which Window_Loaded, ServiceStart and CloseTimer_Tick all read.
        /// Only 1 and 2 have behaviour; any other value leaves the text as set in XAML, sends
        /// nothing, and just spins until the close timer ends the dialog.
        /// </summary>
        public SmartShareServiceIng(int w)
        {
            this.InitializeComponent();
            WindowIndex = w;
        }

        /// <summary>
        /// loadingTimer drives the spinner; CloseTimer is a one-shot ten second limit on how long
        /// the dialog stays open.
        /// </summary>
        DispatcherTimer loadingTimer = new DispatcherTimer();
        DispatcherTimer CloseTimer = new DispatcherTimer();
        string xmlPath = String.Empty;
        /// <summary>
        /// Current spinner angle in degrees, stepped by 30 on each tick and reset to 0 at 360, so
        /// it always lies between 0 and 330.
        /// </summary>
        int SpinnerRotateTransform = 0;
        int WindowIndex = 1;

        #region - Init Window -
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Topmost is held only until the first render (Window_ContentRendered clears it), so
            // the dialog comes to the front once without staying above other windows.
            this.Topmost = true;

            // These shared csInfo fields must be set first, because the title, the language file
            // path and every window-title lookup below are built from them.
            csInfo.UserName = csInfo.gGetUserName();
            csCommon mCom = new csCommon();
            string LCName = "";
            csInfo.UserLang = mCom.g_Get_UserSelectedLanguage(ref LCName);
            csInfo.LCName = LCName;

            this.Title = "SmartShare Service ING_" + csInfo.UserName;

            // If the file for the user's language is missing, the English file is used; if that is
            // missing too, getXmlValue returns empty strings and the text comes out blank.
            xmlPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_" + csInfo.UserLang + ".xml";
            if (System.IO.File.Exists(xmlPath) == false)
            {
                xmlPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_eng.xml";
            }

            if (WindowIndex == 1)
            {
                this.ServiceText.Text = getXmlValue("tray/traymessbox_8");
            }
            else if (WindowIndex == 2)
            {
                this.ServiceText.Text = getXmlValue("tray/traymessbox_9");
            }

            // 70 ms ticks at 30 degrees each give a full turn every 12 ticks, about 840 ms.
            this.loadingTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 70);
            this.loadingTimer.Tick += new System.EventHandler(this.loadingTimer_Tick);
            this.loadingTimer.IsEnabled = true;

            this.CloseTimer.Interval = new System.TimeSpan(0, 0, 10);
            this.CloseTimer.Tick += new System.EventHandler(this.CloseTimer_Tick);
            this.CloseTimer.IsEnabled = true;

            // Runs synchronously on the UI thread after the timers are enabled. In mode 1 it
            // sleeps 200 ms and may wait up to a second for a reply, so timer ticks queue until it
            // returns.
            ServiceStart(WindowIndex);
        }
        /// <summary>
        /// Disables the timer first so it fires only once. In mode 2, if the DMS window is found,
        /// every DMS process in this session is killed, then the DMR window is sent WM_USER_DMR
        /// with wParam 42. In mode 1 the DMS window is sent WM_USER_DMS with wParam 6 again. The
        /// dialog then closes.
        /// </summary>
        private void CloseTimer_Tick(object sender, System.EventArgs e)
        {
            CloseTimer.IsEnabled = false;

            try
            {
                IntPtr hwnd;
                if (this.WindowIndex == 2)
                {
                    hwnd = FindWindow(null, "SmartShareDMS_" + csInfo.UserName);
                    if (!hwnd.Equals(IntPtr.Zero))
                    {
                        Process[] procs;
                        procs = Process.GetProcessesByName("SmartShareDMS");
                        foreach (Process proc in procs)
                        {
                            // Matching the session id limits the kill to processes in this user's
                            // logon session; those of other users on the same machine are left
                            // running.
                            if (proc.SessionId.Equals(Process.GetCurrentProcess().SessionId))
                            {
                                try
                                {
                                    proc.Kill();
                                }
                                catch
                                {
                                    // When Kill throws, the process is asked to close through its
                                    // window instead.
                                    if (!hwnd.Equals(IntPtr.Zero))
                                    {
                                        SendMessageTimeout(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hwnd);
                                    }
                                }
                            }
                        }
                    }

                    hwnd = FindWindow(null, "SmartShareDMR_" + csInfo.UserName);
                    if (!hwnd.Equals(IntPtr.Zero))
                    {
                        SendMessageTimeout(hwnd, WM_USER_DMR, new IntPtr(42), IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hwnd);
                    }

                }
                else if (this.WindowIndex == 1)
                {
                    hwnd = FindWindow(null, "SmartShareDMS_" + csInfo.UserName);
                    if (!hwnd.Equals(IntPtr.Zero))
                    {
                        SendMessageTimeout(hwnd, WM_USER_DMS, new IntPtr(6), IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hwnd);
                    }
                }
            }
            catch { }

            // Sits outside the try block, so the dialog closes even when a lookup or message call
            // fails; ShowDialog then returns false.
            this.DialogResult = false;
        }

        /// <summary>
        /// Stops the timer while the angle is applied and restarts it afterwards. Each tick
        /// replaces RenderTransform with a new rotation, for example 330 then 0, because 360 is
        /// reset before use.
        /// </summary>
        private void loadingTimer_Tick(object sender, System.EventArgs e)
        {
            this.loadingTimer.IsEnabled = false;

            if (this.SpinnerRotateTransform >= 360)
                this.SpinnerRotateTransform = 0;

            this.loading.RenderTransform = new RotateTransform(this.SpinnerRotateTransform);

            this.SpinnerRotateTransform += 30;

            this.loadingTimer.IsEnabled = true;
        }

        /// <summary>
        /// Reloads the whole file on every call. strNode is an XPath relative to the root, so
        /// "tray/traymessbox_8" selects the traymessbox_8 child of tray. Returns its InnerText, or
        /// an empty string when the file or node is missing or loading fails.
        /// </summary>
        private string getXmlValue(string strNode)
        {
            try
            {
                string returnValue = "";

                XmlDocument xmlDoc = new XmlDocument();

                if (System.IO.File.Exists(xmlPath) == true)
                {
                    //XML문서로드
                    xmlDoc.Load(xmlPath);

                    //최상위 노드를 잡아라
                    XmlNode root = xmlDoc.DocumentElement;

                    //읽고자 하는 노드 자식이니 밑에 내려가서 잡아줘라
                    XmlNode keyElement = root.SelectSingleNode(strNode);

                    if (keyElement != null)
                    {
                        returnValue = keyElement.InnerText;
                    }
                }
                return returnValue;
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion

        #region - Process -
        /// <summary>
        /// Mode 1 kills this session's DMR processes if the DMR window exists, waits, and then
        /// either sends WM_USER_DMS with wParam 6 to a running DMS or starts the DMS executable
        /// with -autoservice. Mode 2 sends WM_USER_DMS with wParam 2 and WM_USER_DMR with wParam 42
        /// to whichever windows are found.
        /// </summary>
        private void ServiceStart(int mNumber)
        {
            try
            {
                IntPtr hwnd;
                if (mNumber == 1)
                {
                    // DMR and DMS are both found by window title. Both carry the user
                    // name, so only this user's instances match.
                    hwnd = FindWindow(null, "SmartShareDMR_" + csInfo.UserName);
                    if (!hwnd.Equals(IntPtr.Zero))
                    {
                        Process[] procs;
                        procs = Process.GetProcessesByName("SmartShareDMR");
                        foreach (Process proc in procs)
                        {
                            if (proc.SessionId.Equals(Process.GetCurrentProcess().SessionId))
                            {
                                try
                                {
                                    proc.Kill();
                                }
                                catch { }
                            }
                        }
                    }
                    // Gives the killed processes a moment to end before DMS is looked up, at the
                    // cost of a 200 ms freeze of the UI thread.
                    Thread.Sleep(200);

                    hwnd = FindWindow(null, "SmartShareDMS_" + csInfo.UserName);
                    if (!hwnd.Equals(IntPtr.Zero))
                    {
                        SendMessageTimeout(hwnd, WM_USER_DMS, new IntPtr(6), IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hwnd);
                    }
                    else
                    {
                        // DMS is started only when its executable is installed; a failed start is
                        // swallowed and the dialog carries on.
                        if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\DMS\\SmartShareDMS.exe"))
                        {
                            try
                            {
                                Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\DMS\\SmartShareDMS.exe", "-autoservice");
                            }
                            catch { }
                        }
                    }
                }
                else if (mNumber == 2)
                {
                    hwnd = FindWindow(null, "SmartShareDMS_" + csInfo.UserName);
                    if (!hwnd.Equals(IntPtr.Zero))
                    {
                        SendMessageTimeout(hwnd, WM_USER_DMS, new IntPtr(2), IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hwnd);
                    }

                    hwnd = FindWindow(null, "SmartShareDMR_" + csInfo.UserName);
                    if (!hwnd.Equals(IntPtr.Zero))
                    {
                        SendMessageTimeout(hwnd, WM_USER_DMR, new IntPtr(42), IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hwnd);
                    }
                }

            }
            catch { }

        }
        #endregion

        /// <summary>
        /// Releases the Topmost set in Window_Loaded once the dialog has been shown.
        /// </summary>
        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            this.Topmost = false;
        }

        /// <summary>
        /// Both Closing and Closed stop the timers, so no spinner or close tick runs against a
        /// window that is going away.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.CloseTimer.IsEnabled = false;
            this.loadingTimer.IsEnabled = false;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.CloseTimer.IsEnabled = false;
            this.loadingTimer.IsEnabled = false;
        }
    }
}
