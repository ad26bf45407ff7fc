/*
 * Shows a localized error window chosen by an index passed to the constructor, with an OK button
 * and a close button that both just close it. On load it records the user name and selected
 * language in the shared csInfo values, then picks a language XML file under Program Files,
 * falling back to the English file. It then fills the button label, the title and the message text
 * from that file through getXmlValue. The window is forced topmost until its content has rendered,
 * and it can be dragged by any part that is not a button.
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
    public partial class SmartShareError : Window
    {
        /// <summary>
        /// Set in Window_Loaded; until then it is empty, File.Exists fails and getXmlValue returns
        /// an empty string.
        /// </summary>
        private string xmlPath = string.Empty;

        /// <summary>
        /// Only stores the index; the title and message are chosen later in Window_Loaded, once the
        /// language file is known.
        /// </summary>
        public SmartShareError(int w)
        {
            InitializeComponent();
            this.WindowIndex = w;
        }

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
        /// Selects the error shown: 0 to 4 each have a title and message, and any other value
        /// leaves both as set in the XAML.
        /// </summary>
        private int WindowIndex;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
            csInfo.UserName = csInfo.gGetUserName();
            csCommon comm = new csCommon();
            string lc = "";
            csInfo.UserLang = comm.g_Get_UserSelectedLanguage(ref lc);
            csInfo.LCName = lc;

            // The file name carries the language code, so a UserLang of "fra" gives
            // lgss_lang_fra.xml in the product's Update\xml folder.
            this.xmlPath = (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_" + csInfo.UserLang + ".xml";

            // If the English file is missing too, every getXmlValue call returns "" and the label
            // and message come out blank.
            if (File.Exists(this.xmlPath) == false)
            {
                this.xmlPath = (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                    + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_eng.xml";
            }

            this.ok_button.Content = getXmlValue("common/confirm");

            if (this.WindowIndex == 0)
            {
                this.Title = "SmartShare Guests_" + csInfo.UserName;

                // A "@@@" in the resource text marks a line break, so "A@@@B" is shown on two
                // lines.
                this.ErrorText.Text =
                this.getXmlValue("starterror/msg1_3").Replace("@@@", Environment.NewLine);
            }
            else if (this.WindowIndex == 1)
            {
                this.Title = "SmartShare DMS Error_" + csInfo.UserName;

                this.ErrorText.Text =
                    this.getXmlValue("tray/traymessbox_6").Replace("@@@", Environment.NewLine);
            }
            else if (this.WindowIndex == 2)
            {
                this.Title = "SmartShare Setup Error_" + csInfo.UserName;

                this.ErrorText.Text = this.getXmlValue("starterror/msg2_2").Replace("@@@", Environment.NewLine);
            }
            else if (this.WindowIndex == 3)
            {
                this.Title = "SmartShare NetFramework Error_" + csInfo.UserName;

                // Index 3 joins two resource entries, each with its own "@@@" breaks, separated by
                // one more line break.
                this.ErrorText.Text =
                    this.getXmlValue("starterror/msg5_1").Replace("@@@", Environment.NewLine)
                    + Environment.NewLine
                    + this.getXmlValue("starterror/msg5_2").Replace("@@@", Environment.NewLine)
                    ;
            }
            else if (this.WindowIndex == 4)
            {
                this.Title = "SmartShare Network Error_" + csInfo.UserName;

                this.ErrorText.Text = this.getXmlValue("tray/traymessbox_11").Replace("@@@", Environment.NewLine);
            }

        }

        private void ok_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void window_btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Reloads and parses the whole file on each call and returns the node's text. It returns
        /// "" when the file is missing, the node is absent or anything throws, so callers never get
        /// null.
        /// </summary>
        private string getXmlValue(string strNode)
        {
            try
            {
                string sResult = "";

                XmlDocument xDoc = new XmlDocument();
                // With no resolver, DTDs and external entities referenced by the file are not
                // fetched while loading.
                xDoc.XmlResolver = null;
                if (File.Exists(this.xmlPath))
                {
                    xDoc.Load(this.xmlPath);

                    XmlNode xLang = xDoc.DocumentElement;
                    // The path is relative to the root element, so "common/confirm" selects the
                    // first confirm child of a common child of the root.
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
            // Drops the topmost flag after the first render, so the window comes up above other
            // windows but does not stay pinned over them.
            this.Topmost = false;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // The source's exact type name is compared case-insensitively, so pressing on a Button
            // does not start a drag and its Click still fires.
            if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name.ToLowerInvariant() != "button")
            {
                this.DragMove();
            }
        }


    }
}
