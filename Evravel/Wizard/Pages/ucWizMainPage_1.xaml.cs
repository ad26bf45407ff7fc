using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// The media streaming (DMS) step's main page: the first option turns streaming on, the second
    /// leaves it off. Laid out as ucWizMainPage_2 is for the renderer step.
    /// </summary>
    public partial class ucWizMainPage_1 : UserControl
    {
        public ucWizMainPage_1()
        {
            InitializeComponent();
        }

        private void menu_img2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            csCommon.DMSSettingValue = false;
            ShowChoice(menu_img2, strmenu2, menu_img1, strmenu1);
        }

        private void menu_img1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            csCommon.DMSSettingValue = true;
            ShowChoice(menu_img1, strmenu1, menu_img2, strmenu2);
        }

        /// <summary>
        /// Each load resets the choice to the first option.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            csCommon.DMSSettingValue = true;
            ShowChoice(menu_img1, strmenu1, menu_img2, strmenu2);

            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_DMSMsg1.Replace("@@@", Environment.NewLine);
            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Note_DMS.Replace("@@@", Environment.NewLine);
        }

        private static void ShowChoice(Image chosenImage, TextBlock chosenText, Image otherImage, TextBlock otherText)
        {
            chosenImage.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_enable.png", UriKind.Relative));
            chosenText.Foreground = new SolidColorBrush(csCommon.FontColor_Set);
            otherImage.Source = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_option_disable.png", UriKind.Relative));
            otherText.Foreground = new SolidColorBrush(csCommon.FontColor_NotSet);
        }
    }
}
