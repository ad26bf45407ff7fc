/*
 * Code-behind for a wizard page that shows a picture and three resource text blocks, and offers a
 * button that opens the Windows Network and Sharing Center. The click path matches the ST_11 page:
 * log, launch control.exe from the system folder with a hidden window style, and log again. It
 * then asks csCommon to raise the NETWORKCENTER window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;

using System.Management;

using System.Diagnostics;
using System.IO;


using DMCStack.Utils;


namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// Interaction logic for ucWizSubPage_ST_5.xaml
    /// </summary>
    public partial class ucWizSubPage_ST_5 : UserControl
    {
        private ILog Logger = FileLogger.Instance;
        
        #region Constructors & Destructors
        public ucWizSubPage_ST_5()
        {
            InitializeComponent();

        }
        #endregion

        #region ucWizSubPage1 EventHandler
        private void btnNetworkAndSherePop_Click(object sender, RoutedEventArgs e)
        {
            Logger.Log(LogLevel.INFO, "Wizard: NetworkAndSharingCenter Button Click(ucWizSubPage_ST_5)");

            System.Diagnostics.Process proc = new System.Diagnostics.Process();

            proc.StartInfo.FileName = System.Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\control.exe";
            proc.StartInfo.Arguments = "/name Microsoft.NetworkAndSharingCenter";
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            // Process.Start throws if control.exe cannot be started, and then the second log entry
            // and ToTopWindow are skipped.
            proc.Start();

            Logger.Log(LogLevel.INFO, "Wizard: NetworkAndSharingCenter Shown(ucWizSubPage_ST_5)");

            csCommon.ToTopWindow(csCommon.WINDOWKIND.NETWORKCENTER);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
            if (System.IO.File.Exists(csCommon.ImagePath + "w3_6.jpg"))
            {
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_6.jpg"));
            }

            // Nulling FocusVisualStyle stops WPF from drawing its dashed focus rectangle around
            // the button.
            btnNetworkAndSherePop.FocusVisualStyle = null;

            // @@@ in each resource string becomes Environment.NewLine, so one resource can span
            // several lines.
            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg1.Replace("@@@", Environment.NewLine);

            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg2.Replace("@@@", Environment.NewLine);

            this.Desc3.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine); 

        }
        #endregion


    }
}
