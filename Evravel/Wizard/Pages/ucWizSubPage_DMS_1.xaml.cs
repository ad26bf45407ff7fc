/*
 * Code-behind for a wizard page that shows an optional picture and three resource-driven text
 * blocks when it loads. Its button logs the click, then calls csCommon.ShowMediaControlPanel and
 * csCommon.ToTopWindow with MEDIASTREAMING. The page reads csCommon.ImagePath and
 * csCommon.SELECTTYPE but writes no shared state.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;
using DMCStack.Utils;


namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// Interaction logic for ucWizSubPage_DMS_1.xaml
    /// </summary>
    public partial class ucWizSubPage_DMS_1 : UserControl
    {
        private ILog Logger = FileLogger.Instance;

        #region Constructors & Destructors
        public ucWizSubPage_DMS_1()
        {
            InitializeComponent();

        }
        #endregion

        #region ucWizSubPage1 EventHandler
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The picture is assigned only when the file exists. A missing file therefore leaves
            // whatever source the XAML gives, instead of throwing.
            if (System.IO.File.Exists(csCommon.ImagePath + "w1_2.jpg"))
            {
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w1_2.jpg"));
            }

            btnMediastreamingPop.FocusVisualStyle = null;

            // When csCommon.SELECTTYPE is true, NextDesc is hidden; Hidden still reserves its
            // layout space.
            if (csCommon.SELECTTYPE)
            {
                NextDesc.Visibility = Visibility.Hidden;
            }

            // In the resource strings, @@@ marks a line break and is swapped for
            // Environment.NewLine before display.
            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_DMSMsg2.Replace("@@@", Environment.NewLine);

            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_DMSMsg3.Replace("@@@", Environment.NewLine);

            this.Desc3.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine);

        }

        private void btnMediastreamingPop_Click(object sender, RoutedEventArgs e)
        {
            Logger.Log(LogLevel.INFO, "Wizard: MediaControlPanel Button Click(ucWizSubPage_DMS_1)");

            csCommon.ShowMediaControlPanel();

            csCommon.ToTopWindow(csCommon.WINDOWKIND.MEDIASTREAMING);
        }

        #endregion
    }
}
