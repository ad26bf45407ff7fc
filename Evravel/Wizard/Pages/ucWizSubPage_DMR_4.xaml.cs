/*
 * Shows the fourth DMR wizard step. On load it displays w2_3.jpg from the shared image folder,
 * sized to the picture, and fills two text blocks from localized resources. If the file is
 * missing, the image stays empty but the text is still set.
 */
using System;
using SmartShare.Properties;


using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.IO;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizSubPage_DMR_4.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizSubPage_DMR_4 : UserControl
    {
        public ucWizSubPage_DMR_4()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (File.Exists(csCommon.ImagePath + "w2_3.jpg") == true)
            {
                // The file name is appended straight to ImagePath, so that path must end with its
                // own separator and be absolute, since Uri rejects relative paths.
                ImageSource imgsrc = new BitmapImage(new Uri(csCommon.ImagePath + "w2_3.jpg"));

                // BitmapImage reports its size in device-independent units, so the control takes
                // the picture's natural size at its DPI.
                ViewImage.Width = imgsrc.Width;
                ViewImage.Height = imgsrc.Height;

                ViewImage.Source = imgsrc;
            }

            // The resource strings use @@@ as a line-break marker, which is replaced here.
            Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_DMR_Msg4.Replace("@@@", System.Environment.NewLine);
            Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", System.Environment.NewLine);
        }
    }
}
