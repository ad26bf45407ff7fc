/*
 * Information window that sets a localized confirm label and a version string in its constructor.
 * The label comes from a per-language XML file under Update\xml, falling back to the English file.
 * The version is read from the registry's .DEFAULT user hive, with a fixed string when it cannot
 * be read. The window is topmost only until it renders, can be dragged from non-button areas and
 * closes from either button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using System.Xml;
using System.IO;
using System.Windows.Input;

namespace SmartShareStart
{
	/// <summary>
	/// Interaction logic for SmartShareInfo.xaml
	/// </summary>
	public partial class SmartShareInfo : Window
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

		public SmartShareInfo()
		{
			this.InitializeComponent();
			// Topmost is cleared in Window_ContentRendered, so the window appears above others
			// when first shown and can then be covered.
			this.Topmost = true;
			this.Title = "SmartShare Information_" + csInfo.UserName;

			xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\xml\lgss_lang_" + csInfo.UserLang + ".xml";
			if (!File.Exists(xmlPath))
			{
				xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Update\xml\lgss_lang_eng.xml";
			}

			ok_button.Content = getXmlValue("common/confirm");
			VersionText.Text = GetMainVersion();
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
		/// Opens the .DEFAULT key under HKEY_USERS read-only. A missing Version value yields one
		/// fixed string. A missing key makes OpenSubKey return null, so GetValue throws and the
		/// catch returns the other fixed string.
		/// </summary>
		private string GetMainVersion()
		{
			try
			{
				string newVer = string.Empty;
				RegistryKey rKey;
				string keyPath = @".DEFAULT\\Software\\LGE\\SELSALIO Smart Share\\Parameters";
				rKey = Registry.Users.OpenSubKey(keyPath, false);
				object rValue = rKey.GetValue("Version", null);
				if (rValue == null)
				{
					newVer = "2.01.1109.0101";
				}
				else
				{
					newVer = rValue.ToString();
				}
				return newVer;
			}
			catch
			{
				return "2.1.1109.0101";               
			}
		}

		private string getXmlValue(string strNode)
		{
			try
			{
				string str1 = "";
				XmlDocument xmlDoc = new XmlDocument();
				// A null resolver stops the loader from fetching any external DTD or entity that
				// the file references.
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

		private void Window_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Name.ToLowerInvariant() != "button")
			{
				this.DragMove();
			}
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			this.Topmost = false;
		}
	}
}
