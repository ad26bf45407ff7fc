/*
 * Shows a draggable, localized window that takes no message, so all of its text must come from the
 * XAML and the merged language dictionary. The caller reads MessageBoxResult after the window
 * closes, and only the OK button makes it true.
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
    /// ssMessageBox3.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ssMessageBox3 : Window
    {
        public ssMessageBox3()
        {
            // 커스텀 윈도우 Load
            InitializeComponent();

            // --DynamicResource("LibraryServerRDN") 사용을 위한 코드 작성------------------------------------
            //리소스에 등록해준다.
            ResourceDictionary myRandD = new ResourceDictionary();
            SmartShareOption.ViewUtils.csCommon csCommon = new csCommon();
            CultureInfo ci = new CultureInfo(csCommon.g_Get_UserSelectedLanguage());
            Thread.CurrentThread.CurrentCulture = ci;
            myRandD.Source = OptionInfo.SetLanguageDictionary();
            // The dictionary is added after InitializeComponent, yet it still feeds
            // DynamicResource lookups, because those resolve again when the resources change.
            this.Resources.MergedDictionaries.Add(myRandD);
            // --DynamicResource("LibraryServerRDN") 사용을 위한 코드 작성------------------------------------

            this.MessageBoxResult = false;
        }

        public bool MessageBoxResult { get; set; }

        private void option_Button_closed_Click(object sender, RoutedEventArgs e)
        {
            // The result is not reset here. It still holds the constructor's false, because OK
            // closes the window as soon as it sets true.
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
