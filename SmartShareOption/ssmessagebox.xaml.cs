/*
 * Shows a draggable, localized window with text supplied by the caller. It reports the user's
 * choice through MessageBoxResult, which the caller reads once the window has closed. OK and Enter
 * record true, and the close button records false.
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
    /// ssMessageBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ssMessageBox : Window
    {
        public ssMessageBox(string msg)
        {
            // 커스텀 윈도우 Load
            InitializeComponent();

            // --DynamicResource("LibraryServerRDN") 사용을 위한 코드 작성------------------------------------
            //리소스에 등록해준다.
            ResourceDictionary myRandD = new ResourceDictionary();
            SmartShareOption.ViewUtils.csCommon csCommon = new csCommon();
            // CultureInfo throws for a name it does not recognize, which stops construction before
            // msgBlock is set. The culture set here stays on the calling thread after the window
            // closes.
            CultureInfo ci = new CultureInfo(csCommon.g_Get_UserSelectedLanguage());
            Thread.CurrentThread.CurrentCulture = ci;
            myRandD.Source = OptionInfo.SetLanguageDictionary();
            // Merging keeps the window's own XAML resources and also lets DynamicResource keys
            // resolve from the language dictionary.
            this.Resources.MergedDictionaries.Add(myRandD);
            // --DynamicResource("LibraryServerRDN") 사용을 위한 코드 작성------------------------------------

            msgBlock.Text = msg;

            this.MessageBoxResult = false;
        }

        public bool MessageBoxResult { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void option_Button_closed_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = false;
            Close();
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = true;
            Close();
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Preview events reach the window before the focused control, so Enter confirms
            // wherever focus sits.
            if (e.Key == Key.Return)
            {
                this.MessageBoxResult = true;
                Close();
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
