/*
 * Final wizard page. On load it fills six description blocks from resource strings, with each
 * "@@@" turned into a line break. Its button logs the click and then hands off to
 * csCommon.RebootStart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DMCStack.Utils;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizMainPage_4.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizMainPage_4 : UserControl
    {
        public ucWizMainPage_4()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shared logger instance; the page name is included in its message so the entry can be
        /// traced to this page.
        /// </summary>
        private ILog Logger = FileLogger.Instance;

        private void btnReboot_Click(object sender, RoutedEventArgs e)
        {
            // The click is logged before RebootStart runs, so the entry is written whatever that
            // call does next.
            Logger.Log(LogLevel.Information, "Wizard: Reboot Button Click(ucWizMainPage_4)");
            csCommon.RebootStart();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // A null FocusVisualStyle removes WPF's dashed keyboard-focus rectangle from the
            // button.
            btnReboot.FocusVisualStyle = null;

            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_End_Msg.Replace("@@@", Environment.NewLine);
            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_WMP_Msg.Replace("@@@", Environment.NewLine);

            this.Desc3.Text = SmartShare.Properties.Resources.resource_str_Wi_Restart_Msg1.Replace("@@@", Environment.NewLine);
            this.Desc4.Text = SmartShare.Properties.Resources.resource_str_Wi_Restart_Msg2.Replace("@@@", Environment.NewLine);
            this.Desc5.Text = SmartShare.Properties.Resources.resource_str_Wi_Restart_Msg3.Replace("@@@", Environment.NewLine);
            this.Desc6.Text = SmartShare.Properties.Resources.resource_str_Wi_Note_Setting.Replace("@@@", Environment.NewLine);
        }
    }
}
