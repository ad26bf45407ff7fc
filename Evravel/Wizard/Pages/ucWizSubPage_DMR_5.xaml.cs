/*
 * Shows the fifth DMR wizard step. On load it puts w2_4.jpg into the image control, resized to the
 * picture, and sets the step message and the shared continue prompt. A missing image file leaves
 * the control blank without affecting the text.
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
    /// ucWizSubPage_DMR_5.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizSubPage_DMR_5 : UserControl
    {
        public ucWizSubPage_DMR_5()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {            
            // The file check guards the BitmapImage constructor, which would otherwise fail on a
            // missing file while the page loads.
            if (File.Exists(csCommon.ImagePath + "w2_4.jpg") == true)
            {
                ImageSource imgsrc = new BitmapImage(new Uri(csCommon.ImagePath + "w2_4.jpg"));

                // Width and Height come from the decoded bitmap in device-independent units, not
                // raw pixels.
                ViewImage.Width = imgsrc.Width;
                ViewImage.Height = imgsrc.Height;

                ViewImage.Source = imgsrc;
            }

            // Each @@@ in the localized text becomes a platform newline, so one resource string
            // can span several lines.
            Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_DMR_Msg5.Replace("@@@", System.Environment.NewLine);
            Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", System.Environment.NewLine);
        }
    }
}
