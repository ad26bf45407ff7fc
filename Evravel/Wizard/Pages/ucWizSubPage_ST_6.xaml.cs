/*
 * Code-behind for a wizard page that, on load, shows an optional picture and fills two text blocks
 * from resources. It defines only the Loaded handler and keeps no state.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;


namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// Interaction logic for ucWizSubPage_ST_6.xaml
    /// </summary>
    public partial class ucWizSubPage_ST_6 : UserControl
    {
        #region Constructors & Destructors
        public ucWizSubPage_ST_6()
        {
            InitializeComponent();
        }
        #endregion

        #region ucWizSubPage1 EventHandler
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // A missing picture file is skipped, leaving the ViewImage source from the XAML.
            if (System.IO.File.Exists(csCommon.ImagePath + "w3_7.jpg"))
            {
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_7.jpg"));
            }

            // The @@@ marker in the resource text is replaced by Environment.NewLine.
            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg3.Replace("@@@", Environment.NewLine);

            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine); 

        }
        #endregion
    }
}
