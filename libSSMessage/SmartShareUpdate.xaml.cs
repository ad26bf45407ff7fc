/*
 * A WPF confirmation window asks whether to update and takes its wording from a per-language XML
 * file. Window_Loaded first works out the user's language and sets xmlPath, which getXmlValue
 * needs, then fills the title, body and buttons. WindowIndex picks the variant: 1 is a centred,
 * draggable dialog, and 2 is a popup in the bottom-right corner that slides in with the
 * "Animation" storyboard and out with "AnimationEnd". Only the OK button sets DialogResult to
 * true. Every other exit sets it to false.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Xml;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Management;

namespace libSSMessage
{
    /// <summary>
    /// SmartShareUpdate.xaml에 대한 상호 작용 논리
    /// </summary>
	public partial class SmartShareUpdate : Window
	{
		public const int WM_CLOSE = 0x10;
		public const int WM_USER_DMS = 0x0BBC;
		public const int WM_USER_DMR = 0x0BBD;
		string xmlPath = String.Empty;
		/// <summary>
		/// Defaults to 1. Values other than 1 or 2 get the centred title, but the No button then
		/// does nothing.
		/// </summary>
		int WindowIndex = 1;

        public SmartShareUpdate(int w)
        {
            InitializeComponent();
			WindowIndex = w;
        }

		[DllImport("psapi")]
		public static extern int EmptyWorkingSet(IntPtr handle);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindow(String strClassName, String strWindowName);

		void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				this.Topmost = true;
                csInfo.UserName = csInfo.gGetUserName();
                csCommon common = new csCommon();
                string LCName = "";
                csInfo.UserLang = common.g_Get_UserSelectedLanguage(ref LCName);
                csInfo.LCName = LCName;

				// The file name is built from the language code, so a code such as "eng" gives
				// lgss_lang_eng.xml; if that file is missing, the English file is used.
				xmlPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_"
                                + csInfo.UserLang + ".xml";

                if (!System.IO.File.Exists(xmlPath))
                {
                    xmlPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\SELSALIO Software\\SELSALIO Smart Share\\Update\\xml\\lgss_lang_eng.xml";
                }
                
				UpdateTitleText.Text = getXmlValue("update/title");
				UpdateText.Text = getXmlValue("update/discription") + Environment.NewLine + getXmlValue("update/subdiscription") + Environment.NewLine + Environment.NewLine + getXmlValue("update/updateinfo_4");
				Ok_button.Content = getXmlValue("common/ok");
				No_button.Content = getXmlValue("common/no");

				if (WindowIndex == 2)
				{
					this.Title = "SmartShare Update Tray";
					this.WindowStartupLocation = WindowStartupLocation.Manual;
					// Places the window flush with the work area's bottom-right corner; for
					// example, a 1920x1040 work area and a 300x150 window give Left 1620 and Top
					// 890.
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
				// Any failure while loading closes the window with a false result.
				this.DialogResult = false;
			}
		}

		void Ok_button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				this.DialogResult = true;
			}
			catch
			{
			}
		}
		
		void No_button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				if (WindowIndex == 1)
					this.DialogResult = false;
				else if (WindowIndex == 2)
				{
					// The tray variant does not close here; it plays the closing storyboard and
					// leaves the close to the animation's completion handler.
					System.Windows.Media.Animation.Storyboard StBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("AnimationEnd");
					BeginStoryboard(StBoard);
				}
			}
			catch
			{
			}
		}

	    /// <summary>
	    /// Reloads and parses the file on every call, with strNode read as an XPath relative to the
	    /// root element, such as "common/ok"; a missing file, a missing node or a parse error all
	    /// yield an empty string.
	    /// </summary>
	    private string getXmlValue(string strNode)
		{
			try
			{
				string retXmlValue = "";
				System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();

				if (System.IO.File.Exists(xmlPath))
				{
					xmldoc.Load(xmlPath);
					System.Xml.XmlNode node = xmldoc.DocumentElement;
					System.Xml.XmlNode nodeValue = node.SelectSingleNode(strNode);

					if (nodeValue != null)
					{
						retXmlValue = nodeValue.InnerText;
					}
				}
				return retXmlValue;
			}
			catch
			{
				return String.Empty;
			}
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			try
			{
				if (WindowIndex == 2)
				{
					System.Windows.Media.Animation.Storyboard StBoard = (System.Windows.Media.Animation.Storyboard)this.FindResource("Animation");
					BeginStoryboard(StBoard);
				}
        }
			catch
			{
			}
			// Runs even if the storyboard fails, so the window starts above others but is not kept
			// on top.
			this.Topmost = false;
		}

		private void DoubleAnimation_Completed(object sender, EventArgs e)
		{
			// The completion of this wired animation closes the window as declined.
			this.DialogResult = false;
		}

		private void DoubleAnimation_CompletedEnd(object sender, EventArgs e)
		{
			this.DialogResult = false;
		}

		private void Window_MouseMove(object sender, MouseEventArgs e)
		{
			if (WindowIndex == 1)
			{
				// Only the dialog variant is draggable; presses on controls whose type is Button
				// are skipped so clicks still reach them.
				if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name.ToLowerInvariant() != "button")
				{
					this.DragMove();
				}
			}
		}
	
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
			Remove = 2u
        }
    }
}
