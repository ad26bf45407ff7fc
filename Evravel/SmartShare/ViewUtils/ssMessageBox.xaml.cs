/*
 * Shows a message with localized OK and Cancel buttons in a window dragged by its grid, recording
 * the choice before closing.
 */
using System.Windows;
using System.Windows.Input;

namespace SmartShare.ViewUtils
{
    /// <summary>
    /// Confirm dialog; callers read MessageBoxResult after it closes. It is true only after OK or
    /// Enter.
    /// </summary>
    public partial class ssMessageBox : Window
    {
        public ssMessageBox(string msg)
        {
            InitializeComponent();
            msgBlock.Text = msg;
            btnOk.Content = Properties.Resources.resource_str_uc_Ok;
            btnCancel.Content = Properties.Resources.resource_str_Cancel;
            // Starts false, so closing the window any other way counts as a refusal.
            this.MessageBoxResult = false;
        }

        public bool MessageBoxResult { get; set; }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called on each left press on the grid, so the window follows the mouse
            // while the button stays down.
            DragMove();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = true;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = false;
            Close();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.MessageBoxResult = true;
                Close();
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
