/*
 * Shows an information window with the program version, an OK button and a close button, both of
 * which just close it. Everything is set up in the constructor: it records the user name and
 * language in the shared csInfo values and picks the language XML file, falling back to English.
 * It then fills the OK label from that file and the version text from the registry through
 * GetMainVersion. The window stays topmost until its content has rendered, and non-button areas
 * drag it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using System.Xml;

namespace libSSMessage
{
    public partial class SmartShareInfo : Window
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

        public const int WM_USER_DMS = 0xBB4;
        public const int WM_USER_DMR = 0xBB5;

        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        /// <summary>
        /// Unlike the other message windows, setup runs in the constructor, so csInfo and the texts
        /// are filled before the window is shown.
        /// </summary>
        public SmartShareInfo()
        {
            InitializeComponent();
            this.Topmost = true;
            csInfo.UserName = csInfo.gGetUserName();
            csCommon comm = new csCommon();
            string lc = "";
            csInfo.UserLang = comm.g_Get_UserSelectedLanguage(ref lc);
            csInfo.LCName = lc;
            this.Title = "SmartShare Information_" + csInfo.UserName;

            // Built from the language code just read; a UserLang of "fra" gives lgss_lang_fra.xml,
            // and a missing file switches to the English one.
            this.xmlPath = (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_" + csInfo.UserLang + ".xml";

            if (File.Exists(this.xmlPath) == false)
            {
                this.xmlPath = (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                    + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_eng.xml";
            }

            this.ok_button.Content = getXmlValue("common/confirm");

            this.VersionText.Text = this.GetMainVersion();
        }

        [DllImport("user32", EntryPoint = "ChangeWindowMessageFilter")]
        public static extern bool ChangeWindowMessageFilter(uint msg, ChangeWindowMessageFilterFlags flags);
        public enum ChangeWindowMessageFilterFlags : uint
        {
            Add = 1,
            Remove = 2
        }

        private void ok_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Reads the Version value from the default user hive and returns it as text. A built-in
        /// version string is returned when the value is absent or when any step throws.
        /// </summary>
        private string GetMainVersion()
        {
            try
            {
                string sRes = string.Empty;
                RegistryKey key;
                string keyPath = ".DEFAULT\\\\Software\\\\LGE\\\\SELSALIO Smart Share\\\\Parameters";
                // Opened read-only; if the key is missing, OpenSubKey returns null, the GetValue
                // call throws, and the catch supplies the result.
                key = Registry.Users.OpenSubKey(keyPath, false);
                object _ssVal = key.GetValue("Version", null);

                if (_ssVal == null)
                    sRes = "2.01.1109.0101";
                else
                    sRes = _ssVal.ToString();

                return sRes;
            }
            catch
            {
                return "2.1.1109.0101";
            }
        }
        private void window_btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Loads the file on every call and returns the node text, or "" for a missing file, a
        /// missing node or any exception.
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
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Pressing on a control whose type name is "button", in any case, does not drag, so
            // buttons stay clickable.
            if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name.ToLowerInvariant() != "button")
            {
                this.DragMove();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The window is topmost only until first render, so it appears in front without
            // staying above other windows.
            this.Topmost = false;
        }
    }
}
