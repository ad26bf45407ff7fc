/*
 * Option page whose two choices set the shared csCommon.DMRSettingValue flag: the first choice
 * sets it to true and the second to false. Each click handler writes the flag and then repaints
 * both items together, so the chosen item shows the enabled icon in FontColor_Set and the other
 * shows the disabled icon in FontColor_NotSet. On load the page selects the first choice and fills
 * two description blocks from resource strings.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizMainPage_2.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizMainPage_2 : UserControl
    {
        public ucWizMainPage_2()
        {
            InitializeComponent();
        }

        #region :::::::::::: Left Menu Events :::::::::::::::::::::::::::

        /// <summary>
        /// The second choice clears the flag. Both items are updated in the same handler, so the
        /// pair never shows two selected items.
        /// </summary>
        private void menu_img2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            csCommon.DMRSettingValue = false;
            menu_img2.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_enable.png", UriKind.Relative));
            strmenu2.Foreground = new SolidColorBrush(csCommon.FontColor_Set);
            menu_img1.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_disable.png", UriKind.Relative));
            strmenu1.Foreground = new SolidColorBrush(csCommon.FontColor_NotSet);
        }

        private void menu_img1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            csCommon.DMRSettingValue = true;
            menu_img1.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_enable.png", UriKind.Relative));
            strmenu1.Foreground = new SolidColorBrush(csCommon.FontColor_Set);
            menu_img2.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_disable.png", UriKind.Relative));
            strmenu2.Foreground = new SolidColorBrush(csCommon.FontColor_NotSet);
        }

        /// <summary>
        /// Loaded can fire again whenever the page re-enters the visual tree. Returning to the page
        /// therefore resets the flag to true and reselects the first item, whatever was picked
        /// before.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            csCommon.DMRSettingValue = true;
            menu_img1.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_enable.png", UriKind.Relative));
            menu_img2.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_disable.png", UriKind.Relative));
            strmenu1.Foreground = new SolidColorBrush(csCommon.FontColor_Set);
            strmenu2.Foreground = new SolidColorBrush(csCommon.FontColor_NotSet);

            // The resource strings mark line breaks with "@@@", so "A@@@B" is shown as two lines.
            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_DMRMsg1.Replace("@@@", Environment.NewLine);
            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Note_DMR.Replace("@@@", Environment.NewLine);
        }

        #endregion 
    }
}
