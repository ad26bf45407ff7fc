/*
 * Shows the properties of one library item (video, photo or music) from a media server in a small
 * window. The constructor checks the item's type flags in order and calls one matching setter,
 * which adds a label/value row per field to PropertiesList through AddProperties, formatting raw
 * string values with the ConvertTo helpers. A row with the server's name is then added to DmsName.
 * Every row is built from the same two GetTextBlock styles. The window closes from a button and is
 * dragged with the left mouse button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DMCStack.Common;


namespace Evravel
{
    /// <summary>
    /// contentsPropertiesWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class contentsPropertiesWindow : Window
    {
        /// <summary>
        /// The item whose fields fill the rows; it also picks the star colour in Converter, so it
        /// must be set before any rows are built.
        /// </summary>
        private LibraryContainer libraryContainer;

        public contentsPropertiesWindow(LibraryContainer item)
        {
            this.InitializeComponent();
            libraryContainer = item;
            // The flags are checked in order, so only the first true one counts; an item with none
            // of them gets no property rows, only the server row.
            if (libraryContainer.IsVideoItem)
            {
                SetVideoContentsProperties();
            }
            else if (libraryContainer.IsPhotoItem)
            {
                SetPhotoContentsProperties();

            }
            else if (libraryContainer.IsMusicItem)
            {
                SetMusicContentsProperties();
            }
            // Same layout as AddProperties (85-wide label, colon, 180-wide value) but with no
            // bottom margin, and it goes into DmsName rather than PropertiesList.
            StackPanel tmp=new StackPanel();
            tmp.Orientation = System.Windows.Controls.Orientation.Horizontal;
            tmp.Children.Add(GetTextBlock(SmartShare.Properties.Resources.resource_str_DMSName, 85));
            tmp.Children.Add(GetTextBlock(":  "));
            TextBlock ct = GetTextBlock(libraryContainer.Server.Name);
            ct.Width = 180;
            tmp.Children.Add(ct);
            DmsName.Children.Add(tmp);
            this.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {


        }

        public void SetVideoContentsProperties()
        {
            AddProperties(SmartShare.Properties.Resources.resource_str_Title, libraryContainer.Title);
            AddProperties(SmartShare.Properties.Resources.resource_str_Duration, ConvertToDuration(libraryContainer.Duration));
            AddProperties(SmartShare.Properties.Resources.resource_str_FrameSize, libraryContainer.Resolution);
            AddProperties(SmartShare.Properties.Resources.resource_str_Size, ConvertToSize(libraryContainer.Size));
            AddProperties(SmartShare.Properties.Resources.resource_str_Date, ConvertToDate(libraryContainer.Date));
            AddProperties(SmartShare.Properties.Resources.resource_str_Publisher, libraryContainer.Publisher);
            AddProperties(SmartShare.Properties.Resources.resource_str_Comments, libraryContainer.Description);
        }

        public void SetPhotoContentsProperties()
        {
            AddProperties(SmartShare.Properties.Resources.resource_str_Title, libraryContainer.Title);
            AddProperties(SmartShare.Properties.Resources.resource_str_PhotoSize, libraryContainer.Resolution);
            AddProperties(SmartShare.Properties.Resources.resource_str_Size, ConvertToSize(libraryContainer.Size));
            AddProperties(SmartShare.Properties.Resources.resource_str_Date, ConvertToDate(libraryContainer.Date));
            AddProperties(SmartShare.Properties.Resources.resource_str_Creator, libraryContainer.Director);
            AddProperties(SmartShare.Properties.Resources.resource_str_Comments, libraryContainer.Description);
        }
        public void SetMusicContentsProperties()
        {
            AddProperties(SmartShare.Properties.Resources.resource_str_Title, libraryContainer.Title);
            AddProperties(SmartShare.Properties.Resources.resource_str_Duration, ConvertToDuration(libraryContainer.Duration));
            AddProperties(SmartShare.Properties.Resources.resource_str_Author, libraryContainer.Author);
            AddProperties(SmartShare.Properties.Resources.resource_str_AlbumName, libraryContainer.Album);
            AddProperties(SmartShare.Properties.Resources.resource_str_Genre, libraryContainer.Genre);
            AddProperties(SmartShare.Properties.Resources.resource_str_TrackNum, libraryContainer.TrackNumber);
            AddProperties(SmartShare.Properties.Resources.resource_str_Artist, libraryContainer.Artist);
            AddProperties(SmartShare.Properties.Resources.resource_str_BitRate, ConvertToBitRate(libraryContainer.BitRate));
            AddProperties(SmartShare.Properties.Resources.resource_str_Size, ConvertToSize(libraryContainer.Size));
            AddProperties(SmartShare.Properties.Resources.resource_str_Comments, libraryContainer.Description);
        }
        /// <summary>
        /// Rows appear in call order, so the order of calls in each setter is the display order;
        /// the 11-unit bottom margin spaces consecutive rows.
        /// </summary>
        public void AddProperties(String name, String value)
        {
            StackPanel item = new StackPanel();
            item.Orientation = System.Windows.Controls.Orientation.Horizontal;
            item.Children.Add(GetTextBlock(name, 85));
            item.Children.Add(GetTextBlock(":  "));
            TextBlock ct = GetTextBlock(value);
            ct.Width = 180;
            item.Children.Add(ct);
            item.Margin = new Thickness(0, 0, 0, 11);
            PropertiesList.Children.Add(item);
        }
        /// <summary>
        /// A rating that is not an integer counts as 0, which gives five gray stars.
        /// </summary>
        public void AddPropertiesRating(String name, String rate)
        {
            int grade = 0;
            try
            {
                grade = Int32.Parse(rate);
            }
            catch
            {
                grade = 0;
            }

            StackPanel container = new StackPanel();
            container.Orientation = System.Windows.Controls.Orientation.Horizontal;
            container.Children.Add(GetTextBlock(name, 85));
            container.Children.Add(GetTextBlock(":  "));
            StackPanel ratingPanel = new StackPanel();
            ratingPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
            // Builds five stars; Converter colours position i+1 when the grade reaches it, so
            // grade 3 gives three coloured stars and two gray ones.
            for (int i=0; i<5; i++)
            {
                Image rateImg=new Image();
                rateImg.Height = 16;
                rateImg.Width = 15;
                rateImg.Source = Converter(grade, i+1);
                ratingPanel.Children.Add(rateImg);
            }
            container.Children.Add(ratingPanel);
            container.Margin = new Thickness(0, 2, 0, 2);
        }
        /// <summary>
        /// Coloured stars pick their icon from the first true type flag; if no flag is set, even a
        /// filled position falls through to the gray icon.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage Converter(int rate, int pos)
        {
            if (rate >= pos)
            {
                if (libraryContainer.IsVideoItem)
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("/SmartShare;component/Images/common_Images/iconStar_movie.png", UriKind.RelativeOrAbsolute)); ;
                if (libraryContainer.IsPhotoItem)
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("/SmartShare;component/Images/common_Images/iconStar_photo.png", UriKind.RelativeOrAbsolute)); ;
                if (libraryContainer.IsMusicItem)
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("/SmartShare;component/Images/common_Images/iconStar_music.png", UriKind.RelativeOrAbsolute)); ;
            }
            return new System.Windows.Media.Imaging.BitmapImage(new Uri("/SmartShare;component/Images/common_Images/iconStar_gray.png", UriKind.RelativeOrAbsolute)); ;
        }

        public TextBlock GetTextBlock(string text)
        {
            return new TextBlock
            {
                Text = text,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                FontSize = 13,
                Foreground = new SolidColorBrush(Color.FromRgb(0x22, 0x22, 0x22)),
            };
        }

        /// <summary>
        /// The fixed width keeps the label column aligned across rows; values that are too long
        /// wrap rather than widen the column.
        /// </summary>
        public TextBlock GetTextBlock(string text, int width)
        {
            return new TextBlock
            {
                Text = text,
                Width = width,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                FontSize = 13,
                Foreground = new SolidColorBrush(Color.FromRgb(0x22, 0x22, 0x22)),
            };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Treats the value as bytes per second and uses integer division, so 16000 gives
        /// 16000*8/1000 = 128 and "128Kbps". A null value or text that is not an integer is caught
        /// and gives an empty string.
        /// </summary>
        public string ConvertToBitRate(object value)
        {
            int val;
            string retStr;
            try
            {
                val = Int32.Parse(value.ToString());
                retStr = (val * 8 / 1000).ToString() + "Kbps";
            }
            catch
            {
                retStr = "";
            }
            return retStr;
        }

        /// <summary>
        /// Drops everything from the last dot, so "0:03:25.000" becomes "0:03:25"; text with no
        /// dot, or only a leading one, is returned unchanged, and null gives "".
        /// </summary>
        public string ConvertToDuration(object value)
        {
            string val = (string)value;
            if (val == null)
            {
                return "";
            }
            int space = val.LastIndexOf('.');
            if (space > 0)
            {
                return val.Substring(0, space);
            }
            else
            {
                return val;
            }
        }


        /// <summary>
        /// Uses binary units. An empty string shows "0KB", null shows "", and text that cannot be
        /// parsed is caught and shows "".
        /// </summary>
        public string ConvertToSize(object value)
        {
            string val = (string)value;
            try
            {
                if (string.Equals(val, string.Empty))
                {
                    return "0KB";
                }
                double size;

                if (val != null)
                    size = double.Parse(val);
                else
                    return "";

                // Anything below 1024, including 0, is shown as "1KB" rather than as a fraction.
                if (size < 1024)
                {
                    val = "1KB";
                }
                else if (size < (1024 * 1024))
                {
                    // For example 1536 becomes 1536/1024 = 1.5, shown as "1.50KB"; 5242880 falls
                    // in the next branch as 5.00MB.
                    size = size / 1024;
                    val = size.ToString("0.00") + "KB";
                }
                else if (size < (1024 * 1024 * 1024))
                {
                    size = size / (1024 * 1024);
                    val = size.ToString("0.00") + "MB";
                }
                else
                {
                    size = size / (1024 * 1024 * 1024);
                    val = size.ToString("0.00") + "GB";
                }

                return val;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Parses with the current culture's rules and always formats as year-month-day, so any
        /// form DateTime.Parse accepts ends up as "yyyy-MM-dd". Null is returned as null, and
        /// unparseable text is caught and gives "".
        /// </summary>
        public string ConvertToDate(object value)
        {
            try
            {
                string val = (string)value;
                if (val != null)
                {
                    DateTime date = System.DateTime.Parse(val);
                    val = date.ToShortDateString();
                    return date.ToString("yyyy-MM-dd");
                }
                else
                {
                    return val;
                }
            }
            catch
            { }
            return "";
        }


        /// <summary>
        /// Handles mouse movement on a label: DragMove moves the window only while the left button
        /// is down, since it needs a pressed left button.
        /// </summary>
        private void Label_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
