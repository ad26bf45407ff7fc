/*
 * Wizard page that opens Windows Media Player and shows guidance chosen by
 * csCommon.WMPRecommendSetting. The button starts the player and calls csCommon.ToTopWindow with
 * NETWORKCENTER only when the start succeeds. On load the flag picks one image and text pair. The
 * image is shown only if its file exists, and three description blocks are filled from resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using DMCStack.Utils;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizSubPage_DMR_1.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizSubPage_DMR_1 : UserControl
    {
        public ucWizSubPage_DMR_1()
        {
            InitializeComponent();
        }

        private ILog Logger = FileLogger.Instance;

        /// <summary>
        /// The player is launched from the 32-bit Program Files folder with a fixed argument. Start
        /// throws if the file is not there; that is logged and the click does nothing more.
        /// </summary>
        private void btnNetworkAndSherePop_Click(object sender, RoutedEventArgs e)
        {
            Logger.Log(LogLevel.Information, "Wizard: WMP Button Click(ucWizSubPage_DMR_1)");

            // On 32-bit Windows, ProgramFilesX86 returns the ordinary Program Files folder, so
            // this path is built the same way on both kinds of system.
            Process pro = new Process
            {
                StartInfo = { 
                    FileName = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Windows Media Player\wmplayer.exe", 
                    Arguments = @"/prefetch:1",
                    WindowStyle = ProcessWindowStyle.Normal
                }
            };

            try
            {
                pro.Start();
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                Logger.Log(LogLevel.Information, "Wizard: WMP Start failed(ucWizSubPage_DMR_1): " + ex.Message);
                return;
            }

            Logger.Log(LogLevel.Information, "Wizard: WMP Shown(ucWizSubPage_DMR_1)");
            // This is reached only after Start succeeds. Start returns once the process exists,
            // not once its window is shown.
            csCommon.ToTopWindow(csCommon.WINDOWKIND.NETWORKCENTER);
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            String path;
            String Desc;

            // When the flag is true the page uses w2_1_1.jpg with Msg1_1; when it is false it uses
            // w2_1_2.jpg with Msg1_2. The picture and its text always switch together.
            if (csCommon.WMPRecommendSetting)
            {
                path = csCommon.ImagePath + "w2_1_1.jpg";
                Desc = SmartShare.Properties.Resources.resource_str_Wi_DMR_Msg1_1.Replace("@@@", Environment.NewLine);
            }
            else
            {
                path = csCommon.ImagePath + "w2_1_2.jpg";
                Desc = SmartShare.Properties.Resources.resource_str_Wi_DMR_Msg1_2.Replace("@@@", Environment.NewLine);
            }

            // If the file is missing, ViewImage keeps whatever it had and nothing throws. new
            // Uri(path) with no UriKind needs an absolute path, so ImagePath must give a full
            // path.
            if (System.IO.File.Exists(path))
            {
                ImageSource imgsrc = new BitmapImage(new Uri(path));
                // The control is sized to the bitmap in device-independent units. An 800x600 pixel
                // image at 96 dpi shows as 800x600, and at 192 dpi as 400x300.
                ViewImage.Width = imgsrc.Width;
                ViewImage.Height = imgsrc.Height;
                ViewImage.Source = imgsrc;
            }

            btnNetworkAndSherePop.FocusVisualStyle = null;

            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_DMSMsg2.Replace("@@@", Environment.NewLine);
            this.Desc2.Text = Desc;
            this.Desc3.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine);
        }
    }
}
