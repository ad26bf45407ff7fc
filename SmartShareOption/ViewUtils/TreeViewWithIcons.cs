/*
 * A tree view item whose header shows an icon beside text, and which starts playback of its file
 * when it is double-clicked or when Return is pressed. The constructor builds the header panel,
 * sets the thread culture from the user's chosen language and merges a language dictionary that
 * supplies the prompt strings. To play, the item asks the user to start the media server if it is
 * not running, starts it, then polls once a second. Each tick rewrites a one-item XML playlist and
 * passes its path to DMSSQLControl.UserAccount, then posts a play request once the renderer
 * reports it is running.
 */
using DMCStack;
using DMCStack.Utils;
using libDragType;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;

namespace SmartShareOption.ViewUtils
{
    /// <summary>
    /// A derived TreeViewItem that has a string and an image
    /// </summary>
    public class TreeViewWithIcons : TreeViewItem
    {
        /// <summary>
        /// Kept apart from the Image so that selection handlers and the Icon setter can reassign
        /// the displayed image from one stored value.
        /// </summary>
        private ImageSource iconSource;
        private TextBlock textBlock;
        private Image icon;
        private string contentID;

        /// <summary>
        /// 트리뷰 컨텐츠 아이디
        /// </summary>
        public string ContentID
        {
            get { return contentID; }
            set { contentID = value; }
        }

        private FolderData currentFolderData;

        /// <summary>
        /// 폴더 정보
        /// </summary>
        public FolderData CurrentFolderData
        {
            get
            {
                return currentFolderData;
            }
            set
            {
                // The header text is replaced by the folder's Path before the field is stored, so
                // a null value throws and nothing is stored.
                HeaderText = value.Path;
                currentFolderData = value;
            }
        }

        /// <summary>
        /// Starts empty rather than null; it becomes the src attribute of the playlist entry.
        /// </summary>
        private string filePath = "";

        /// <summary>
        /// Holds the localized strings that SelectedContentPlay reads by key for its start prompt.
        /// </summary>
        private ResourceDictionary resourceDir;
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewWithIcons"/> class.
        /// </summary>
        public TreeViewWithIcons()
        {
            StackPanel stack = new StackPanel();

            stack.Orientation = Orientation.Horizontal;
            stack.HorizontalAlignment = HorizontalAlignment.Left;
            // The header is this panel, so HeaderText, TextColor and Icon change its children
            // instead of replacing Header.
            this.Header = stack;

            stack.Height = 26;

            icon = new Image();
            icon.VerticalAlignment = VerticalAlignment.Center;
            icon.HorizontalAlignment = HorizontalAlignment.Left;
            icon.Margin = new Thickness(0, 0, 4, 0);
            icon.Width = 21;
            icon.Height = 16;
            // The stored icon source is still unset here, so no image shows until Icon is
            // assigned.
            icon.Source = iconSource;
            stack.Children.Add(icon);

            // 트리뷰 폰트 설정
            textBlock = new TextBlock();
            textBlock.FontSize = 14;

            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.HorizontalAlignment = HorizontalAlignment.Left;

            stack.Children.Add(textBlock);

            resourceDir = new ResourceDictionary(); //언어 Resource 관련

            csCommon common = new csCommon();

            // This sets the culture of the whole constructing thread, not just this item, and it
            // runs before the dictionary source is chosen.
            System.Globalization.CultureInfo selectedLanguageInfo = new System.Globalization.CultureInfo(common.g_Get_UserSelectedLanguage());
            System.Threading.Thread.CurrentThread.CurrentCulture = selectedLanguageInfo;

            resourceDir.Source = OptionInfo.SetLanguageDictionary();
            Resources.MergedDictionaries.Add(resourceDir);
        }

        public ImageSource Icon
        {
            get { return iconSource; }
            set
            {
                iconSource = value;
                icon.Source = iconSource;
            }
        }

        public RangeState Range { get; set; }
        public Brush TextColor
        {
            get { return textBlock.Foreground; }
            set { textBlock.Foreground = value; }
        }

        public bool IsDelete { get; set; }

        private TreeViewType type;
        public TreeViewType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string ContentType
        {
            get
            {
                // Only four types have names of their own; any other value, VirtualFolder
                // included, yields "default".
                switch (type)
                {
                    case TreeViewType.Music: return "Music";
                    case TreeViewType.Folder: return "Folder";
                    case TreeViewType.Photo: return "Photo";
                    case TreeViewType.Video: return "Video";
                    default: return "default";
                }
            }
        }
        /// <summary>
        /// Invoked when the <see cref="T:System.Windows.Controls.TreeViewItem"></see> is no longer selected.
        /// </summary>
        /// <param name="args">The data for the event.</param>
        protected override void OnUnselected(RoutedEventArgs args)
        {
            base.OnUnselected(args);
            // Both selection handlers restore the same stored source, so selecting or unselecting
            // never changes the picture.
            icon.Source = iconSource;
        }
        /// <summary>
        /// Invoked when the <see cref="T:System.Windows.Controls.TreeViewItem"></see> receives the selection.
        /// </summary>
        /// <param name="args">The event data.</param>
        protected override void OnSelected(RoutedEventArgs args)
        {
            base.OnSelected(args);
            icon.Source = iconSource;
        }

