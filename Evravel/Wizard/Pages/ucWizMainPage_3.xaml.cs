/*
 * Option page whose two choices drive the shared csCommon.STSettingValue flag. Clicking the first
 * item sets the flag to true and clicking the second sets it to false. Each handler also swaps the
 * enabled and disabled icons and the FontColor_Set and FontColor_NotSet brushes on both items, so
 * only the chosen one looks selected. Loading the page makes the first choice the default and
 * fills two description blocks from resources.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Evravel.Subtitle;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizMainPage_3.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizMainPage_3 : UserControl
    {
        public ucWizMainPage_3()
        {
            InitializeComponent();
        }

        HomeGroup hg = new HomeGroup();

        #region :::::::::::: Left Menu Events :::::::::::::::::::::::::::

        /// <summary>
        /// Clears the flag, then marks item 2 as selected and item 1 as not selected. The flag and
        /// the visuals are changed in one handler so they cannot disagree.
        /// </summary>
        private void menu_img2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            csCommon.STSettingValue = false;
            menu_img2.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_enable.png", UriKind.Relative));
            strmenu2.Foreground = new SolidColorBrush(csCommon.FontColor_Set);
            menu_img1.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_disable.png", UriKind.Relative));
            strmenu1.Foreground = new SolidColorBrush(csCommon.FontColor_NotSet);
        }

        /// <summary>
        /// Sets the flag, then repaints item 1 as selected and item 2 as not selected.
        /// </summary>
        private void menu_img1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            csCommon.STSettingValue = true;
            menu_img1.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_enable.png", UriKind.Relative));
            strmenu1.Foreground = new SolidColorBrush(csCommon.FontColor_Set);
            menu_img2.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_disable.png", UriKind.Relative));
            strmenu2.Foreground = new SolidColorBrush(csCommon.FontColor_NotSet);
        }

        /// <summary>
        /// This runs on every Loaded event, not only the first. Coming back to the page restores
        /// true and the first item, dropping an earlier choice of the second.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            csCommon.STSettingValue = true;
            menu_img1.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_enable.png", UriKind.Relative));
            menu_img2.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_disable.png", UriKind.Relative));
            strmenu1.Foreground = new SolidColorBrush(csCommon.FontColor_Set);
            strmenu2.Foreground = new SolidColorBrush(csCommon.FontColor_NotSet);

            // Each "@@@" in the resource text becomes Environment.NewLine before display.
            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_STMsg.Replace("@@@", Environment.NewLine);
            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Note_Subtitle.Replace("@@@", Environment.NewLine);
        }

        #endregion 
    }
}
