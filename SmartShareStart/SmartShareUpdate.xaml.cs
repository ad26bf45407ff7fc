/*
 * A WPF dialog asks the user whether to run an update and reports the choice through DialogResult:
 * true for OK, false for No, a load failure or a finished animation. On load it picks a language
 * XML file from csInfo.UserLang, falling back to the English file, and fills the title, message
 * and button captions through getXmlValue. WindowIndex chooses the layout. A value of 2 docks the
 * window at the bottom-right of the work area. Any other value centers it, and only 1 allows
 * dragging. Topmost is set while loading and cleared once content has rendered.
 */
using System;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Xml;
using SmartShareStart;

namespace SmartShareStart
{
    public partial class SmartShareUpdate : Window
    {
        /// <summary>
        /// Set once in Window_Loaded and then read by every getXmlValue call. While it is still
        /// empty, File.Exists fails and each lookup returns an empty string.
        /// </summary>
        private string xmlPath = string.Empty;
        [DllImport("psapi", EntryPoint = "EmptyWorkingSet")]
        public static extern int EmptyWorkingSet(IntPtr handle);

        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        public const int WM_CLOSE = 0x0010;

        public const int WM_USER_DMS = 3004;
        public const int WM_USER_DMR = 3005;

        /// <summary>
        /// Only 1 and 2 are handled by every handler. Any other value is centered on load, cannot
        /// be dragged, and the No button leaves the dialog open.
        /// </summary>
        private int WindowIndex = 1;
        public SmartShareUpdate(int w)
        {
            InitializeComponent();
            this.WindowIndex = w;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Topmost stays on only until Window_ContentRendered clears it. The dialog comes
                // to the front when first shown but does not stay above other windows.
                this.Topmost = true;
                // For a UserLang of "kor" this becomes the base directory plus
                // \Update\xml\talnenor_lang_kor.xml. If that file is missing, the English file is
                // used instead.
                xmlPath = AppDomain.CurrentDomain.BaseDirectory + "\\Update\\xml\\talnenor_lang_" + SmartShareStart.csInfo.UserLang + ".xml";

                if (!File.Exists(xmlPath))
                {
                    xmlPath = AppDomain.CurrentDomain.BaseDirectory + "\\Update\\xml\\talnenor_lang_eng.xml";
                }

				// Each lookup reloads and parses the whole file. A missing node yields an empty
				// string, so absent entries leave blank text instead of failing the load.
				this.UpdateTitleText.Text = getXmlValue("update/title");

				// The body is built from four lookups: the description, then the sub-description,
				// then a blank line, then the update info text.
				this.UpdateText.Text = getXmlValue("update/discription") + Environment.NewLine + getXmlValue("update/subdiscription") + Environment.NewLine +
                Environment.NewLine + getXmlValue("update/updateinfo_4");

                this.Ok_button.Content = getXmlValue("common/ok");
                this.No_button.Content = getXmlValue("common/no");


                if (this.WindowIndex == 2)
                {
                    this.Title = "SmartShare Update Tray";
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                    // With a 1920x1040 work area and a 400x200 window, Left is 1520 and Top is
                    // 840, so the window's right and bottom edges meet the work area's edges.
                    this.Left = SystemParameters.WorkArea.Width - this.Width;
                    this.Top = SystemParameters.WorkArea.Height - this.Height;
                }
                else
                {
                    this.Title = "SmartShare Update";
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }

            catch
            {
                // Any exception during setup ends the dialog with a false result, the same outcome
                // as pressing No.
                DialogResult = false;
            }

        }

        private void Ok_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = true;
            }
            catch
            {
            }
        }

        private void No_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both known indexes give the same false result. The split keeps the rule that
                // other index values leave the dialog open.
                if (this.WindowIndex == 1)
                {
                    DialogResult = false;
                }
                else if (this.WindowIndex == 2)
                {
                    DialogResult = false;
                }
            }
            catch
            {
            }
        }

        private string getXmlValue(string strNode)
        {
            try
            {
                string result = "";
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading the file does not fetch any external resources the XML
                // refers to.
                doc.XmlResolver = null;

                if (File.Exists(xmlPath))
                {
                    doc.Load(xmlPath);

                    XmlNode node = doc.DocumentElement;
                    // The XPath is evaluated from the root element. For example, "common/ok"
                    // selects the ok child of the root's common child.
                    XmlNode item = node.SelectSingleNode(strNode);

                    if (item != null)
                    {
                        result = item.InnerText;
                    }
                    
                }

                return result;
            }
            catch
            {
                return string.Empty;
            }

        }


        /// <summary>
        /// Clears Topmost after the first render, which ends the bring-to-front behaviour started
        /// in Window_Loaded. The WindowIndex check does nothing.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                if (this.WindowIndex == 2)
                {
                }
            }
            catch
            {
            }

            //Trun Topmost property off
            this.Topmost = false;
        }

        /// <summary> 
        /// animation completed end
        /// DialogResult = false; 
        /// </summary> 
        private void DoubleAnimation_Completed(object sender, EventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// A second animation completion handler with the same effect as DoubleAnimation_Completed:
        /// the dialog closes with a false result.
        /// </summary>
        private void DoubleAnimation_CompletedEnd(object sender, EventArgs e)
        {
            DialogResult = false;
        }

        /// <summary> 
        /// mouse drag shift function
        /// </summary> 		
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            //If the window index is "For Windows",Enable mouse drag.
            if (this.WindowIndex == 1)
            {
                // Dragging starts only while the left button is pressed, which DragMove needs. It
                // is skipped when the event source's type name is "button", so pressing OK or No
                // does not start a drag.
                if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name.ToLowerInvariant() != "button")
                {
                    DragMove();
                }
            }
            return;

        }

        public enum ChangeWindowMessageFilterFlags : uint
        {
            Add = 1,
            Remove = 2
        }

        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

    }
}
