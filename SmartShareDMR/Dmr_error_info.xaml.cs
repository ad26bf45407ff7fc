using System.Windows;
using System.Windows.Input;
using SmartShareDMR.Utils;

namespace SmartShareDMR
{
    /// <summary>
    /// The play error dialog: the language file's media_error texts and the player's description.
    /// It is created once with the window and shown again for each error.
    /// </summary>
    public partial class Dmr_error_info : Window
    {
        public Dmr_error_info()
        {
            this.InitializeComponent();
        }

        public void show_error(string description)
        {
            language language_io = new language();
            language_io.fctLanguageInit();
            media_error text = language_io.fctMediaErrorInit();
            error_title.Content = text.media_error_1;
            error_text.Text = text.media_error_info_1 + " " + text.media_error_info_2;
            error_detail.Text = description;
            ok_btn.Content = text.media_error_info_6;
            this.Show();
            this.Activate();
        }

        // Hidden, not closed: the window keeps this one instance.
        private void ok_btn_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
