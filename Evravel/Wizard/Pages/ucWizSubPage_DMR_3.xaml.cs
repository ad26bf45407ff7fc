/*
 * Guidance step that on load displays w1_2.jpg from csCommon.ImagePath, if the file is present,
 * beside the Msg3 text and the continue prompt.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizSubPage_DMR_3.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizSubPage_DMR_3 : UserControl
    {
        public ucWizSubPage_DMR_3()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Plain concatenation, so ImagePath must end with a separator and be absolute, because
            // the Uri below is built without a UriKind.
            String path = csCommon.ImagePath + "w1_2.jpg";

            if (System.IO.File.Exists(path))
            {
                // 실제 파일 있을때만 이미지 로드
                ImageSource imgsrc = new BitmapImage(new Uri(path));
                // Width and height come from the bitmap's DPI-scaled size; for example, 1000
                // pixels at 120 dpi gives 800.
                ViewImage.Width = imgsrc.Width;
                ViewImage.Height = imgsrc.Height;
                ViewImage.Source = imgsrc;
            }

            this.Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_DMR_Msg3.Replace("@@@", Environment.NewLine);
            this.Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine);
        }
    }
}
