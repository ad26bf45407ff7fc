/*
 * Shows a draggable photo-information window. On load, its labels receive the localized photo
 * captions from language.Media_photo_info_menu. Its button writes DWORD 0 to dmr_media_info and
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
    /// media_photo_info.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class media_photo_info : Window
    {
        private SmartShareDMR.Utils.language language_io = new SmartShareDMR.Utils.language();
        private regedit regedit_io = new regedit();

        #region photo_info window load
        public media_photo_info()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The int 0 is stored as a DWORD, and the window closes whether or not the write
            // succeeds.
            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_media_info", 0);
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string midea_file_path = temp_path.Content.ToString();

            List<SmartShareDMR.Utils.photo_medio_info> contentList = new List<SmartShareDMR.Utils.photo_medio_info>();

            // Exactly one element comes back on both the success and failure paths, so reading [0]
            // stays in range.
            contentList = language_io.Media_photo_info_menu(midea_file_path);
            info.Content = contentList[0].property;
            title.Content = contentList[0].title;
            photo_size.Content = contentList[0].photo_size;
            file_size.Content = contentList[0].file_size;
            date.Content = contentList[0].date;
            creator.Content = contentList[0].creator;
            media_uri.Content = contentList[0].media_uri;
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
        #endregion
    }
}
