/*
 * Shows a topmost prompt whose text and OK, No and close-button actions are chosen by WindowIndex
 * 0 to 5. On load it sets the shared csInfo user and language fields, picks the language XML file,
 * sets the button captions, and builds the message from XML nodes in which "@@@" marks a line
 * break. OK restarts the computer in mode 0 and runs the restart helper with arguments for each
 * mode in 1 to 5. In modes 3 to 5, No and the close button relaunch the main program, the option
 * program or the tray program when their window or process is not found; in modes 0 to 2 they only
 * close. The window can be dragged by any part except its buttons.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Diagnostics;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32; 

namespace libSSMessage
{
    /// <summary>
    /// SmartShareSetting.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SmartShareSetting : Window
    {
        #region - dll -
        [DllImport("psapi", EntryPoint = "EmptyWorkingSet", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int EmptyWorkingSet(IntPtr handle);

        /// <summary>
        /// A null class name makes the lookup match on window title alone; IntPtr.Zero means the
        /// program with that per-user title is not running.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("user32")]
        public static extern bool ChangeWindowMessageFilter([In] uint msg, [In] ChangeWindowMessageFilterFlags flags);

        public enum ChangeWindowMessageFilterFlags : uint
        {
            Add = 1,
            Remove = 2,
        }

        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        /// <summary>
        /// Message numbers used with the DMS and DMR windows, kept the same as in
        /// SmartShareServiceIng.
        /// </summary>
        public const int WM_CLOSE = 0x0010;
        public const int WM_USER_DMS = 0x0BBC;
        public const int WM_USER_DMR = 0x0BBD;
        #endregion

        /// <summary>
        /// w becomes WindowIndex, read by Window_Loaded and all three button handlers. Values
        /// outside 0 to 5 keep the "ok" and "no" captions, leave the message as set in XAML, and
        /// make every button just close the window.
        /// </summary>
        public SmartShareSetting(int w)
        {
            this.InitializeComponent();
            WindowIndex = w;
        }

        string xmlPath = String.Empty;
        int WindowIndex;

        #region - Init Window -
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Topmost lasts only until the first render, when Window_ContentRendered clears it.
            this.Topmost = true;

            // The csInfo fields set here feed the title, the language file path, the window-title
            // lookups and the language argument passed to launched programs.
            csInfo.UserName = csInfo.gGetUserName();
            csCommon mCom = new csCommon();
            string LCName = "";
            csInfo.UserLang = mCom.g_Get_UserSelectedLanguage(ref LCName);
            csInfo.LCName = LCName;

            this.Title = "SmartShare Setting_" + csInfo.UserName;

            // Falls back to the English file when the user's language file is missing; if both are
            // missing every caption and message is an empty string.
            xmlPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_" + csInfo.UserLang + ".xml";
            if (System.IO.File.Exists(xmlPath) == false)
            {
                xmlPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_eng.xml";
            }

            // Default captions for modes 1 to 5; mode 0 overwrites them just below.
            this.Ok_button.Content = getXmlValue("common/ok");
            this.No_button.Content = getXmlValue("common/no");


            if (WindowIndex == 0)
            {
                this.Ok_button.Content = getXmlValue("common/confirm");
                this.No_button.Content = getXmlValue("common/cancel");
                // "@@@" in the XML text becomes a line break, so "A@@@B" shows as two lines. Mode
                // 0 puts a blank line between its two parts, while modes 1 and 2 use a single line
                // break.
                this.RebootText.Text = getXmlValue("starterror/msg4_1").Replace("@@@", System.Environment.NewLine) + System.Environment.NewLine + System.Environment.NewLine + getXmlValue("starterror/msg4_2").Replace("@@@", System.Environment.NewLine);

            }
            else if (WindowIndex == 1)
            {
                this.RebootText.Text = getXmlValue("starterror/msg1_1").Replace("@@@", System.Environment.NewLine) + System.Environment.NewLine + getXmlValue("starterror/msg1_2").Replace("@@@", System.Environment.NewLine);
            }
            else if (WindowIndex == 2)
            {
                this.RebootText.Text = getXmlValue("starterror/msg7_1").Replace("@@@", System.Environment.NewLine) + System.Environment.NewLine + getXmlValue("starterror/msg7_2").Replace("@@@", System.Environment.NewLine);
            }
            else if (WindowIndex == 3)
            {
                // Modes 3, 4 and 5 show the same message and differ only in what their buttons do.
                this.RebootText.Text = getXmlValue("starterror/msg7_3").Replace("@@@", System.Environment.NewLine);
            }
            else if (WindowIndex == 4)
            {
                this.RebootText.Text = getXmlValue("starterror/msg7_3").Replace("@@@", System.Environment.NewLine);
            }
            else if (WindowIndex == 5)
            {
                this.RebootText.Text = getXmlValue("starterror/msg7_3").Replace("@@@", System.Environment.NewLine);
            }
        }

        /// <summary>
        /// Errors from starting a process are swallowed, and the window closes in every mode,
        /// whether or not anything was started.
        /// </summary>
        private void Ok_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (WindowIndex == 0)
                {
                    // Runs shutdown through a hidden cmd window with -r (restart), -f (force
                    // running programs to close) and -t 00 (no delay).
                    Process shtDownComp = new Process();
                    shtDownComp.StartInfo.FileName = "cmd.exe";
                    shtDownComp.StartInfo.Arguments = "/c ShutDown.exe -r -f -t 00";
                    shtDownComp.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    shtDownComp.Start();


                }
                else if (WindowIndex == 1)
                {
                    // The @ before Environment is only an identifier escape. Run_ShellWait is
                    // called with bWait false, so the helper is started and not waited for; its
                    // result is not checked.
                    Run_ShellWait(@Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareRestart.exe", "start", false, ProcessWindowStyle.Normal);
                }
                else if (WindowIndex == 2)
                {
                    Run_ShellWait(@Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareRestart.exe", "start", false, ProcessWindowStyle.Normal);
                }
                else if (WindowIndex == 3)
                {
                    // Modes 3, 4 and 5 add "firewall", "firewall option" and "firewall tray" to
                    // the helper's "start" argument.
                    Run_ShellWait(@Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareRestart.exe", "start firewall", false, ProcessWindowStyle.Normal);
                }
                else if (WindowIndex == 4)
                {
                    Run_ShellWait(@Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareRestart.exe", "start firewall option", false, ProcessWindowStyle.Normal);
                }
                else if (WindowIndex == 5)
                {
                    Run_ShellWait(@Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareRestart.exe", "start firewall tray", false, ProcessWindowStyle.Normal);
                }
            }
            catch { }

            this.Close();
        }

        /// <summary>
        /// Modes 0 to 2 do nothing but close. Mode 3 starts the main program and the tray, mode 4
        /// the option program and the tray, and mode 5 the tray alone, each only when it is not
        /// already running.
        /// </summary>
        private void No_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (WindowIndex == 0)
                {

                }
                else if (WindowIndex == 1)
                {

                }
                else if (WindowIndex == 2)
                {

                }
                else if (WindowIndex == 3)
                {
                    // An existence check: the loop closes and returns on the first match, so the
                    // main program is launched only when no process by that name exists. Unlike
                    // the window-title lookups, this one matches processes of every session.
                    Process[] procs;
                    procs = Process.GetProcessesByName("SmartShare");

                    foreach (var proc in procs)
                    {
                        this.Close();
                        return;
                    }

                    // The main program gets the locale name as its argument; the tray is then
                    // started only if its per-user window is not found.
                    Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\DMC\\SmartShare.exe", csInfo.LCName);

                    IntPtr hwnd1;
                    hwnd1 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hwnd1.Equals(IntPtr.Zero))
                    {
                        Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareTray.exe", "start");
                    }
                }
                else if (WindowIndex == 4)
                {
                    IntPtr hwnd1;
                    hwnd1 = FindWindow(null, "SmartShareOption_" + csInfo.UserName);
                    if (hwnd1.Equals(IntPtr.Zero))
                    {
                        // The option program also receives the locale name, while the tray is
                        // always started with "start".
                        Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\DMS\\SmartShareOption.exe", csInfo.LCName);
                    }


                    IntPtr hwnd2;
                    hwnd2 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hwnd2.Equals(IntPtr.Zero))
                    {
                        Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareTray.exe", "start");
                    }


                }
                else if (WindowIndex == 5)
                {

                    IntPtr hwnd2;
                    hwnd2 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hwnd2.Equals(IntPtr.Zero))
                    {
                        Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareTray.exe", "start");
                    }


                }
            }
            catch { }
            this.Close();
        }

        /// <summary>
        /// Matches No_button_Click except in mode 3, where the main program is detected by its
        /// per-user window title instead of by process name.
        /// </summary>
        private void window_btn_close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (WindowIndex == 0)
                {

                }
                else if (WindowIndex == 1)
                {

                }
                else if (WindowIndex == 2)
                {

                }
                else if (WindowIndex == 3)
                {
                    IntPtr hwnd1;
                    hwnd1 = FindWindow(null, "SmartShare_" + csInfo.UserName);
                    if (hwnd1.Equals(IntPtr.Zero))
                    {
                        Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\DMC\\SmartShare.exe", csInfo.LCName);
                    }

                    IntPtr hwnd2;
                    hwnd2 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hwnd2.Equals(IntPtr.Zero))
                    {
                        Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareTray.exe", "start");
                    }

                }
                else if (WindowIndex == 4)
                {
                    IntPtr hwnd1;
                    hwnd1 = FindWindow(null, "SmartShareOption_" + csInfo.UserName);
                    if (hwnd1.Equals(IntPtr.Zero))
                    {
                        Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\DMS\\SmartShareOption.exe", csInfo.LCName);
                    }

                    IntPtr hwnd2;
                    hwnd2 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hwnd2.Equals(IntPtr.Zero))
                    {
                        Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareTray.exe", "start");
                    }

                }
                else if (WindowIndex == 5)
                {

                    IntPtr hwnd2;
                    hwnd2 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hwnd2.Equals(IntPtr.Zero))
                    {
                        Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\SmartShareTray.exe", "start");
                    }

                }
            }
            catch { }
            this.Close();
        }

        /// <summary>
        /// Reloads the file on every call; strNode is an XPath relative to the root, such as
        /// "common/ok". Returns the node's InnerText, or an empty string when the file or node is
        /// missing or loading fails.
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

        /// <summary>
        /// Starts sPath with sSilent as arguments, prefixed by a space and left out when blank.
        /// With bWait it polls HasExited every 500 ms and calls WinForms DoEvents so this thread
        /// keeps processing messages while it waits. It returns true even when sPath does not exist
        /// and nothing starts, and false only when an exception is thrown, for example from a null
        /// sSilent or a failed start.
        /// </summary>
        public bool Run_ShellWait(string sPath, string sSilent, bool bWait, ProcessWindowStyle oPWStyle)
        {
            bool bFlag = false;
            try
            {
                System.Diagnostics.Process p1 = new System.Diagnostics.Process();

                if (File.Exists(sPath))
                {
                    p1.StartInfo.FileName = sPath;
                    if (sSilent.Trim() != "")
                        p1.StartInfo.Arguments = " " + sSilent;
                    p1.StartInfo.WindowStyle = oPWStyle;
                    p1.Start();
                    if (bWait == true)
                    {
                        while (true)
                        {
                            if (p1.HasExited)
                                break;
                            System.Threading.Thread.Sleep(500);
                            System.Windows.Forms.Application.DoEvents();
                        }
                    }
                }
                bFlag = true;
            }
            catch (Exception)
            {
                bFlag = false;
            }
            return bFlag;
        }
        #endregion

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            // Drops the Topmost set in Window_Loaded once the window has been drawn.
            this.Topmost = false;
        }

        /// <summary>
        /// DragMove needs the left button held, which is checked first. The type-name test skips
        /// drags that start on a control whose type is exactly Button, so clicks on the buttons
        /// still reach their handlers.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name.ToLowerInvariant() != "button")
            {
                this.DragMove();
            }
        }
    }
}
