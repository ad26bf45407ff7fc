/*
 * Shows a modal-style window with one of two messages: the reboot notice or the user information
 * notice, chosen by the constructor flag. Only the confirm button sets IsClickOk before closing,
 * and the close button just closes. The caller reads IsClickOk after the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SmartShareIntro
{
    /// <summary>
    /// PersonalInfo.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PersonalInfo : Window
    {
        /// <summary>
        /// Stays false unless the confirm button was clicked, including when the window is closed
        /// any other way.
        /// </summary>
        public bool IsClickOk = false;

        /// <summary>
        /// The caller writes the marker file once the user confirmed the notice (IsClickOk).
        /// </summary>
        public PersonalInfo(bool reboot)
        {
            InitializeComponent();

            if (reboot)
            {
                StringResource stringResource = new StringResource();
                string strText = stringResource["resource_str_RebootMsg"];
                // "@@@" in the resource text marks where line breaks go.
                tbReboot.Text = strText.Replace("@@@", Environment.NewLine);

                // Exactly one of the two message panels is visible at a time.
                this.UserInfoMsg.Visibility = Visibility.Collapsed;
                this.RebootMsg.Visibility = Visibility.Visible;
            }
            else
            {
                this.UserInfoMsg.Visibility = Visibility.Visible;
                this.RebootMsg.Visibility = Visibility.Collapsed;
                tbUserInfo.Text = new StringResource()["resource_str_UserInfoMsg"];
            }
        }

        private void networkFailConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            IsClickOk = true;
            this.Close();
        }

        private void window_btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
   }
}
