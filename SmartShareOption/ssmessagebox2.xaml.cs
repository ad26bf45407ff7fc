/*
 * Shows a draggable, localized window with text supplied by the caller, and returns the user's
 * choice through MessageBoxResult once it closes. Only the OK button sets the result to true.
 * Unlike ssMessageBox, this window does not intercept Enter, and its close button records false.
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
    /// ssMessageBox2.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ssMessageBox2 : Window
    {
        public ssMessageBox2(string msg)
        {
            // 커스텀 윈도우 Load
            InitializeComponent();

            // --DynamicResource("LibraryServerRDN") 사용을 위한 코드 작성------------------------------------
            //리소스에 등록해준다.
            ResourceDictionary myRandD = new ResourceDictionary();
            SmartShareOption.ViewUtils.csCommon csCommon = new csCommon();
            CultureInfo ci = new CultureInfo(csCommon.g_Get_UserSelectedLanguage());
            // Only CurrentCulture changes here, on the calling thread, and it stays changed after
            // this window closes. A language name that CultureInfo does not recognize makes it
            // throw here.
            Thread.CurrentThread.CurrentCulture = ci;
            myRandD.Source = OptionInfo.SetLanguageDictionary();
            this.Resources.MergedDictionaries.Add(myRandD);
            // --DynamicResource("LibraryServerRDN") 사용을 위한 코드 작성------------------------------------

            msgBlock.Text = msg;

            // False stands until OK is clicked, so closing the window any other way reports a
            // refusal.
            this.MessageBoxResult = false;
        }

        public bool MessageBoxResult { get; set; }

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
    }
}
