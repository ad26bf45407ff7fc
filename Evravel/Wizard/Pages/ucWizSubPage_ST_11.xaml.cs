/*
 * Code-behind for a wizard page that shows a picture and four resource text blocks, and offers a
 * button to open the Windows Network and Sharing Center. The click handler logs, then starts
 * control.exe from the system folder with the canonical name for that panel. It logs again and
 * finally asks csCommon to bring the NETWORKCENTER window forward.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;

using System.Diagnostics;
using DMCStack.Utils;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// Interaction logic for ucWizSubPage_ST_11.xaml
    /// </summary>
    public partial class ucWizSubPage_ST_11 : UserControl
    {
        private ILog Logger = FileLogger.Instance;
        
        #region Constructors & Destructors
        public ucWizSubPage_ST_11()
        {
            InitializeComponent();

        }
        #endregion

        #region ucWizSubPage1 EventHandler

        private void btnNetworkAndSherePop_Click(object sender, RoutedEventArgs e)
        {
            Logger.Log(LogLevel.INFO, "Wizard: NetworkAndSharingCenter Button Click(ucWizSubPage_ST_11)");

            System.Diagnostics.Process proc = new System.Diagnostics.Process();

            // The full system-folder path is used instead of relying on the search path to find
            // control.exe.
            proc.StartInfo.FileName = System.Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\control.exe";
            proc.StartInfo.Arguments = "/name Microsoft.NetworkAndSharingCenter";
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            // Process.Start throws if control.exe cannot be launched; in that case neither the
            // second log entry nor the ToTopWindow call runs.
            proc.Start();

            // Start returns once the process is launched, so this entry records the launch, not
            // that the panel window is already visible.
            Logger.Log(LogLevel.INFO, "Wizard: NetworkAndSharingCenter Shown(ucWizSubPage_ST_11)");

            csCommon.ToTopWindow(csCommon.WINDOWKIND.NETWORKCENTER);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            if (System.IO.File.Exists(csCommon.ImagePath + "w3_11.jpg"))
            {
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_11.jpg"));
            }

            btnNetworkAndSherePop.FocusVisualStyle = null;

            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg1.Replace("@@@", Environment.NewLine);

            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg2.Replace("@@@", Environment.NewLine);

            this.Desc3.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg9.Replace("@@@", Environment.NewLine);

            this.Desc4.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine); 

        }
        #endregion


    }
}
