/*
 * Code-behind for a wizard page with no controls of its own to act on. When loaded, it shows an
 * optional picture and fills four text blocks from resources, the last being the shared continue
 * message.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;


namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// Interaction logic for ucWizSubPage_ST_3.xaml
    /// </summary>
    public partial class ucWizSubPage_ST_3 : UserControl
    {


        #region Constructors & Destructors
        public ucWizSubPage_ST_3()
        {
            InitializeComponent();

        }
        #endregion

        #region ucWizSubPage1 EventHandler
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The picture is assigned only if the file exists under csCommon.ImagePath, so a
            // missing file is not an error.
            if (System.IO.File.Exists(csCommon.ImagePath + "w3_4.jpg"))
            {
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_4.jpg"));
            }

            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg7.Replace("@@@", Environment.NewLine);

            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg8.Replace("@@@", Environment.NewLine);

            this.Desc3.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg9.Replace("@@@", Environment.NewLine);

            this.Desc4.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine); 
        }
        #endregion


    }
}
