/*
 * Fills one wizard step when the control loads: it shows w3_10.jpg from the shared image folder if
 * present and sets two text blocks from resource strings with "@@@" turned into line breaks.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizSubPage_ST_9.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizSubPage_ST_9 : UserControl
    {
        public ucWizSubPage_ST_9()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded can fire again if the control is re-added to the visual tree, and each run just
        /// reassigns the same image and texts.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (File.Exists(csCommon.ImagePath + "w3_10.jpg"))
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_10.jpg"));

            Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg8.Replace("@@@", Environment.NewLine);
            Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine);
        }
    }
}
