/*
 * Guidance step. On load it loads w2_4.jpg from csCommon.ImagePath into ViewImage when the file
 * exists and sets two description blocks from resources, replacing each "@@@" with a newline.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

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

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            String path = csCommon.ImagePath + "w2_4.jpg";

            if (System.IO.File.Exists(path))
            {
                // 실제 파일 있을때만 이미지 로드
                ImageSource imgsrc = new BitmapImage(new Uri(path));
                // The size follows the bitmap in device-independent units, so a 96-dpi 500x400
                // picture occupies 500x400 and a 192-dpi one occupies 250x200.
                ViewImage.Width = imgsrc.Width;
                ViewImage.Height = imgsrc.Height;
                ViewImage.Source = imgsrc;
            }

            // If a resource string lacks "@@@", Replace returns it unchanged and it is shown on
            // one line.
            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_DMR_Msg5.Replace("@@@", Environment.NewLine);
            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine);
        }
    }
}
