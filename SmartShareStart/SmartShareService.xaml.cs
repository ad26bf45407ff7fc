/*
 * Yes/no window: the constructor stores a page index, and on load that index picks a title and a
 * localized message. It also sets the OK and No labels from the per-language XML file, with
 * English as the fallback and "@@@" turned into line breaks. The answer goes back through
 * DialogResult: OK sets true, while No and the title-bar close button set false. Setting it also
 * closes a window shown with ShowDialog. The window is topmost only until its content renders.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


using System.Xml;
using System.IO;

using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace SmartShareStart
{
	/// <summary>
	/// Interaction logic for SmartShareService.xaml
	/// </summary>
	public partial class SmartShareService : Window
	{
		public const int WM_CLOSE = 0x0010;
		public const int WM_USER_DMS = 0x0400 + 2900 + 100 + 4;
		public const int WM_USER_DMR = 0x0400 + 2900 + 100 + 5;

		[DllImport("psapi", CharSet = CharSet.Unicode, SetLastError = false)]  //Character set is Unicode
		public static extern int EmptyWorkingSet(IntPtr handle);  //Method to reduce the memory usage

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindow(string strClassName, string strWindowName);

		[DllImport("user32", SetLastError = true)]
		public static extern bool ChangeWindowMessageFilter(uint msg, ChangeWindowMessageFilterFlags flags);

		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessageTimeout(
			IntPtr windowHandle,
			uint Msg,
			IntPtr wParam,
			IntPtr lParam,
			SendMessageTimeoutFlags flags,
			uint timeout,
			out IntPtr result
		);

		[
			Flags
		]
		public enum SendMessageTimeoutFlags : uint
		{
			SMTO_NORMAL = 0x0,
			SMTO_BLOCK = 0x1,
			SMTO_ABORTIFHUNG = 0x2,
			SMTO_NOTIMEOUTIFNOTHUNG = 0x8
		}

		public enum ChangeWindowMessageFilterFlags : uint
		{
			Add = 1,
			Remove = 2,
		}

		string xmlPath = String.Empty;

		/// <summary>
		/// Pages 1 and 2 share a title but show different messages, and page 3 uses the Service
		/// Close title. Any other value leaves the XAML text.
		/// </summary>
		int PageIndex = 1;
		public SmartShareService(int i)
		{
			this.InitializeComponent();
			this.PageIndex = i;

		}
	
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.Topmost = true;
			xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\xml\lgss_lang_" + csInfo.UserLang + ".xml";
			if (!File.Exists(xmlPath))
			{
				xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\xml\lgss_lang_eng.xml";
			}

			Ok_button.Content = getXmlValue("common/ok");
			No_button.Content = getXmlValue("common/no");

			if (PageIndex == 1)
			{
				this.Title = "SmartShare Service_" + csInfo.UserName;
				ServiceText.Text = getXmlValue("tray/traymessbox_2").Replace("@@@", Environment.NewLine);
			}
			else if (PageIndex == 2)
			{
				this.Title = "SmartShare Service_" + csInfo.UserName;
				ServiceText.Text = getXmlValue("tray/traymessbox_1").Replace("@@@", Environment.NewLine);
			}
			else if (PageIndex == 3)
			{
				this.Title = "SmartShare Service Close_" + csInfo.UserName;
				ServiceText.Text = getXmlValue("tray/traymessbox_5").Replace("@@@", Environment.NewLine);
			}			
		}	

		private void Window_MouseMove(object sender, MouseEventArgs e)
		{
			// Dragging starts only when the press is not on a Button, so OK and No still receive
			// their clicks.
			if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name.ToLowerInvariant() != "button")
			{
				this.DragMove();
			}
		}

		private void No_button_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		/// <summary>
		/// Setting DialogResult throws InvalidOperationException when the window was opened with
		/// Show rather than ShowDialog. Here that exception is caught and ignored, so the window
		/// then stays open.
		/// </summary>
		private void Ok_button_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.DialogResult = true;

			}
			catch
			{
			}
		}

		private void window_btn_close_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		/// <summary>
		/// The file is parsed again on each call. A missing file, a missing node or any exception
		/// gives an empty string, which leaves the label or text blank.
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
	}
}
