/*
 * Shows a draggable, localized window without a message from the caller; its text comes from XAML
 * resources resolved through the merged language dictionary. MessageBoxResult starts false and
 * becomes true only through the OK button, and the caller checks it after the window closes.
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
    /// ssMessageBox5.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ssMessageBox5 : Window
    {
        public ssMessageBox5()
        {
            // 커스텀 윈도우 Load
            InitializeComponent();

            // --DynamicResource("LibraryServerRDN") 사용을 위한 코드 작성------------------------------------
            //리소스에 등록해준다.
            ResourceDictionary myRandD = new ResourceDictionary();
            SmartShareOption.ViewUtils.csCommon csCommon = new csCommon();
            // The language name becomes the calling thread's CurrentCulture, which outlives this
            // window. CultureInfo throws if it does not recognize the name.
            CultureInfo ci = new CultureInfo(csCommon.g_Get_UserSelectedLanguage());
            Thread.CurrentThread.CurrentCulture = ci;
            myRandD.Source = OptionInfo.SetLanguageDictionary();
            this.Resources.MergedDictionaries.Add(myRandD);
            // --DynamicResource("LibraryServerRDN") 사용을 위한 코드 작성------------------------------------

            this.MessageBoxResult = false;
        }

        
        public bool MessageBoxResult { get; set; }

        private void option_Button_closed_Click(object sender, RoutedEventArgs e)
        {
            // Leaves MessageBoxResult at its constructor value of false.
            Close();
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button to be held down, which the event that triggers
            // this handler ensures.
            DragMove();
        }
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = true;
            Close();
        }
    }
}
