/*
 * Shows a topmost waiting popup with a rotating spinner while it signals helper programs of the
 * current user. It finds their windows by title, which is a prefix plus csInfo.UserName, and sends
 * them custom messages through SendMessageTimeout. The constructor's mode, 1 or 2, picks the popup
 * text and which signals are sent. On load the window picks a language file and starts a 70 ms
 * spinner timer and a one-shot 10 second close timer, then runs ServiceStart. When the close timer
 * fires it signals again (in mode 2 it first kills the DMS process) and sets DialogResult to
 * false. Both close events stop the two timers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.IO;
using System.Xml;

namespace SmartShareStart
{
    /// <summary>
    /// SmartShareServiceIng.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SmartShareServiceIng : Window
    {
        /// <summary>
        /// Only SMTO_ABORTIFHUNG is passed in this file, so a hung target window makes the call
        /// return early instead of blocking for the full 1000 ms timeout.
        /// </summary>
        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        public enum ChangeWindowMessageFilterFlags : uint
        {
            Add = 1u,
            Remove
        }

        [DllImport("psapi", EntryPoint = "EmptyWorkingSet")]
        public static extern Int32 EmptyWorkingSet(IntPtr handle);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessageTimeout(
            IntPtr windowHandle, uint Msg, IntPtr wParam, IntPtr lParam,
            SendMessageTimeoutFlags flags, uint timeout, out IntPtr result);
            
        /// <summary>
        /// Standard close message, sent only when killing a DMS process throws.
        /// </summary>
        public const int WM_CLOSE = 0x0010;
        DispatcherTimer loadingTimer = new DispatcherTimer();
        DispatcherTimer CloseTimer = new DispatcherTimer();
        /// <summary>
        /// Current spinner angle in degrees, stepped by 30 per tick and wrapped back to 0 at 360.
        /// </summary>
        int SpinnerRotateTransform = 0;
        string xmlPath = string.Empty;
        /// <summary>
        /// Mode 1 or 2; any other value leaves ServiceText unchanged, and ServiceStart and
        /// CloseTimer_Tick then send nothing.
        /// </summary>
        private int WindowIndex = 1;

        /// <summary>
        /// Custom message ids for the DMS and DMR windows; wParam carries a command number (6, 2 or
        /// 42 in this file).
        /// </summary>
        public const Int32 WM_USER_DMS = 3004;
        public const Int32 WM_USER_DMR = 3005;
        public SmartShareServiceIng(int w)
        {
            InitializeComponent();
            WindowIndex = w;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Window_ContentRendered clears Topmost again, so the popup comes up in front without
            // staying above other windows.
            this.Topmost = true;
            this.Title = "SmartShare Service ING_" + csInfo.UserName;
            // Path is BaseDirectory + \Update\xml\talnenor_lang_ + UserLang + .xml, falling back
            // to the eng file when that file does not exist.
            xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\xml\talnenor_lang_" + csInfo.UserLang + ".xml";

            if (!File.Exists(xmlPath))
            {
                xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\xml\talnenor_lang_eng.xml";
            }

            if (WindowIndex == 1)
            {
                this.ServiceText.Text = getXmlValue("tray/traymessbox_8");
            }
            else if (WindowIndex == 2)
            {
                this.ServiceText.Text = getXmlValue("tray/traymessbox_9");
            }

            // Spinner
            loadingTimer.Interval = new TimeSpan(0, 0, 0, 0, 70);
            loadingTimer.Tick += new EventHandler(loadingTimer_Tick);
            loadingTimer.IsEnabled = true;

            // Time-out Close Popup
            CloseTimer.Interval = new TimeSpan(0, 0, 10);
            CloseTimer.Tick += new EventHandler(CloseTimer_Tick);
            CloseTimer.IsEnabled = true;

            // Service Start
            ServiceStart(WindowIndex);
        }

        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so this handler runs only once per popup.
            this.CloseTimer.IsEnabled = false;
            try
            {
                if (WindowIndex == 2)
                {
                    IntPtr hWnd = FindWindow(null, "SmartShareDMS_" + csInfo.UserName);
                    if (hWnd != IntPtr.Zero)
                    {
                        Process[] pname = Process.GetProcessesByName("SmartShareDMS");
                        foreach (Process p in pname)
                        {
                            // Only DMS processes in this session are killed, leaving instances of
                            // other logged-on users alone.
                            if (p.SessionId == Process.GetCurrentProcess().SessionId)
                            {
                                try
                                {
                                    p.Kill();
                                }
                                catch
                                {
                                    if (hWnd != IntPtr.Zero)
                                    {
                                        SendMessageTimeout(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hWnd);
                                    }
                                }
                            }
                        }

                    }

                    hWnd = FindWindow(null, "SmartShareDMR_" + csInfo.UserName);
                    if (hWnd != IntPtr.Zero)
                    {
                        // Repeats the DMR message that ServiceStart sent in mode 2.
                        SendMessageTimeout(hWnd, WM_USER_DMR, new System.IntPtr(42), System.IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hWnd);
                    }

                }
                else if (WindowIndex == 1)
                {
                    IntPtr hWnd = FindWindow(null, "SmartShareDMS_" + csInfo.UserName);
                    if (hWnd != IntPtr.Zero)
                    {
                        // Repeats the DMS command 6 that ServiceStart sent in mode 1.
                        SendMessageTimeout(hWnd, WM_USER_DMS, new System.IntPtr(6), System.IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hWnd);
                    }
                }
            }
            catch
            {

            }
            // Outside the try, so it runs even when signaling throws; on a window opened with
            // ShowDialog this closes it.
            this.DialogResult = false;
        }

        private void loadingTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped while the transform is replaced and restarted afterwards. The
            // angles run 0, 30, … 330; after 330 the value becomes 360, and the next tick resets
            // it to 0 before applying it.
            loadingTimer.IsEnabled = false;
            if (!(SpinnerRotateTransform < 360)) //360    -- 원 회전
                SpinnerRotateTransform = 0;

            loading.RenderTransform = new RotateTransform(SpinnerRotateTransform);
            SpinnerRotateTransform += 30;  // *30 ~ *100                   -- 회전 속도 up, down
            loadingTimer.IsEnabled = true;
        }

        /// <summary>
        /// Reloads the language file on every call and selects strNode as an XPath below the root
        /// element. For example, "tray/traymessbox_8" selects the tray child, then its
        /// traymessbox_8 child. It returns an empty string when the file or node is missing or on
        /// any exception. A null XmlResolver stops external resources being resolved while loading.
        /// </summary>
        private string getXmlValue(string strNode)
        {
            try
            {
                string strData = "";
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                if (File.Exists(xmlPath))
                {
                    xmlDoc.Load(xmlPath);
                    XmlNode root = xmlDoc.DocumentElement;
                    XmlNode node = root.SelectSingleNode(strNode);

                    if (node != null)
                    {
                        strData = node.InnerText;
                    }
                }

                return strData;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Mode 1 kills this session's DMR processes if a DMR window exists, then either sends DMS
        /// command 6 or, when no DMS window exists, starts DMS\SmartShareDMS.exe with -autoservice.
        /// Mode 2 sends DMS command 2 and DMR command 42. All exceptions are swallowed.
        /// </summary>
        private void ServiceStart(int mNumber)
        {
            try
            {
                if (mNumber == 1)
                {
                    IntPtr DMR_hWnd = FindWindow(null, "SmartShareDMR_" + csInfo.UserName);
                    if (DMR_hWnd != IntPtr.Zero)
                    {
                        Process[] DMR_pname = Process.GetProcessesByName("SmartShareDMR");
                        foreach (Process DMR_p in DMR_pname)
                        {
                            if (DMR_p.SessionId == Process.GetCurrentProcess().SessionId)
                            {
                                try
                                {
                                    DMR_p.Kill();
                                }
                                catch { }
                            }
                        }
                    }

                    // Blocks the UI thread for 200 ms between the kill and the DMS window lookup.
                    System.Threading.Thread.Sleep(200);

                    IntPtr hWnd = FindWindow(null, "SmartShareDMS_" + csInfo.UserName);
                    if (hWnd != IntPtr.Zero)
                    {
                        SendMessageTimeout(hWnd, WM_USER_DMS, new System.IntPtr(6), System.IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hWnd);
                    }
                    else
                    {
                        if (File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + @"\DMS\SmartShareDMS.exe"))
                        {
                            try
                            {
                                // Started without waiting; an empty catch swallows a launch
                                // failure.
                                System.Diagnostics.Process.Start(System.AppDomain.CurrentDomain.BaseDirectory + @"\DMS\SmartShareDMS.exe", "-autoservice");
                            }
                            catch { }
                        }
                    }
                }
                else if (mNumber == 2)
                {
                    IntPtr hWnd = FindWindow(null, "SmartShareDMS_" + csInfo.UserName);
                    if (hWnd != IntPtr.Zero)
                    {
                        SendMessageTimeout(hWnd, WM_USER_DMS, new System.IntPtr(2), System.IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hWnd);
                    }

                    hWnd = FindWindow(null, "SmartShareDMR_" + csInfo.UserName);
                    if (hWnd != IntPtr.Zero)
                    {
                        SendMessageTimeout(hWnd, WM_USER_DMR, new System.IntPtr(42), System.IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 1000, out hWnd);
                    }
                }
            }
            catch
            {
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.Topmost = false;
        }

        /// <summary>
        /// Closing and Closed both disable the timers; disabling an already stopped timer has no
        /// effect, so the repeat does no harm.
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
