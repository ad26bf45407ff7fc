/*
 * Shows a draggable, localized window with text supplied by the caller that offers only
 * acceptance: the OK button and the Enter key both set MessageBoxResult to true and close the
 * window. There is no handler for a close button, so false is reported only when the window is
 * closed by some other means.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SmartShareOption.ViewUtils;

using System.Threading;
using System.Globalization;

namespace SmartShareOption
{
    /// <summary>
    /// ssMessageBox4.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ssMessageBox4 : Window
    {
        public ssMessageBox4(string msg)
        {
            // 커스텀 윈도우 Load
            InitializeComponent();

            // --DynamicResource("LibraryServerRDN") 사용을 위한 코드 작성------------------------------------
            //리소스에 등록해준다.
            ResourceDictionary myRandD = new ResourceDictionary();
            SmartShareOption.ViewUtils.csCommon csCommon = new csCommon();
            CultureInfo ci = new CultureInfo(csCommon.g_Get_UserSelectedLanguage());
            // A language name that CultureInfo does not recognize makes it throw before msgBlock
            // is set.
            Thread.CurrentThread.CurrentCulture = ci;
            myRandD.Source = OptionInfo.SetLanguageDictionary();
            this.Resources.MergedDictionaries.Add(myRandD);
            // --DynamicResource("LibraryServerRDN") 사용을 위한 코드 작성------------------------------------

            msgBlock.Text = msg;

            this.MessageBoxResult = false;
        }
        public bool MessageBoxResult { get; set; }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        /// <summary>
        /// Previewing the key at window level catches Enter before the focused control handles it.
        /// The base method is still called after Close.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.MessageBoxResult = true;
                Close();
            }
            base.OnPreviewKeyDown(e);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = true;
            Close();
        }
    }
}
