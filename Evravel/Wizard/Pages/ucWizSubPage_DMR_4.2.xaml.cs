/*
 * Guidance step. When loaded it puts w2_3.jpg from csCommon.ImagePath into ViewImage, only if the
 * file exists, and fills two text blocks from resources with "@@@" replaced by line breaks.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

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

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            String path = csCommon.ImagePath + "w2_3.jpg";

            if (System.IO.File.Exists(path))
            {
                // 실제 파일 있을때만 이미지 로드
                ImageSource imgsrc = new BitmapImage(new Uri(path));
                // ViewImage is sized from the image's device-independent size: pixels times 96
                // divided by the file's dpi, so 600 pixels at 144 dpi gives 400.
                ViewImage.Width = imgsrc.Width;
                ViewImage.Height = imgsrc.Height;
                ViewImage.Source = imgsrc;
            }

            // Msg4 and the continue prompt follow the same line-break convention.
            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_DMR_Msg4.Replace("@@@", Environment.NewLine);
            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine);
        }
    }
}
