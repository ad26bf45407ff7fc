/*
 * Fills one wizard step when the control loads: it shows w3_9.jpg from the shared image folder if
 * present, then fills four text blocks from resource strings, the last being the continue prompt
 * that the other steps also use.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizSubPage_ST_8.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizSubPage_ST_8 : UserControl
    {
        public ucWizSubPage_ST_8()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (File.Exists(csCommon.ImagePath + "w3_9.jpg"))
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_9.jpg"));

            // Each "@@@" becomes Environment.NewLine, so a resource value "A@@@B" shows A and B on
            // separate lines.
            Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg5.Replace("@@@", Environment.NewLine);
            Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg6.Replace("@@@", Environment.NewLine);
            Desc3.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg7.Replace("@@@", Environment.NewLine);
            Desc4.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine);
        }
    }
}
