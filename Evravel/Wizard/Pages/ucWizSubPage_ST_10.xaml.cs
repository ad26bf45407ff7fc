/*
 * Code-behind for the closing wizard page, which fills six text blocks from resources when loaded
 * and offers a reboot button. Clicking the button writes an INFO log entry and then hands off to
 * csCommon.RebootStart. The page keeps no state of its own beyond the logger.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using Microsoft.Win32;
using DMCStack.Utils;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// Interaction logic for ucWizSubPage_ST_10.xaml
    /// </summary>
    public partial class ucWizSubPage_ST_10 : UserControl
    {
        #region Member
        private ILog Logger = FileLogger.Instance;
        #endregion

        #region Constructors & Destructors
        public ucWizSubPage_ST_10()
        {
            InitializeComponent();


        }
        #endregion

        #region ucWizSubPage3_1 EventHandler


        private void btnReboot_Click(object sender, RoutedEventArgs e)
        {
            // The entry is written before RebootStart, so the click is logged before any reboot
            // work begins.
            Logger.Log(LogLevel.INFO, "Wizard: Reboot Button Click(ucWizSubPage_ST_10)");

            csCommon.RebootStart();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting FocusVisualStyle to null removes the dashed focus rectangle that WPF draws
            // around the button on keyboard focus.
            btnReboot.FocusVisualStyle = null;

            // Each resource string uses @@@ as a line-break marker, which is replaced with
            // Environment.NewLine before display.
            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_End_Msg.Replace("@@@", Environment.NewLine);

            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_WMP_Msg.Replace("@@@", Environment.NewLine);

            this.Desc3.Text = SmartShare.Properties.Resources.resource_str_Wi_Restart_Msg1.Replace("@@@", Environment.NewLine);

            this.Desc4.Text = SmartShare.Properties.Resources.resource_str_Wi_Restart_Msg2.Replace("@@@", Environment.NewLine);

            this.Desc5.Text = SmartShare.Properties.Resources.resource_str_Wi_Restart_Msg3.Replace("@@@", Environment.NewLine);

            this.Desc6.Text = SmartShare.Properties.Resources.resource_str_Wi_Note_Setting.Replace("@@@", Environment.NewLine); 

        }
        #endregion
    }
}
