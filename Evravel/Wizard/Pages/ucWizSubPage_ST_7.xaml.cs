/*
 * Fills one wizard step when the control loads: it shows w3_8.jpg from the shared image folder if
 * that file exists, and sets two text blocks from resource strings, turning each "@@@" marker into
 * a line break.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizSubPage_ST_7.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizSubPage_ST_7 : UserControl
    {
        public ucWizSubPage_ST_7()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // If the file is missing, ViewImage keeps whatever the XAML gave it, and no load of an
            // absent file is tried.
            if (File.Exists(csCommon.ImagePath + "w3_8.jpg"))
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_8.jpg"));

            Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg4.Replace("@@@", Environment.NewLine);
            Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine);
        }
    }
}
