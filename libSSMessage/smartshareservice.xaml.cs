/*
 * Shows a localized yes/no prompt chosen by a page index and reports the answer through
 * DialogResult. On load it records the user name and language in the shared csInfo values, picks
 * the language XML file with an English fallback, and fills both button labels, the title and the
 * prompt text from it. OK sets DialogResult to true, while No and the close button set it to
 * false. A caller reading the answer has to open the window with ShowDialog, since DialogResult
 * can only be set on a modal window. It stays topmost until rendered, and non-button areas drag
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;


namespace libSSMessage
{
    public partial class SmartShareService : Window
    {
        private string xmlPath = string.Empty;

        public const int WM_CLOSE = 0x0010;

        [DllImport("psapi", EntryPoint = "EmptyWorkingSet")]
        public static extern int EmptyWorkingSet(IntPtr handle);

        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        [DllImport("user32.dll", EntryPoint = "SendMessageTimeout", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessageTimeout(
          IntPtr windowHandle, uint Msg,
          IntPtr wParam, IntPtr lParam,
          SendMessageTimeoutFlags flags, uint timeout, out IntPtr result);

        public const int WM_USER_DMS = 0xBB4;
        public const int WM_USER_DMR = 0xBB5;

        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        /// <summary>
        /// The initial value is always replaced by the constructor. Pages 1 to 3 choose a prompt,
        /// and any other value leaves the title and text from the XAML.
        /// </summary>
        private int PageIndex = 1;

        /// <summary>
        /// Only stores the page; the texts are loaded in Window_Loaded once the language file has
        /// been chosen.
        /// </summary>
        public SmartShareService(int i)
        {
            InitializeComponent();
            this.PageIndex = i;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
            csInfo.UserName = csInfo.gGetUserName();
            csCommon comm = new csCommon();
            string lc = "";
            csInfo.UserLang = comm.g_Get_UserSelectedLanguage(ref lc);
            csInfo.LCName = lc;

            // The file name carries the language code, so "fra" gives lgss_lang_fra.xml; if that
            // file is missing, the English file is used.
            this.xmlPath = (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_" + csInfo.UserLang + ".xml";

            if (File.Exists(this.xmlPath) == false)
            {
                this.xmlPath = (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                    + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_eng.xml";
            }

            // These labels use the common/ok and common/no entries, not the common/confirm entry
            // used by the other message windows.
            this.Ok_button.Content = getXmlValue("common/ok");
            this.No_button.Content = getXmlValue("common/no");

            // Pages 1 and 2 share one title and differ only in their prompt; page 3 has its own
            // title.
            if (this.PageIndex == 1)
            {
                this.Title = "SmartShare Service_" + csInfo.UserName;

                // A "@@@" in the resource text becomes a line break, so "A@@@B" is shown on two
                // lines.
                this.ServiceText.Text =
                this.getXmlValue("tray/traymessbox_2").Replace("@@@", Environment.NewLine);
            }
            else if (this.PageIndex == 2)
            {
                this.Title = "SmartShare Service_" + csInfo.UserName;

                this.ServiceText.Text =
                    this.getXmlValue("tray/traymessbox_1").Replace("@@@", Environment.NewLine);
            }
            else if (this.PageIndex == 3)
            {
                this.Title = "SmartShare Service Close_" + csInfo.UserName;

                this.ServiceText.Text =
                    this.getXmlValue("tray/traymessbox_5").Replace("@@@", Environment.NewLine);
            }
        }

        [DllImport("user32", EntryPoint = "ChangeWindowMessageFilter")]
        public static extern bool ChangeWindowMessageFilter(uint msg, ChangeWindowMessageFilterFlags flags);
        public enum ChangeWindowMessageFilterFlags : uint
        {
            Add = 1,
            Remove = 2
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name.ToLowerInvariant() != "button")
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// In a modal window, setting DialogResult also closes the window, and ShowDialog returns
        /// false.
        /// </summary>
        private void No_button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Setting DialogResult on a window that was not opened with ShowDialog throws
        /// InvalidOperationException. Here that exception is swallowed, so the click then does
        /// nothing.
        /// </summary>
        private void Ok_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = true;
            }
            catch { }
        }

        /// <summary>
        /// Reports the same answer as the No button, and then closes the window explicitly.
        /// </summary>
        private void window_btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Reparses the file on each call and returns the node's text, or "" if the file or node is
        /// missing or anything throws.
        /// </summary>
        private string getXmlValue(string strNode)
        {
            try
            {
                string sResult = "";

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                if (File.Exists(this.xmlPath))
                {
                    xDoc.Load(this.xmlPath);

                    XmlNode xLang = xDoc.DocumentElement;
                    XmlNode xOne = xLang.SelectSingleNode(strNode);

                    if (xOne != null)
                    {
                        sResult = xOne.InnerText;
                    }
                }

                return sResult;
            }
            catch
            {
                return string.Empty;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Clears the topmost flag after first render, so the prompt comes up in front but does
            // not stay over other windows.
            this.Topmost = false;
        }
    }
}
