/*
 * Code-behind for a wizard page with a picture, four resource text blocks, and an image that acts
 * as a checkbox for the shared flag csCommon.bCheckJoinHomeGroup. Because the flag lives outside
 * the page, Loaded paints the check image from its current value, and each mouse-down flips the
 * flag and repaints. The two bitmaps are built once per page instance and reused.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;
using System.Windows.Input;



namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// Interaction logic for ucWizSubPage_ST_2.xaml
    /// </summary>
    public partial class ucWizSubPage_ST_2 : UserControl
    {
        /// <summary>
        /// Both bitmaps are created when the page is constructed and only swapped into Source
        /// afterwards, so toggling allocates nothing.
        /// </summary>
        BitmapImage bitmapCheck = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_checked.png", UriKind.Relative));
        BitmapImage bitmapUncheck = new BitmapImage(new Uri("..\\..\\images\\wizard_Images\\w_i_unchecked.png", UriKind.Relative));

        #region Constructors & Destructors
        public ucWizSubPage_ST_2()
        {
            InitializeComponent();

        }
        #endregion

        #region ucWizSubPage1 EventHandler
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (System.IO.File.Exists(csCommon.ImagePath + "w3_3.jpg"))
            {
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_3.jpg"));
            }

            // Syncing from the flag here means a revisited or freshly created page shows the
            // choice already made, rather than the XAML default.
            if (csCommon.bCheckJoinHomeGroup)
            {
                checkJoinHomeGroup.Source = bitmapCheck;
            }
            else
            {
                checkJoinHomeGroup.Source = bitmapUncheck;
            }


            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg4.Replace("@@@", Environment.NewLine);

            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg5.Replace("@@@", Environment.NewLine);

            this.Desc3.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_N_Msg6.Replace("@@@", Environment.NewLine);

            this.Desc4.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine); 
        }

        private void checkJoinHomeGroup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is flipped first and the image then follows its new value: false becomes
            // true and shows w_i_checked.png, and true becomes false and shows w_i_unchecked.png.
            csCommon.bCheckJoinHomeGroup = !csCommon.bCheckJoinHomeGroup;
            if (csCommon.bCheckJoinHomeGroup)
            {
                checkJoinHomeGroup.Source = bitmapCheck;
            }
            else
            {
                checkJoinHomeGroup.Source = bitmapUncheck;
            }
        }
        #endregion


    }
}
