/*
 * Shows a draggable video-information window. On load, its labels receive the localized video
 * captions from language.Media_Video_info_menu. Its button writes DWORD 0 to dmr_media_info and
 * closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SmartShareDMR.Utils;
using System.Collections.Generic;

namespace SmartShareDMR
{
    /// <summary>
    /// media_video_info.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class media_video_info : Window
    {
        private SmartShareDMR.Utils.language language_io = new SmartShareDMR.Utils.language();
        private regedit regedit_io = new regedit();

        #region media_video_info window load
        public media_video_info()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The write result is ignored, so the window closes even if the write fails.
            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_media_info", 0);
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove moves the window while the left button stays down; it works here because
            // this handler runs on a left-button press.
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // temp_path's Content must be set before Loaded fires, since ToString is called on it.
            string midea_file_path = temp_path.Content.ToString();
        
            List<SmartShareDMR.Utils.video_medio_info> contentList = new List<SmartShareDMR.Utils.video_medio_info>();

            // A single element is always returned, so [0] below is present.
            contentList = language_io.Media_Video_info_menu(midea_file_path);

            info.Content = contentList[0].property;
            title.Content = contentList[0].title;
            duration.Content = contentList[0].duration;
            frame_size.Content = contentList[0].frame_size;
            file_size.Content = contentList[0].file_size;
            date.Content = contentList[0].date;
            publisher.Content = contentList[0].publisher;
            media_uri.Content = contentList[0].media_uri;
        }
        #endregion

        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void Window_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void Content_MenuItem_Click(object sender, RoutedEventArgs e)
        {

        }

        private void textBox_media_uri_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
