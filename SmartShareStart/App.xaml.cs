using System;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Windows;

namespace SmartShareStart
{
	/// <summary>
	/// The start-up checks: a guest account, no network or missing firewall rules get their dialog; otherwise the
	/// intro starts. MainWindow (StartupUri) then ends the process.
	/// </summary>
	public partial class App : Application
	{
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			csInfo.UserName = Environment.UserName;
			csInfo.UserLang = ssSystemInfo.GetUserLang().ToLowerInvariant();
			csInfo.LCName = CultureInfo.CurrentUICulture.Name;

			if (WindowsIdentity.GetCurrent().IsGuest)
			{
				new SmartShareError(0).ShowDialog();
			}
			else if (!NetworkInterface.GetIsNetworkAvailable())
			{
				new SmartShareError(4).ShowDialog();
			}
			else if (!csFWMgr_RS.CheckRule() || !csFWMgr_RS.CheckRule_DMSDMR())
			{
				// Its buttons run SmartShareRestart to set the rules, or start the intro and the tray.
				new SmartShareSetting(3).ShowDialog();
			}
			else
			{
				SmartShareSetting.ProcessStart(System.AppDomain.CurrentDomain.BaseDirectory + @"\DMC\SmartShareIntro.exe", "start");
			}
		}
	}
}
