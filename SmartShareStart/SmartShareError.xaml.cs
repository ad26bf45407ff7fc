/*
 * Error window whose constructor stores an index; on load, that index picks a title and a
 * localized message. Message text is read by XPath from a per-language XML file under the
 * application's Update\xml folder, falling back to the English file, and "@@@" markers become line
 * breaks. The window is topmost only until its content renders and can be dragged from any
 * non-button area. Both buttons just close it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Interop;
using System.Runtime.InteropServices;

using System.Xml;
using System.IO;

namespace SmartShareStart
{
	/// <summary>
	/// Interaction logic for SmartShareError.xaml
	/// </summary>
	public partial class SmartShareError : Window
	{
		public const int WM_CLOSE = 0x0010;
		public const int WM_USER_DMS = 0x0400 + 2900 + 100 + 4;
		public const int WM_USER_DMR = 0x0400 + 2900 + 100 + 5;

		[DllImport("psapi", CharSet = CharSet.Unicode, SetLastError = false)]  //Character set is Unicode
		public static extern int EmptyWorkingSet(IntPtr handle);  //Method to reduce the memory usage

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindow(string strClassName, string strWindowName);

		[ DllImport( "user32.dll" , CharSet = CharSet.Auto , SetLastError = true )]
		public static extern IntPtr SendMessageTimeout(
			IntPtr windowHandle ,
			uint Msg ,
			IntPtr wParam ,
			IntPtr lParam ,
			SendMessageTimeoutFlags flags ,
			uint timeout ,
			out IntPtr result
		);

		/// <summary>
		/// The values match the Win32 SMTO_ flags, so members can be OR-combined and passed to
		/// SendMessageTimeout.
		/// </summary>
		[
			Flags
		]
		public enum SendMessageTimeoutFlags : uint
		{
			SMTO_NORMAL = 0x0 ,
			SMTO_BLOCK = 0x1 ,
			SMTO_ABORTIFHUNG = 0x2 ,
			SMTO_NOTIMEOUTIFNOTHUNG = 0x8
		}

		string xmlPath = String.Empty;
		/// <summary>
		/// Read in Window_Loaded: values 0 to 4 each map to a title and message key, and any other
		/// value leaves the title and text from the XAML.
		/// </summary>
		int WindowIndex = 0;
		public SmartShareError(int w)
		{
			this.InitializeComponent();
			this.WindowIndex = w;

		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.Topmost = true;
			// The path is rebuilt on every load. If the file for csInfo.UserLang is absent, the
			// English file is used, and if that is missing too, every lookup returns an empty
			// string.
			xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\xml\lgss_lang_" + csInfo.UserLang + ".xml";
			if (!File.Exists(xmlPath))
			{
				xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\xml\lgss_lang_eng.xml";
			}

			ok_button.Content = getXmlValue("common/confirm");
			
			if (WindowIndex == 0)
			{
				this.Title = "SmartShare Guests_" + csInfo.UserName;
				ErrorText.Text = getXmlValue("starterror/msg1_3").Replace("@@@", Environment.NewLine);
			}
			else if (WindowIndex == 1)
			{
				this.Title = "SmartShare DMS Error_" + csInfo.UserName;
				ErrorText.Text = getXmlValue("tray/traymessbox_6").Replace("@@@", Environment.NewLine);
			}
			else if (WindowIndex == 2)
			{
				this.Title = "SmartShare Setup Error_" + csInfo.UserName;
				ErrorText.Text = getXmlValue("starterror/msg2_2").Replace("@@@", Environment.NewLine); 
			}
			else if (WindowIndex == 3)
			{
				this.Title = "SmartShare NetFramework Error_" + csInfo.UserName;
				// Index 3 joins two messages with a line break between them, and each has its own
				// @@@ markers expanded.
				ErrorText.Text = getXmlValue("starterror/msg5_1").Replace("@@@", Environment.NewLine) + Environment.NewLine + getXmlValue("starterror/msg5_2").Replace("@@@" , Environment.NewLine);
			}
			else if (WindowIndex == 4)
			{
				this.Title = "SmartShare Network Error_" + csInfo.UserName;
				ErrorText.Text = getXmlValue("tray/traymessbox_11").Replace("@@@" , Environment.NewLine); 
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
		/// Loads and parses the whole file on each call. strNode is an XPath relative to the root
		/// element, so "common/confirm" selects root/common/confirm. A missing node gives "", and
		/// any parse or I/O exception is caught and also gives "".
		/// </summary>
		private string getXmlValue(string strNode)
		{
			try
			{
				string str1 = "";
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				if (File.Exists(xmlPath))
				{
					xmlDoc.Load(xmlPath);
					XmlNode xn1 = xmlDoc.DocumentElement;
					XmlNode xn2 = xn1.SelectSingleNode(strNode);

					if (xn2 != null)
					{
						str1 = xn2.InnerText;
					}
				}
				return str1;
			}
			catch
			{
				return string.Empty;
			}
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			this.Topmost = false;
		}

		private void Window_MouseMove(object sender, MouseEventArgs e)
		{
			// A press on a Button must not start DragMove, so buttons still get their clicks. The
			// check compares the source's type name with "button" case-insensitively.
			if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name.ToLowerInvariant() != "button")
			{
				this.DragMove();
			}
		}	
	}
}
