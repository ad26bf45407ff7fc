using System.Windows;

namespace SmartShareIntro
{
    /// <summary>
    /// Started as "SmartShareIntro.exe &lt;pid of the main program&gt;" or "SmartShareIntro.exe start";
    /// both open the intro. On the first run the personal-information notice comes first, and the
    /// marker that it was shown is written only once the user confirmed it.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            if (!infoFile.Interface.InfoFileCheck())
            {
                PersonalInfo notice = new PersonalInfo(false);
                notice.ShowDialog();
                if (!notice.IsClickOk)
                {
                    Shutdown();
                    return;
                }
                infoFile.Interface.CreateIfoFile();
            }

            ShutdownMode = ShutdownMode.OnLastWindowClose;
            MainWindow = new IntroWindow();
            MainWindow.Show();
        }
    }
}
