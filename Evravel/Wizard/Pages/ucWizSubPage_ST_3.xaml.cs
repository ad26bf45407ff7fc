/*
 * Shows a settings wizard step made of one picture and four text blocks. On load it loads w3_4.jpg
 * from the shared image folder, if present, and fills Desc1 to Desc4 with three step messages
 * followed by the common continue prompt.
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
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.IO;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizSubPage_ST_3.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizSubPage_ST_3 : UserControl
    {
        public ucWizSubPage_ST_3()
        {
            InitializeComponent();
        }      

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Without this check, creating the BitmapImage for a missing file would throw while
            // the page loads.
            if(File.Exists(csCommon.ImagePath + "w3_4.jpg") == true)
            {
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_4.jpg"));
            }

            // Every text block goes through the same @@@-to-newline replacement, so line breaks
            // can be placed in the localized resources.
            Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg7.Replace("@@@", System.Environment.NewLine);
            Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg8.Replace("@@@", System.Environment.NewLine);
            Desc3.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg9.Replace("@@@", System.Environment.NewLine);
            // The continue prompt is the same resource used by the other wizard pages.
            Desc4.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", System.Environment.NewLine);
        }

       
    }
}
