/*
 * Shows a draggable audio-information window. When it loads, its labels receive the localized
 * audio captions that language.Media_audio_info_menu builds from the language resource. Its button
 * writes DWORD 0 to dmr_media_info and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using SmartShareDMR.Utils;
using System.Collections.Generic;

namespace SmartShareDMR
{
    /// <summary>
    /// media_music_info.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class media_music_info : Window
    {
        /// <summary>
        /// Each window creates its own language and regedit, so the captions are loaded afresh.
        /// </summary>
        private SmartShareDMR.Utils.language language_io = new SmartShareDMR.Utils.language();
        private regedit regedit_io = new regedit();

        #region Windows load
        public media_music_info()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The return code is not checked, so the window closes even if the write fails.
            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_media_info", 0);
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string midea_file_path = temp_path.Content.ToString();
          
            List<SmartShareDMR.Utils.audio_medio_info> contentList = new List<SmartShareDMR.Utils.audio_medio_info>();
           
            // The method returns one element on both its success and failure paths, so [0] is
            // always present.
            contentList = language_io.Media_audio_info_menu(midea_file_path);

            info.Content = contentList[0].property;
            title.Content = contentList[0].title;
            duration.Content = contentList[0].duration;
            composer.Content = contentList[0].composer;
            album.Content = contentList[0].album;
            genre.Content = contentList[0].genre;
            track_num.Content = contentList[0].track_num;
            musician.Content = contentList[0].musician;
            bitrate.Content = contentList[0].bitrate;
            file_size.Content = contentList[0].file_size;
            media_info.Content = contentList[0].media_uri;
        }
        #endregion
    }
}
