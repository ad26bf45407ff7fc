/*
 * A window that lists the properties of one LibraryContainer item as rows, each pairing a
 * localized label with a value. The constructor loads the language resources, stores the item and
 * hands it to the video, photo or music builder. Each builder calls AddProperties once per row in
 * a fixed order. Raw values go through the ConvertTo* helpers, which turn parse failures into an
 * empty string. When the window has loaded, its height is fitted to the measured height of the row
 * list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DMCStack.Common;
using System.Threading;
using System.Globalization;

namespace SmartShareOption
{
    /// <summary>
    /// contentsPropertiesWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class contentsPropertiesWindow : Window
    {
        /// <summary>
        /// Set in the constructor before any builder runs. The public Set*Properties methods read
        /// it, so they need it assigned first.
        /// </summary>
        private LibraryContainer libraryContainer = null;
        private ResourceDictionary resourceDir;
        public contentsPropertiesWindow(LibraryContainer item)
        {
            InitializeComponent();

            /* 해더에 있던거 복사 */
            resourceDir = new ResourceDictionary();
            ViewUtils.csCommon cm = new ViewUtils.csCommon();

            // Setting CurrentCulture here also decides how ConvertToSize and ConvertToDate parse
            // numbers and dates, and which decimal separator the sizes print with.
            System.Globalization.CultureInfo currentUICulture = new CultureInfo(cm.g_Get_UserSelectedLanguage());
            System.Threading.Thread.CurrentThread.CurrentCulture = currentUICulture;

            resourceDir.Source = ViewUtils.OptionInfo.SetLanguageDictionary();
            this.Resources.MergedDictionaries.Add(resourceDir);


            libraryContainer = item;
            // The flags are checked in the order video, photo, music, and the first true one wins.
            // An item with none of them set leaves the list empty.
            if (libraryContainer.IsVideoItem) SetVideoContentsProperties();
            else if (libraryContainer.IsPhotoItem) SetPhotoContentsProperties();
            else if (libraryContainer.IsMusicItem) SetMusicContentsProperties();
        }

        //창이 열리면 크기 조정
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after layout, so ActualHeight is measured. The content row gets the list height
            // less 20, and the window gets the list height plus a fixed 98.
            contentPanel.Height = new GridLength(PropertiesList.ActualHeight - 20);
            this.Height = PropertiesList.ActualHeight + 98; ;
        }

        public void SetVideoContentsProperties()
        {
            AddProperties(this.Resources["str_Pro_Title"] as System.String, libraryContainer.Title);
            AddProperties(this.Resources["str_Pro_Duration"] as System.String, ConvertToDuration(libraryContainer.Duration));
            AddProperties(this.Resources["str_Pro_FrameSize"] as System.String, libraryContainer.Resolution);
            AddProperties(this.Resources["str_Pro_Size"] as System.String, ConvertToSize(libraryContainer.Size));
            AddProperties(this.Resources["str_Pro_Date"] as System.String, ConvertToDate(libraryContainer.Date));
            AddProperties(this.Resources["str_Pro_Publisher"] as System.String, libraryContainer.Publisher);
            AddProperties(this.Resources["str_Pro_Comments"] as System.String, libraryContainer.Description);
            // The server name comes from OptionInfo.DeviceName, not from the item.
            AddProperties(this.Resources["str_Pro_ServerName"] as System.String, ViewUtils.OptionInfo.DeviceName);
        }
        public void SetPhotoContentsProperties()
        {
            AddProperties(this.Resources["str_Pro_Title"] as System.String, libraryContainer.Title);
            AddProperties(this.Resources["str_Pro_PhotoSize"] as System.String, libraryContainer.Resolution);
            AddProperties(this.Resources["str_Pro_Size"] as System.String, ConvertToSize(libraryContainer.Size));
            AddProperties(this.Resources["str_Pro_Date"] as System.String, ConvertToDate(libraryContainer.Date));
            AddProperties(this.Resources["str_Pro_Creator"] as System.String, libraryContainer.Director);
            AddProperties(this.Resources["str_Pro_Comments"] as System.String, libraryContainer.Description);
            AddProperties(this.Resources["str_Pro_ServerName"] as System.String, ViewUtils.OptionInfo.DeviceName);
        }
        public void SetMusicContentsProperties()
        {
            AddProperties(this.Resources["str_Pro_Title"] as System.String, libraryContainer.Title);
            AddProperties(this.Resources["str_Pro_Duration"] as System.String, ConvertToDuration(libraryContainer.Duration));
            AddProperties(this.Resources["str_Pro_Author"] as System.String, libraryContainer.Author);
            AddProperties(this.Resources["str_Pro_AlbumName"] as System.String, libraryContainer.Album);
            AddProperties(this.Resources["str_Pro_Genre"] as System.String, libraryContainer.Genre);
            AddProperties(this.Resources["str_Pro_TrackNum"] as System.String, libraryContainer.TrackNumber);
            AddProperties(this.Resources["str_Pro_Artist"] as System.String, libraryContainer.Artist);
            AddProperties(this.Resources["str_Pro_BitRate"] as System.String, ConvertToBitRate(libraryContainer.BitRate));
            AddProperties(this.Resources["str_Pro_Size"] as System.String, ConvertToSize(libraryContainer.Size));
            AddProperties(this.Resources["str_Pro_Comments"] as System.String, libraryContainer.Description);
            AddProperties(this.Resources["str_Pro_ServerName"] as System.String, ViewUtils.OptionInfo.DeviceName);
        }

        //속성창에 속성추가
        public void AddProperties(string name, string value)
        {
            // Each row is a horizontal panel holding the name 85 wide, a colon separator and the
            // value 180 wide with wrapping, placed 5 below the previous row. Rows appear in call
            // order.
            StackPanel st = new StackPanel();
            st.Orientation = System.Windows.Controls.Orientation.Horizontal;
            st.Children.Add(GetTextBlock(name, 85));
            st.Children.Add(GetTextBlock(":  "));
            TextBlock tb = GetTextBlock(value);
            tb.Width = 180;
            st.Children.Add(tb);
            st.Margin = new Thickness(0, 5, 0, 0);
            PropertiesList.Children.Add(st);
        }

        //기본 속성스타일로 텍스트블럭 반환
        public TextBlock GetTextBlock(string text)
        {
            // Shared row text style: wrapping text at font size 13 in dark gray, RGB 34, 34, 34.
            TextBlock tb = new TextBlock();
            tb.Text = text;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.FontSize = 13;
            tb.Foreground = new SolidColorBrush(Color.FromRgb(34, 34, 34));
            return tb;
        }

        //width 값도 지정할 수 있는 속성스타일로 텍스트블럭 반환
        public TextBlock GetTextBlock(string text, int width)
        {
            // Same style as the single-argument overload with a fixed width added, used for the
            // label column.
            TextBlock tb = new TextBlock();
            tb.Text = text;
            tb.Width = width;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.FontSize = 13;
            tb.Foreground = new SolidColorBrush(Color.FromRgb(34, 34, 34));
            return tb;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        public string ConvertToBitRate(object value)
        {

            try
            {
                // The value is parsed as an int, multiplied by 8 and divided by 1000 with integer
                // division. For example, 16000 gives 128000 / 1000 = 128 and "128Kbps". A null or
                // non-numeric value is caught and returns an empty string.
                int bitRate = int.Parse(value.ToString());
                int bit = (bitRate * 8) / 1000;

                return bit.ToString() + "Kbps";
            }
            catch { return ""; }
        }

        //Duration에서 뒤에 소수점으로 나온 초수 잘라내고 hh:mm:ss으로 출력
        public string ConvertToDuration(object value)
        {
            String duration = (String)value;
            if (duration != null)
            {
                // Cuts at the last dot, so "01:23:45.500" becomes "01:23:45". With no dot, or a
                // dot only at position 0, the text is returned unchanged, and null gives an empty
                // string.
                int index = duration.LastIndexOf('.');
                if (index > 0)
                    return duration.Substring(0, index);
                else
                    return duration;
            }
            return "";
        }

        //Size에서 적당한 단위 표시
        public string ConvertToSize(object value)
        {
            String strSize = (String)value;
            try
            {
                // An empty string gives "0KB". A null value throws at Equals, and the catch
                // returns an empty string.
                if (strSize.Equals(String.Empty)) return "0KB";
                if (strSize != null)
                {
                    double size = double.Parse(strSize);

                    // The thresholds are 1024, 1024² and 1024³ bytes, and anything below 1024 is
                    // shown as "1KB". For example, "1536" gives 1.5 and "1.50KB", and 5242880
                    // gives "5.00MB".
                    if (size < 1024)
                        strSize = "1KB";
                    else if (size < 1048576)
                    {
                        size = size / 1024;
                        strSize = size.ToString("0.00") + "KB";
                    }
                    else if (size < 1073741824)
                    {
                        size = size / 1048576;
                        strSize = size.ToString("0.00") + "MB";
                    }
                    else
                    {
                        size = size / 1073741824;
                        strSize = size.ToString("0.00") + "GB";
                    }

                    return strSize;
                }
                return "";
            }
            catch { return ""; }
        }
        //Date에서 초 날림
        public string ConvertToDate(object value)
        {
            try
            {
                String strDate = (String)value;
                if (strDate != null)
                {
                    // The result keeps only year, month and day in yyyy-MM-dd form, dropping the
                    // time. A null value returns null, while unparseable text or a non-string
                    // value is caught and returns an empty string.
                    DateTime date = System.DateTime.Parse(strDate);
                    strDate = date.ToShortDateString();
                    strDate = date.ToString("yyyy-MM-dd");
                    return strDate;
                }
                return strDate;
            }
            catch { }
            return "";
        }


        //타이틀바를 마우스로 잡은 채로 움직이면 창이동
        private void Label_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is down, so moves made without it
            // pressed are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
