/*
 * Shows a confirmation dialog for restart-related situations, where a mode from 0 to 5 given to
 * the constructor picks the message and what each button does. On load it chooses a language file
 * and fills the button labels and message. Each "@@@" in the message text becomes a line break. OK
 * either reboots the machine (mode 0) or launches the restart utility with mode-specific arguments
 * (modes 1–5). No and the title close button relaunch the intro, option or tray programs for modes
 * 3–5 when their windows are absent, then close the dialog. Run_ShellWait and ProcessStart are the
 * two launch helpers: the first can poll until exit, the second waits at most one second.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SmartShareStart
{
    /// <summary>
    /// SmartShareSetting.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SmartShareSetting : Window
    {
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

        // Use this for Changing message filters in UIPI
        [DllImport("user32", EntryPoint = "ChangeWindowMessageFilter")]
        public static extern bool ChangeWindowMessageFilter(UInt32 msg, ChangeWindowMessageFilterFlags flags);

        public const int WM_CLOSE = 0x0010;
        string xmlPath = string.Empty;
        /// <summary>
        /// Mode 0–5; any other value leaves RebootText unset and makes every button just close the
        /// window.
        /// </summary>
        private int WindowIndex = 0;

        public const Int32 WM_USER_DMS = 3004;
        public const Int32 WM_USER_DMR = 3005;

        public SmartShareSetting(int w)
        {
            this.InitializeComponent();
            WindowIndex = w;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
            this.Title = "SmartShare Setting_" + csInfo.UserName;
            xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\xml\talnenor_lang_" + csInfo.UserLang + ".xml";

            if (!File.Exists(xmlPath))
            {
                xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\xml\talnenor_lang_eng.xml";
            }

            // Defaults for modes 1–5; mode 0 overwrites them just below with the confirm and
            // cancel texts.
            this.Ok_button.Content = getXmlValue("common/ok");
            this.No_button.Content = getXmlValue("common/no");
            
            if (WindowIndex == 0)
            {
                this.Ok_button.Content = getXmlValue("common/confirm");
                this.No_button.Content = getXmlValue("common/cancel");
                // "@@@" in the resource text marks line breaks, so "A@@@B" becomes A, a newline,
                // then B. Mode 0 puts a blank line between its two messages; modes 1 and 2 use a
                // single newline.
                this.RebootText.Text = getXmlValue("starterror/msg4_1").Replace("@@@", Environment.NewLine) + Environment.NewLine + Environment.NewLine + getXmlValue("starterror/msg4_2").Replace("@@@", Environment.NewLine);
            }
            else if(WindowIndex == 1)
            {
                this.RebootText.Text = getXmlValue("starterror/msg1_1").Replace("@@@", Environment.NewLine) + Environment.NewLine + getXmlValue("starterror/msg1_2").Replace("@@@", Environment.NewLine);
            }
            else if(WindowIndex == 2)
            {
                this.RebootText.Text = getXmlValue("starterror/msg7_1").Replace("@@@", Environment.NewLine) + Environment.NewLine + getXmlValue("starterror/msg7_2").Replace("@@@", Environment.NewLine);
            }
            else if(WindowIndex == 3)
            {
                // Modes 3, 4 and 5 show the same message and differ only in their button actions.
                this.RebootText.Text = getXmlValue("starterror/msg7_3").Replace("@@@", Environment.NewLine);
            }
            else if (WindowIndex == 4)
            {
                this.RebootText.Text = getXmlValue("starterror/msg7_3").Replace("@@@", Environment.NewLine);
            }
            else if (WindowIndex == 5)
            {
                this.RebootText.Text = getXmlValue("starterror/msg7_3").Replace("@@@", Environment.NewLine);
            }
        }

        private void Ok_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (WindowIndex == 0)
                {
                    Process service = new Process();
                    service.StartInfo.FileName = "cmd.exe";
                    // cmd /c runs shutdown.exe with -r (restart), -f (force running applications
                    // to close) and -t 00 (no delay), in a hidden window.
                    service.StartInfo.Arguments = "/c ShutDown.exe -r -f -t 00";
                    service.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    service.Start();
                }
                else if (WindowIndex == 1)
                {
                    // bWait is false, so this returns right after starting; modes 1–5 differ only
                    // in the argument: "start", "start", "start firewall", "start firewall option"
                    // and "start firewall tray".
                    Run_ShellWait(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareRestart.exe", "start", false, System.Diagnostics.ProcessWindowStyle.Normal);
                }
                else if (WindowIndex == 2)
                {
                    Run_ShellWait(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareRestart.exe", "start", false, System.Diagnostics.ProcessWindowStyle.Normal);
                }
                else if (WindowIndex == 3)
                {
                    Run_ShellWait(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareRestart.exe", "start firewall", false, System.Diagnostics.ProcessWindowStyle.Normal);
                }
                else if (WindowIndex == 4)
                {
                    Run_ShellWait(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareRestart.exe", "start firewall option", false, System.Diagnostics.ProcessWindowStyle.Normal);
                }
                else if (WindowIndex == 5)
                {
                    Run_ShellWait(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareRestart.exe", "start firewall tray", false, System.Diagnostics.ProcessWindowStyle.Normal);
                }
            }
            catch { }
            // Reached after any outcome of the try, since all exceptions are swallowed.
            this.Close();
        }

        private void No_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (WindowIndex == 0)
                {
                    // cancel
                }
                else if (WindowIndex == 1)
                {
                }
                else if (WindowIndex == 2)
                {
                }
                else if (WindowIndex == 3)
                {
                    // The loop body returns on the first match, so any running process with this
                    // name ends the method here and skips the launches below.
                    Process[] pname = Process.GetProcessesByName("SmartShare");
                    foreach (Process p in pname)
                    {
                        return;
                    }
                    ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\DMC\SmartShareIntro.exe", "start");

                    // The tray program is launched only when no window carries this user's tray
                    // title.
                    IntPtr hWnd6 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hWnd6 == IntPtr.Zero)
                    {
                        ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareTray.exe", "start");
                    }
                }
                else if (WindowIndex == 4)
                {
                    IntPtr hWnd7 = FindWindow(null, "SmartShareOption_" + csInfo.UserName);
                    if (hWnd7 == IntPtr.Zero)
                    {
                        // The option program receives csInfo.LCName as its command line.
                        ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\DMS\SmartShareOption.exe", csInfo.LCName);
                    }

                    IntPtr hWnd6 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hWnd6 == IntPtr.Zero)
                    {
                        ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareTray.exe", "start");
                    }
                }
                else if (WindowIndex == 5)
                {
                    IntPtr hWnd3 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hWnd3 == IntPtr.Zero)
                    {
                        ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareTray.exe", "start");
                    }
                }
            }
            catch { }
            this.Close();
        }

        /// <summary>
        /// Same actions as No for modes 4 and 5. For mode 3 it checks the main window title instead
        /// of a process name, so it never returns early and always reaches Close.
        /// </summary>
        private void window_btn_close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (WindowIndex == 0)
                {
                    // close
                }
                else if (WindowIndex == 1)
                {
                }
                else if (WindowIndex == 2)
                {
                }
                else if (WindowIndex == 3)
                {
                    IntPtr hWnd2 = FindWindow(null, "SmartShare_" + csInfo.UserName);
                    if (hWnd2 == IntPtr.Zero)
                    {
                        ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\DMC\SmartShareIntro.exe", "start");
                    }

                    IntPtr hWnd6 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hWnd6 == IntPtr.Zero)
                    {
                        ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareTray.exe", "start");
                    }
                }
                else if (WindowIndex == 4)
                {
                    IntPtr hWnd2 = FindWindow(null, "SmartShareOption_" + csInfo.UserName);
                    if (hWnd2 == IntPtr.Zero)
                    {
                        ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\DMS\SmartShareOption.exe", csInfo.LCName);
                    }

                    IntPtr hWnd6 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hWnd6 == IntPtr.Zero)
                    {
                        ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareTray.exe", "start");
                    }
                }
                else if(WindowIndex == 5)
                {
                    IntPtr hWnd3 = FindWindow(null, "SmartShareTray_" + csInfo.UserName);
                    if (hWnd3 == IntPtr.Zero)
                    {
                        ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\SmartShareTray.exe", "start");
                    }
                }
            }
            catch { }
            this.Close();
        }

        /// <summary>
        /// Loads the language file anew on each call and returns the inner text of the node at
        /// XPath strNode below the root. It returns an empty string if the file or node is absent
        /// or anything throws, and a null XmlResolver keeps external resources from being resolved.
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
        /// Starts sPath with the arguments in sSilent and optionally polls until it exits. It
        /// returns false only when an exception is thrown; if sPath does not exist nothing starts
        /// and the result is still true.
        /// </summary>
        public bool Run_ShellWait(String sPath, String sSilent, Boolean bWait, ProcessWindowStyle oPWStyle)
        {
            Boolean bResult;
            try
            {
                System.Diagnostics.Process service = new System.Diagnostics.Process();
                if (File.Exists(sPath))
                {
                    service.StartInfo.FileName = sPath;
                    if (sSilent.Trim() != "")
                    {
                        // A leading space is prepended; a blank or whitespace-only sSilent leaves
                        // Arguments empty, and a null one throws in Trim, giving false.
                        service.StartInfo.Arguments = " " + sSilent;
                    }
                    service.StartInfo.WindowStyle = oPWStyle;
                    service.Start();

                    if (bWait)
                    {
                        // Polls every 500 ms and pumps pending Windows messages with DoEvents so
                        // the window keeps processing input; the loop has no timeout.
                        while (true)
                        {
                            if (service.HasExited) break;
                            System.Threading.Thread.Sleep(500);
                            System.Windows.Forms.Application.DoEvents();
                            System.Diagnostics.Debug.WriteLine("Wait ...");
                        }
                    }
                }
                bResult = true;
            }
            catch (Exception)
            {
                bResult = false;
            }
            return bResult;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Drops the Topmost set in Window_Loaded once content is shown, so the dialog opens in
            // front but does not stay above other windows.
            this.Topmost = false;
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Dragging starts only while the left button is held and the event source's type name
            // is not "button" (case-insensitive), so presses on buttons still click. A Button
            // subclass has a different type name and would start a drag.
            if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name.ToLowerInvariant() != "button")
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Launches a program and waits up to 1000 ms on the calling thread for it to exit. Dispose
        /// only releases the Process object and does not stop the program. Launch errors, such as a
        /// missing file, are ignored.
        /// </summary>
        public static void ProcessStart(String filename, String arg)
        {
            try
            {
                Process myProcess = new Process();
                myProcess.StartInfo.FileName = filename;
                myProcess.StartInfo.Arguments = arg;
                myProcess.Start();
                myProcess.WaitForExit(1000);
                myProcess.Dispose();

            }
            catch
            {
                // Do Nothing
            }
        }
    }
}
