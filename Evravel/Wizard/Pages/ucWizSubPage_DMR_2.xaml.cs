/*
 * Guidance step. On load it shows w2_2.jpg from csCommon.ImagePath when that file exists and fills
 * two text blocks from resources, turning "@@@" into line breaks.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizSubPage_DMR_2.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizSubPage_DMR_2 : UserControl
    {
        public ucWizSubPage_DMR_2()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            String path = csCommon.ImagePath + "w2_2.jpg";

            if (System.IO.File.Exists(path))
            {
                // 실제 파일 있을때만 이미지 로드
                ImageSource imgsrc = new BitmapImage(new Uri(path));
                // The control takes the bitmap's size in device-independent units, so a 96-dpi
                // 640x480 image displays at 640x480.
                ViewImage.Width = imgsrc.Width;
                ViewImage.Height = imgsrc.Height;
                ViewImage.Source = imgsrc;
            }

            // The Msg2 text and the shared continue prompt both pass through the same "@@@" to
            // newline replacement.
            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_DMR_Msg2.Replace("@@@", Environment.NewLine);
            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine);
        }
    }
}