        public string HeaderText
        {
            get
            {
                return textBlock.Text;
            }
            set
            {
                textBlock.Text = value;
            }
        }

        public event TreeViewWithIconsDelegate DeleteItem;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e) //트리뷰 더블 클릭시
        {
            SelectedContentPlay();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e) // 트리뷰 키입력
        {
            // Only Return triggers playback; e is not marked handled, so the key keeps routing.
            if (e.Key == Key.Return)
            {
                SelectedContentPlay();
            }
        }
        
        public void SelectedContentPlay()
        {
            // Folders never play. Every other type, which CreatWPLFile writes, goes through the
            // server start, the playlist write and the play request.
            if (Type != TreeViewType.Folder && Type != TreeViewType.VirtualFolder)
            {
                // The prompt appears only while the server is stopped; a false result cancels
                // playback.
                if (!DMSProtocol.Instance.IsDMSStart)
                {
                    ssMessageBox2 msgBox = new ssMessageBox2(resourceDir["str_DMRStartMessage"].ToString() + "\n" + resourceDir["str_DMRStartMessage2"].ToString());
                    msgBox.Width = 580;
                    msgBox.Owner = Option.MainWindow;
                    msgBox.ShowDialog();

                    if (msgBox.MessageBoxResult == false)
                    {
                        return;
                    }
                }

                // This is checked again because the prompt leaves the server state unchanged;
                // confirming the prompt leads here to start it.
                if (DMSProtocol.Instance.IsDMSStart == false)
                {
                    OptionInfo.DmsStart = true;
                    DMSProtocol.Instance.StartDMSService();
                }

                // The limit check runs before the increment, so ticks with counts 0 to 10 continue
                // and the twelfth tick, at count 11, stops the timer, about twelve seconds at
                // most.
                int TimeCount = 0;
                DispatcherTimer checkDMRStart = new DispatcherTimer();
                checkDMRStart.Interval = new TimeSpan(0, 0, 0, 1); // 초기화

                checkDMRStart.Tick += (s, ev) =>
                {
                    // The playlist is rewritten on every tick, before the renderer check, so it
                    // exists when the play request is posted.
                    CreatWPLFile();

                    if (DMRProtocol.Instance.IsDMRStart)
                    {
                        checkDMRStart.Stop();
                        // After stopping, the handler still runs the limit check and increment for
                        // this tick.
                        DMRProtocol.Instance.DMRPostMessage(DMRRequestType.DMRREQ_PLAYCONTENT);
                    }

                    if (TimeCount > 10)
                    {
                        checkDMRStart.Stop();
                    }

                    TimeCount++;
                };
                checkDMRStart.Start();
            }
        }
        private void CreatWPLFile()
        {
            // The list receives exactly one entry, this item, below.
            List<WPLPLAYItem> playList = new List<WPLPLAYItem>(); //재생에 필요한

            if ((Type == TreeViewType.Folder) || (Type == TreeViewType.VirtualFolder))//파일 아닌것만 들어옴.
                return;

            playList.Add(new WPLPLAYItem { Path = FilePath, Title = HeaderText });

            //임시 WPL파일(공유한 폴더의 WPL파일)을 삭제한다.
            string filePathName = System.IO.Path.Combine(DMCStack.Utils.UserSettings.Instance.UserApplicationDirectory, String.Format(@"User\{0}\DMRPlayList.xml", UserInfo.UserName));

            try
            {
                // A failed delete is ignored; the writer below then tries to overwrite the file.
                if (File.Exists(filePathName)) File.Delete(filePathName);
            }
            catch
            {

            }

            if (playList.Count == 0)
            {
                
            }
            else
            {
                try
                {
                    XmlTextWriter textWriter = null;

                    textWriter = new XmlTextWriter(filePathName, Encoding.UTF8);
                    textWriter.Formatting = System.Xml.Formatting.Indented; // 계층구조 나타냄
                    
                    // Output is a root element with one path element per item, carrying title,
                    // size, src and type attributes and the subtitle path as text.
                    textWriter.WriteStartElement("root");
                    textWriter.WriteComment("Encoding : UTF8 인코딩 처리");

                    foreach (WPLPLAYItem item in playList)
                    {
                        textWriter.WriteStartElement("path");
                        textWriter.WriteAttributeString("title", item.Title);
                        textWriter.WriteAttributeString("size", item.Size);
                        textWriter.WriteAttributeString("src", item.Path);
                        // This writes the enum name of Type, which can differ from ContentType,
                        // for example for VirtualFolder.
                        textWriter.WriteAttributeString("type", Type.ToString());
                        textWriter.WriteString(item.SubtitlePath);
                        textWriter.WriteEndElement();
                    }

                    textWriter.WriteEndElement();
                    textWriter.Flush();
                    // The file is closed before its path is handed on, so the reader sees complete
                    // content.
                    textWriter.Close();

                    // Any failure in writing or in this call is swallowed, so the polling timer
                    // keeps running regardless.
                    DMCStack.MediaServerAggregation.DMSSQLControl.UserAccount(filePathName);
                }
                catch
                {

                }

            }
        }
    }
}
