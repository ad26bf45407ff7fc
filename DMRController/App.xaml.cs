using System.Windows;

namespace DMRController
{
    /// <summary>
    /// Started by the main program as "DMRController.exe &lt;uuid&gt;" (the renderer's UDN without
    /// "uuid:"); without it there is nothing to control.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            if (e.Args.Length == 0)
            {
                Shutdown();
                return;
            }

            MainWindow = new MainWindow(e.Args[0]);
            MainWindow.Show();
        }
    }
}
