/*
 * Main-window view model that observes a server manager and a renderer manager and turns their
 * add, remove and search-complete callbacks into changes to Servers, DmrItems and Items. Items
 * reported by LibraryAggregation arrive in collection_ItemChanged and go into Items and one
 * per-type list. A handler set up in the constructor mirrors Items into the displayed collection.
 * Each item's Valid flag is cleared before a search and set again when the item is reported, so
 * AggregationCompleted_Callback can drop what later searches no longer find. ServerSearchCnt
 * separates the first search, whose servers are aggregated as they appear, from later ones, which
 * a background runner thread aggregates one server at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml.Linq;

using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Microsoft.Win32;

using Evravel.Models;
using Evravel.ViewUtils;
using Evravel.Views;
using Evravel.Views.Utils.UserControls;

using DMCStack.MediaServer;
using DMCStack.MediaRenderer;
using DMCStack.MediaServerAggregation;

using DMCStack.Common;

using DMCStack.Utils;
using SmartShare.ViewUtils;

using SmartShare.Properties;

using LocalizeCompiler;
using System.Runtime.InteropServices;
using System.Windows.Media.Effects;

using System.Windows.Shell;

namespace Evravel.ViewModels
{
	public class MainViewModel : ViewModelBase , IRendererManagerCallback , IServerManagerCallback
	{
		#region #.Propertys

         /// <summary>
         /// Win32 lookup of a top-level window. Passing null as the class name matches by window
         /// title alone, and IntPtr.Zero comes back when no window has that title. OnWindowOption
         /// and the process watcher in the constructor use it to find the option window of the
         /// current user.
         /// </summary>
         [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);



        /// <summary>
        /// Win32 SendMessage: the call does not return until the target window's thread has handled
        /// the message. OnWindowOption uses it to wake an already running option window instead of
        /// starting a second process.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        private int runTimerInterval = 10;
        /// <summary>
        /// Auto-reset event that paces CreateLibraryXML. The runner waits on it after starting each
        /// server's aggregation, and AggregationCompleted_Callback, CreateLibraryXmlRunnerAbort and
        /// the runner's own exit paths set it. Each Set releases at most one waiter and then resets
        /// itself. If nothing is waiting, it stays signaled and the next WaitOne returns at once.
        /// </summary>
        AutoResetEvent isAggregationCompletedEvent = new AutoResetEvent(false);
        public DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// One-shot deferred UI refresh. Its Tick handler and its one-second interval are attached
        /// only on the first ServerSearchComplete. RefreshUITimer_Tick stops the timer after a
        /// single online tick, so every Start yields one later refresh of the server combo box and
        /// progress bar.
        /// </summary>
        public DispatcherTimer RefreshUITimer = new DispatcherTimer();

		ObservableCollection<bool>		 _serversIncludedInAggregation	= new ObservableCollection<bool>();
		ObservableCollection<Server>	 _servers						= new ObservableCollection<Server>();
		/// <summary>
		/// Master list of content items from every server. The per-type lists below hold the same
		/// instances. The CollectionChanged handler attached in the constructor copies adds and
		/// removes into the collection currently shown by the contents view model.
		/// </summary>
		ObservableCollection<LibraryContainer>		 _items							= new ObservableCollection<LibraryContainer>();
		ObservableCollection<DMRItem>	 _dmrItems						= new ObservableCollection<DMRItem>();

		
		/// <summary>
		/// Per-type lists filled by DistributeItems from the IsVideoItem, IsPhotoItem and
		/// IsMusicItem flags. At any moment the contents view model is bound to at most one of
		/// them, chosen by CurrentContentType through AttachToCollectionView or
		/// ContentItemsCountChecked.
		/// </summary>
		ObservableCollection<LibraryContainer> _contentMovieItems				= new ObservableCollection<LibraryContainer>();
		ObservableCollection<LibraryContainer> _contentPhotoItems				= new ObservableCollection<LibraryContainer>();
		ObservableCollection<LibraryContainer> _contentMusicItems				= new ObservableCollection<LibraryContainer>();

        public string MovieSelectContentDuration = "0:00:00";


        /// <summary>
        /// Brushes cached per content type and returned by DefaultBrush. The ARGB values are the
        /// same ones SetBrush obtains by parsing its hex strings, so both properties give the same
        /// color for a type.
        /// </summary>
        private SolidColorBrush _movieDefaultColor = new SolidColorBrush(Color.FromArgb(255, 122, 197, 36));
        private SolidColorBrush _photoDefaultColor = new SolidColorBrush(Color.FromArgb(255, 250, 158, 2));
        private SolidColorBrush _musicDefaultColor = new SolidColorBrush(Color.FromArgb(255, 238, 127, 128));

		/// <summary>
		/// These collection properties are plain accessors. Assigning a new collection raises no
		/// PropertyChanged, so bindings that already hold the old instance are not told.
		/// </summary>
		public ObservableCollection<bool> ServersIncludedInAggregation
		{
			get { return _serversIncludedInAggregation; }
			set { _serversIncludedInAggregation = value; }
		}

		public ObservableCollection<Server> Servers
		{
			get { return _servers; }
			set { _servers = value; }
		}

		public ObservableCollection<LibraryContainer> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		public ObservableCollection<DMRItem> DmrItems
		{
			get { return _dmrItems; }
			set { _dmrItems = value; }
		}

		public ObservableCollection<LibraryContainer> ContentMovieItems
		{
			get { return _contentMovieItems; }
			set { _contentMovieItems = value; }
		}

		public ObservableCollection<LibraryContainer> ContentPhotoItems
		{
			get { return _contentPhotoItems; }
			set { _contentPhotoItems = value; }
		}

		public ObservableCollection<LibraryContainer> ContentMusicItems
		{
			get { return _contentMusicItems; }
			set { _contentMusicItems = value; }
		}

		#endregion


        /// <summary>
        /// Command fields created lazily by the WindowOption and WindowHelp getters and bound to
        /// the two handlers below.
        /// </summary>
        private DelegateCommand _windowOption;
        private DelegateCommand _windowHelp;
        /// <summary>
        /// Opens the option dialog, which runs as a separate process. If such a process already
        /// runs in this user's session, its window is sent a custom message and the method returns.
        /// Otherwise the executable is started from the setup path with the argument "start".
        /// Exceptions from process inspection and from launching are swallowed.
        /// </summary>
        public void OnWindowOption()
        {
            if (OptionProperties.Instance.SoundStatus)
            {
                PlaySound(Resources.Windows_Startup);
            }

            // optionWindowStart guards against re-entry. A second call made while the first one is
            // still inside this method returns at once.
            if (optionWindowStart)
                return;

            optionWindowStart = true;
            // GetProcessesByName takes the name without ".exe" and lists matching processes in
            // every session, which is why each one is filtered by session id below.
            Process[] procList = Process.GetProcessesByName("SmartShareOption");

            foreach (Process p in procList)
            {
                try
                {
                    // Only an instance in the caller's own Windows session counts. Reading
                    // SessionId can throw, for example when the process has already exited. The
                    // empty catch then moves on to the next process.
                    if (Process.GetCurrentProcess().SessionId == p.SessionId)
                    {

                        // Custom window message id sent to the option window with wParam 1 and
                        // lParam zero.
                        int WM_CUSTOM = 0x840 + 2;
                        // The option window's title is a fixed prefix followed by the current user
                        // name, so each user's instance can be told apart. The constructor's
                        // process watcher looks for the same title.
                        IntPtr hWnd = FindWindow(null, "SmartShareOption_" + DMCStack.Utils.UserInfo.UserName);

                        if (!(hWnd == IntPtr.Zero))
                        {
                            SendMessage(hWnd, WM_CUSTOM, (IntPtr)1, IntPtr.Zero);
                        }

                        // The flag is cleared before returning, so later calls are not blocked.
                        // Once a same-session process exists, the method returns whether or not
                        // its window was found.
                        optionWindowStart = false;
                        return;
                    }
                }
                catch (Exception)
                {

                }
            }


            try
            {
                Process p = new Process();
                // The option executable is expected in the DMS subfolder of
                // UserSettings.SmartShareSetupPath. A missing file makes Start throw, and the
                // empty catch below absorbs that.
                p.StartInfo.FileName = UserSettings.Instance.SmartShareSetupPath + "\\DMS\\SmartShareOption.exe";

                p.StartInfo.Arguments = "start";
                p.Start();
                optionWindowStart = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// FindServerOn is true while a server search started through RefreshRenderer or the
        /// option-close watcher is running. ServerAdded uses it to decide whether a newly seen
        /// server is aggregated immediately. ServerSearchComplete clears it.
        /// </summary>
        bool FindServerOn = false;
        /// <summary>
        /// Background thread running CreateLibraryXML. It stays null until the second or a later
        /// ServerSearchComplete first starts it. While it is null, AggregationCompleted_Callback
        /// does its own counting of finished servers through serverCount.
        /// </summary>
        Thread createLibraryXmlRunner = null;
        /// <summary>
        /// Polled by the CreateLibraryXML loop. It is set by CreateLibraryXmlRunnerAbort and reset
        /// just before a new runner starts.
        /// </summary>
        bool b_createLibraryXmlRunnerAbort = false;
        private delegate void RefreshRendererDelegate(bool b);

        /// <summary>
        /// Thread-pool entry point used by the process watcher. It calls RefreshRenderer(true)
        /// directly on the pool thread; nothing is marshalled to the UI thread here.
        /// </summary>
        private void RefreshRendererThread(object o)
        {
            RefreshRendererDelegate InvokArg = new RefreshRendererDelegate(RefreshRenderer);
            InvokArg(true);
        }

        /// <summary>
        /// Opens the compiled help file for the language returned by
        /// csLang.GetUserSelectedLanguage, and falls back to the en-US file. Process.Start with a
        /// document path hands the file to its associated viewer. If neither file exists nothing
        /// happens, and launch errors are swallowed.
        /// </summary>
        public void OnWindowHelp()
        {
            if (OptionProperties.Instance.SoundStatus)
            {
                PlaySound(Resources.Windows_Startup);
            }

            try
            {
                string str = UserSettings.Instance.SmartShareSetupPath + "\\DMC\\Help\\TALNENOR(" + SmartShare.ViewUtils.csLang.GetUserSelectedLanguage() + ").CHM";
                string str2 = UserSettings.Instance.SmartShareSetupPath + "\\DMc\\Help\\TALNENOR(en-US).CHM";
                if (File.Exists(str))
                {
                    System.Diagnostics.Process.Start(str);
                }
                else if (File.Exists(str2))
                {
                    System.Diagnostics.Process.Start(str2);
                }
            }
            catch
            {
            }
        }

		/// <summary>
		/// Number of servers finished in the current aggregation pass. CreateLibraryXML also uses
		/// it as the index into its server snapshot. AggregationCompleted_Callback increments it
		/// only while no runner thread exists, and both places reset it to 0 when a pass ends.
		/// </summary>
		int serverCount = 0;


        /// <summary>
        /// Count of completed server searches, incremented in ServerSearchComplete. Zero means the
        /// first search is still running. Several callbacks branch on 0, on 1 or less, and on more
        /// than 1 to choose between first-search and later-search behavior.
        /// </summary>
        public int ServerSearchCnt = 0;
        /// <summary>
        /// Becomes true once a full aggregation pass has finished. From then on,
        /// collection_ItemChanged looks for an existing copy of every incoming item, not only of
        /// items from the local server.
        /// </summary>
        private bool IsContentOverLapChecked = false;
        private IServerManager ServerManager    = null;
		private IRendererManager RendererManager = null;

		/// <summary>
		/// Set by AggregationCompleted_Callback when the first pass has counted every server.
		/// ServerSearchComplete starts the CreateLibraryXML runner only while this is true.
		/// </summary>
		public bool IsServerAggregationCompleted = false;
		private LibraryAggregation aggregation = null;

		private bool optionWindowStart = false;

		/// <summary>
		/// cvm and dmrvm are taken from resources of the main window in ContentViewModelSettings
		/// and DmrViewModelSettings. Most members dereference cvm without a null check, so they
		/// rely on the constructor having finished.
		/// </summary>
		private ContentsViewModel cvm = null;
		public HeaderViewModel CurrentHeaderViewMdoel = null;
		private DmrViewModel dmrvm = null;

		private ContentType _currentContentType = ContentType.Movie;

		/// <summary>
		/// View type per content type. The constructor loads them from OptionProperties,
		/// SaveViewType updates them from the contents view model, and SaveConditionProperties
		/// writes them back.
		/// </summary>
		public ViewType MovieViewType = ViewType.Tile;
		public ViewType PhotoViewType = ViewType.Tile;
		public ViewType MusicViewType = ViewType.Tile;

		/// <summary>
		/// Switching the content type fans the new value out in order. It goes to the renderer
		/// panel and every DMRItem, to OptionProperties, and to CurrentBrush with its notification.
		/// Then the contents view is rebound to that type's list and refreshed. During construction
		/// dmrvm and cvm are still null, so those blocks are skipped.
		/// </summary>
		public ContentType CurrentContentType
		{
			get
			{
				return _currentContentType;
			}
			set
			{
				_currentContentType = value;
                if (dmrvm != null)
                {
                    dmrvm.CurrentContentType = _currentContentType;
                    // DefaultBrush reads _currentContentType, which was already updated above, so
                    // the renderer panel gets the brush of the new type.
                    dmrvm.DefaultBrush = this.DefaultBrush;
                    // _dmrItems is also locked by RendererAdded, RendererRemoved and
                    // RendererSearchComplete. If another thread still changes the collection
                    // during the loop, the enumeration exception is logged rather than escaping
                    // the setter.
                    lock (_dmrItems)
                    {
                        try
                        {
                            foreach (DMRItem tempItem in _dmrItems)
                            {
                                tempItem.PlayControlModel.CurrentContentType = _currentContentType;
                                tempItem.ContentTypeText = dmrvm.ContentTypeText;
                            }
                        }
                        catch (Exception ex)
                        {
                            FileLogger.Instance.Log(LogLevel.Debug, "DVA ==> DMR Items List Exception : " + ex.ToString());
                        }
                    }
                }
				
				OptionProperties.Instance.StartContentViewType = value;

				// CurrentBrush's own setter raises no notification, so PropertyChanged is raised
				// here by hand after the new brush is computed.
				CurrentBrush = SetBrush();
				this.OnPropertyChanged("CurrentBrush");
				
				this.OnPropertyChanged("CurrentContentType");

				if (cvm != null)
				{
					cvm.CurrentContentType = _currentContentType;

					// The per-type collection must be attached before
					// RefreshContentCollectionView, so the refresh and the not-found message act
					// on the new type's items rather than the previous type's.
					AttachToCollectionView(_currentContentType);

					cvm.RefreshContentCollectionView();

                    if ((cvm.ContentViewWin != null))
                    cvm.ContentViewWin.ContentNotfoundMsg();

				}
			}
		}

        /// <summary>
        /// Stores the column layout of the movie, photo, music and album grid views as
        /// comma-separated header Tags in OptionProperties. ContentViewModelSettings passes these
        /// strings to cvm.GetGridViewColumn on the next start. cvm must be set, and each view must
        /// really be a GridView, or the as-cast yields null and GetColumnListString throws.
        /// </summary>
        public void SaveGridViewColumn()
        {
            OptionProperties.Instance.MovieGridViewColumns = GetColumnListString(cvm.MovieGridView as GridView);
            OptionProperties.Instance.PhotoGridViewColumns = GetColumnListString(cvm.PhotoGridView as GridView);
            OptionProperties.Instance.MusicGridViewColumns = GetColumnListString(cvm.MusicGridView as GridView);
            OptionProperties.Instance.CoverFlowGridViewColumns = GetColumnListString(cvm.AlbumView as GridView);
        }

        /// <summary>
        /// Joins the Tag of each column header in column order with commas. Columns whose header is
        /// not a GridViewColumnHeader, or whose Tag is null, are left out. For example, tags
        /// "Title", null and "Size" give "Title,Size", and no usable column gives "".
        /// </summary>
        public string GetColumnListString(GridView gridview)
        {
            string s="";
            
            foreach (GridViewColumn a in gridview.Columns)
            {
                if (a.Header is GridViewColumnHeader)
                {
                    GridViewColumnHeader header = a.Header as GridViewColumnHeader;
                    
                    

                    if (header.Tag != null)
                    {
                        if(s=="")
                        s = s + header.Tag;
                        else
                        s = s +","+ header.Tag;
                    }
                    
                }

            }
            return s;
        }

		private SolidColorBrush CreateBrush(string color)
		{
			return new SolidColorBrush(GetColorFromHexString(color));
		}

		/// <summary>
		/// Builds a fresh brush for the current content type on every call. Movie, photo and music
		/// have their own hex color, and any other value gets a fourth one.
		/// </summary>
		private SolidColorBrush SetBrush()
		{
			switch (_currentContentType)
			{
				case ContentType.Movie: return CreateBrush("#FF7AC524");
				case ContentType.Photo: return CreateBrush("#FFFA9E02");
				case ContentType.Music: return CreateBrush("#FFEE7F80");
				default: return CreateBrush("#FF9d7Fee");
			}
		}

		/// <summary>
		/// Parses an eight-digit hex color after removing '#'. The four two-digit pairs are read in
		/// order and passed to Color.FromArgb in that order. Example: "#FF7AC524" becomes FF, 7A,
		/// C5, 24, that is (255, 122, 197, 36), the same as _movieDefaultColor. Fewer than eight
		/// digits makes Substring throw, and a non-hex pair makes Convert.ToByte throw
		/// FormatException.
		/// </summary>
		private Color GetColorFromHexString(string s)
		{
			s = s.Replace("#", string.Empty);

			byte a = Convert.ToByte(s.Substring(0, 2), 16);
			byte b = Convert.ToByte(s.Substring(2, 2), 16);
			byte g = Convert.ToByte(s.Substring(4, 2), 16);
			byte r = Convert.ToByte(s.Substring(6, 2), 16);

			return Color.FromArgb(a, b, g, r);
		}


		/// <summary>
		/// Set only by the CurrentContentType setter, which raises the change notification itself.
		/// </summary>
		private Brush _CurrentBrush;

		public Brush CurrentBrush
		{
			get { return _CurrentBrush; }
			set { _CurrentBrush = value; }
		}

        /// <summary>
        /// Fills the selection summary panel under the content list. One selected item shows its
        /// own Duration and Size through the converters, several show their sums, and no selection
        /// hides all three panels. Each visible type's block runs in turn, so when several Visible
        /// flags are set the last of them (music) decides the result. It does nothing until cvm and
        /// its view exist.
        /// </summary>
        public void RefreshSelectedItemDataVisibility()
        {

            if (cvm == null) return;

            if (cvm.ContentViewWin == null) return;

            ContentDurationConverter durationConv = new ContentDurationConverter();
            ContentSizeConverter sizeConv = new ContentSizeConverter();

            
            if (MovieVisible == Visibility.Visible)
            {
                
                // With a movie selection only the movie panel is shown; the photo and music panels
                // are hidden so only one summary is visible.
                if (cvm.ContentViewWin.lvContentsArea.SelectedItems.Count > 0)
                {                    
                    cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Visible;
                    cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Hidden;
                    cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Hidden;
                    
                    // The frame-size rows are shown only for a single movie. They are collapsed
                    // for a multi-selection because sizes of several items cannot be shown as one
                    // frame size.
                    if (cvm.ContentViewWin.lvContentsArea.SelectedItems.Count == 1)
                    {
                        cvm.ContentViewWin.MovieSelectedItemFrameSize.Visibility = Visibility.Visible;
                        cvm.ContentViewWin.MovieSelectedItemFrameSize2.Visibility = Visibility.Visible;
                        cvm.ContentViewWin.MovieSelectedItemFrameSize3.Visibility = Visibility.Visible;
                        // With exactly one selected item, SelectedItem is that item. The as-cast
                        // assumes the list holds LibraryContainer objects. The converters are
                        // called directly with null target type, parameter and culture.
                        cvm.ContentViewWin.MovieSelectContentDuration.Text = durationConv.Convert((cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Duration, null, null, null).ToString();
                        cvm.ContentViewWin.MovieSelectContentSize.Text = sizeConv.Convert((cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Size, null, null, null).ToString(); 
                    }
                    else
                    {
                        cvm.ContentViewWin.MovieSelectedItemFrameSize.Visibility = Visibility.Collapsed;
                        cvm.ContentViewWin.MovieSelectedItemFrameSize2.Visibility = Visibility.Collapsed;
                        cvm.ContentViewWin.MovieSelectedItemFrameSize3.Visibility = Visibility.Collapsed;
                        // Multi-selection totals. Each Duration is parsed with TimeSpan.Parse and
                        // only its hours, minutes and seconds are added, so days and fractions are
                        // dropped. Example: "0:03:10" plus "1:00:05" gives 1:03:15. A Duration
                        // that does not parse is skipped by the empty catch.
                        TimeSpan sumDuration = new TimeSpan(0, 0, 0); ;
                        double sumSize = 0;

                        foreach (LibraryContainer item in cvm.ContentViewWin.lvContentsArea.SelectedItems)
                        {
                            try
                            {
                                TimeSpan itemDuration = TimeSpan.Parse(item.Duration);
                                sumDuration = sumDuration.Add(new TimeSpan(itemDuration.Hours, itemDuration.Minutes, itemDuration.Seconds));
                            }
                            catch { }

                            try
                            {
                                // Sizes are parsed as int and summed in a double. Empty or
                                // non-numeric text, or a value above 2147483647, makes int.Parse
                                // throw, and that item's size is left out. Example: "1500" and
                                // "2500" sum to 4000.
                                sumSize = sumSize + int.Parse(item.Size);
                            }
                            catch { }
                        }

                        // TimeSpan.ToString gives text such as "01:03:15", so the converter gets a
                        // string in the same shape as the single-item path passes.
                        cvm.ContentViewWin.MovieSelectContentDuration.Text = durationConv.Convert(sumDuration.ToString(), null, null, null).ToString();
                        cvm.ContentViewWin.MovieSelectContentSize.Text = sizeConv.Convert(sumSize.ToString(), null, null, null).ToString(); 
                    }
                }
                else
                {
                    cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Hidden;
                    cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Hidden;
                    cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Hidden;
                }
                
            }

            if (PhotoVisible == Visibility.Visible)
            {
                if (cvm.ContentViewWin.lvContentsArea.SelectedItems.Count > 0)
                {                    
                    cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Hidden;
                    cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Visible;
                    cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Hidden;

                    if (cvm.ContentViewWin.lvContentsArea.SelectedItems.Count == 1)
                    {
                        // The photo panel's resolution field is filled from Duration through the
                        // duration converter. For photos, DistributeItems writes the slideshow
                        // timeout into Duration, so this shows that text.
                        cvm.ContentViewWin.PhotoSelectContentResolution.Text = durationConv.Convert((cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Duration, null, null, null).ToString();
                        cvm.ContentViewWin.PhotoSelectContentSize.Text = sizeConv.Convert((cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Size, null, null, null).ToString(); 
                    }
                    else
                    {
                        // Same multi-selection totals as the movie block, written to the photo
                        // panel's fields.
                        TimeSpan sumDuration = new TimeSpan(0, 0, 0); ;
                        double sumSize = 0;

                        foreach (LibraryContainer item in cvm.ContentViewWin.lvContentsArea.SelectedItems)
                        {
                            try
                            {
                                TimeSpan itemDuration = TimeSpan.Parse(item.Duration);
                                sumDuration = sumDuration.Add(new TimeSpan(itemDuration.Hours, itemDuration.Minutes, itemDuration.Seconds));
                            }
                            catch { }

                            try
                            {
                                sumSize = sumSize + int.Parse(item.Size);
                            }
                            catch { }
                        }
                        cvm.ContentViewWin.PhotoSelectContentResolution.Text = durationConv.Convert(sumDuration.ToString(), null, null, null).ToString();
                        cvm.ContentViewWin.PhotoSelectContentSize.Text = sizeConv.Convert(sumSize.ToString(), null, null, null).ToString();
                    }

                }
                else
                {
                    cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Hidden;
                    cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Hidden;
                    cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Hidden;
                }
            }

            if (MusicVisible == Visibility.Visible)
            {
                 if (cvm.ContentViewWin.lvContentsArea.SelectedItems.Count > 0)
                 {
                     cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Hidden;
                     cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Hidden;
                     cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Visible;

                     // Same single-item and multi-item handling as the other types, written to the
                     // music panel's duration and size fields.
                     if (cvm.ContentViewWin.lvContentsArea.SelectedItems.Count == 1)
                     {
                         
                         cvm.ContentViewWin.MusicSelectContentDuration.Text = durationConv.Convert((cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Duration, null, null, null).ToString();
                         cvm.ContentViewWin.MusicSelectContentSize.Text = sizeConv.Convert((cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Size, null, null, null).ToString();

                     }
                     else
                     {
                         TimeSpan sumDuration = new TimeSpan(0, 0, 0); ;
                         double sumSize = 0;

                         foreach (LibraryContainer item in cvm.ContentViewWin.lvContentsArea.SelectedItems)
                         {
                             try
                             {
                                 TimeSpan itemDuration = TimeSpan.Parse(item.Duration);
                                 sumDuration = sumDuration.Add(new TimeSpan(itemDuration.Hours, itemDuration.Minutes, itemDuration.Seconds));
                             }
                             catch { }

                             try
                             {
                                 sumSize = sumSize + int.Parse(item.Size);
                             }
                             catch { }
                         }
                         cvm.ContentViewWin.MusicSelectContentDuration.Text = durationConv.Convert(sumDuration.ToString(), null, null, null).ToString();
                         cvm.ContentViewWin.MusicSelectContentSize.Text = sizeConv.Convert(sumSize.ToString(), null, null, null).ToString();
                     }
                 }
                 else
                 {
                     cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Hidden;
                     cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Hidden;
                     cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Hidden;
                 }
            }
        }

        /// <summary>
        /// All three type flags start as Visible. Each setter re-runs
        /// RefreshSelectedItemDataVisibility, so callers must set the other flags themselves to
        /// keep just one type visible.
        /// </summary>
        private Visibility _movieVisible = Visibility.Visible;
        private Visibility _photoVisible = Visibility.Visible;
        private Visibility _musicVisible = Visibility.Visible;
        private Visibility _explorerVisible = Visibility.Visible;


		/// <summary>
		/// The notification is raised before the panels are recomputed, so bindings already see the
		/// new flag when RefreshSelectedItemDataVisibility runs.
		/// </summary>
		public Visibility MovieVisible
		{
			get
			{
				return _movieVisible;
			}
			set
			{
				_movieVisible = value;
				OnPropertyChanged("MovieVisible");

                RefreshSelectedItemDataVisibility();
			}
		}

		public Visibility PhotoVisible
		{
			get
			{
				return _photoVisible;
			}
			set
			{
				_photoVisible = value;
				OnPropertyChanged("PhotoVisible");

                RefreshSelectedItemDataVisibility();
			}
		}

		public Visibility MusicVisible
		{
			get
			{
				return _musicVisible;
			}
			set
			{
				_musicVisible = value;
				OnPropertyChanged("MusicVisible");

                RefreshSelectedItemDataVisibility();
			}
		}

		public Visibility ExplorerVisible
		{
			get
			{
				return _explorerVisible;
			}
			set
			{
				_explorerVisible = value;
				OnPropertyChanged("ExplorerVisible");
			}
		}

        /// <summary>
        /// Returns the cached brush of the current type. Any other type falls back to the movie
        /// brush, whereas SetBrush uses a fourth color for that case.
        /// </summary>
        public SolidColorBrush DefaultBrush
        {
            get
            {
                if (_currentContentType == ContentType.Movie)
                {
                    return _movieDefaultColor;
                }
                if (_currentContentType == ContentType.Photo)
                {
                    return _photoDefaultColor;
                }
                if (_currentContentType == ContentType.Music)
                {
                    return _musicDefaultColor;
                }
                return _movieDefaultColor;
            }
        }

        /// <summary>
        /// Set by the window-closing path. ServerRemoved then processes removals even while
        /// offline.
        /// </summary>
        public bool _WindowClosing = false;
		private bool isService = true;
		/// <summary>
		/// Switching to false removes the local server's items, asks ServerManager to remove the
		/// server "uuid:"+GetUUID, and refreshes the view. Switching to true only notifies. On
		/// every set, even an unchanged one, cvm.ContentViewWin.IsMyServerServiceMsg is written
		/// with the inverse, so cvm and its view must exist first.
		/// </summary>
		public bool IsService
		{
			get { return isService; }
            set
            {
                if (isService != value)
                {
                    isService = value;

                    if (value != true)
                    {
                        RemoveMyServerContentItems();
                        // The local server's device name is "uuid:" followed by the database UUID,
                        // the same form MyDMSFind searches for.
                        ServerManager.ServerRemove("uuid:" + DMSSQLControl.Instance.GetUUID());
                        RefreshContentCollectionView();
                    }

                    this.OnPropertyChanged("IsService");                    
                }
                cvm.ContentViewWin.IsMyServerServiceMsg = !value;
            }
		}

		private bool _isOnline = true;
        bool IsShowCannotNetwork = false;
		/// <summary>
		/// Raises the notification on every set, even when the value is unchanged. Setting it to
		/// true also removes servers outside the current subnet through
		/// NotAccessibleServersRemoved.
		/// </summary>
		public bool IsOnline
		{
			get { return _isOnline; }
			set 
            { 
                _isOnline = value;
                this.OnPropertyChanged("IsOnline");
                
                if (value == true)
                    
                    NotAccessibleServersRemoved();
            }
		}

        /// <summary>
        /// Shows the modal no-network dialog once, while offline and when no dialog is already
        /// open. When the dialog closes, IsService is recomputed from whether the local server can
        /// be found. Afterwards the current availability from NetworkInterface is stored in
        /// IsOnline and returned.
        /// </summary>
        public bool ShowNetworkWarining()
        {
            
            if (IsOnline == false && IsShowCannotNetwork == false)
            {
                IsShowCannotNetwork = true;
                CannotNetwork cn = new CannotNetwork();
                cn.Owner = mainView;
                // Closed fires on the UI thread, where Dispatcher.Invoke runs the delegate inline.
                // GetMyServer can retry with one-second sleeps, so this step can take several
                // seconds before the dialog's ShowDialog returns.
                cn.Closed += (s, e) => { 
                    mainView.Dispatcher.Invoke(DispatcherPriority.Normal, new DmrView.ThisDelegate(() =>
                    {
                        Server myserver = GetMyServer();
                        if (myserver != null)
                        {
                            IsService = true;
                        }
                        else
                        {
                            IsService = false;
                        }
                    }
                    ));
                
                };
                cn.ShowDialog();
                // The network may have come back while the dialog was open. Re-reading it here
                // means the return value reflects the state after the dialog.
                IsOnline = NetworkInterface.GetIsNetworkAvailable();
                IsShowCannotNetwork = false;
                cn.Activate();
                
            }
            return IsOnline;
        }

        /// <summary>
        /// Delegate used by isUsingNetwork to run the warning on the main view's dispatcher,
        /// because network availability events arrive on another thread.
        /// </summary>
        private delegate void CannotNetworkWindowDlelgate();
        private void ShowNetworkWariningDelegate()
        {
            ShowNetworkWarining();  
        }


        /// <summary>
        /// Replaced by SetError(StandardError). Bindings are notified only when a different
        /// instance is assigned.
        /// </summary>
        private InformationErrorViewModel _informationErrorViewModel = new InformationErrorViewModel(null);
		public InformationErrorViewModel InformationErrorViewModel
		{
			get { return _informationErrorViewModel; }
			set
			{
				if (_informationErrorViewModel != value)
				{
					_informationErrorViewModel = value;
					this.OnPropertyChanged("InformationErrorViewModel");
				}
			}
		}

		/// <summary>
		/// Lazily created command bound to OnWindowOption. The same instance is returned on every
		/// later read.
		/// </summary>
		public ICommand WindowOption
		{
			get
			{
				if (null == this._windowOption)
				{
                    this._windowOption = new DelegateCommand(OnWindowOption);
				}
				return this._windowOption;
			}
		}

        public ICommand WindowHelp
		{
			get
			{
                if (null == this._windowHelp)
				{
                    this._windowHelp = new DelegateCommand(OnWindowHelp);
				}
                return this._windowHelp;
			}
		}


		/// <summary>
		/// Main window reference. No member of this class assigns it, and several members use it
		/// without a null check (RemoveItems, the ServerRefresh setter, CreateLibraryXML,
		/// ChangeSystemMode). It must be set before those run.
		/// </summary>
		public Evravel.Views.MainView _mainView = null;

		LoggingMessageControl logger = LoggingMessageControl.Instance;

        /// <summary>
        /// Wiring order matters. The managers and the aggregation get their observers and handlers
        /// first, then the Items mirror handler and the system event hooks. Next come the header,
        /// the contents view model (which creates cvm) and the renderer panel (which needs cvm).
        /// Last are the delayed first discovery, the option-process watcher and the local-server
        /// lookup.
        /// </summary>
        public MainViewModel(Window win, ContentType contenttype)
        {
            // ResourceDictionaryUtil.Resources is replaced with a new dictionary; SetError later
            // reads its error texts from this object.
            ResourceDictionaryUtil.Resources = new ResourceDictionary();

            // Registering as observer before any search starts means ServerAdded, ServerRemoved
            // and the renderer callbacks reach this object for every discovery.
            ServerManager = new DMCStack.MediaServer.ServerManager();
            ServerManager.Observers.Add(this);

            RendererManager = new DMCStack.MediaRenderer.RendererManager();
            RendererManager.Observers.Add(this);

            aggregation = new LibraryAggregation();
            // Both ItemAdded and ItemRemoved go to collection_ItemChanged, which only acts when
            // the event carries a NewItem.
            aggregation.ItemAdded += new EventHandler<LibraryAggregationEventArgs>(collection_ItemChanged);
            aggregation.ItemRemoved += new EventHandler<LibraryAggregationEventArgs>(collection_ItemChanged);
            aggregation.AggregationCompleted += new AggregationCompleted(AggregationCompleted_Callback);

            // Keeps the displayed collection in step with Items. Added items of the current type
            // that pass the server filter are appended to cvm's source; removed items are taken
            // out of it. Server counts are recomputed after every change. The action is compared
            // by its enum name, so Reset, Replace and Move only trigger the count refresh. The
            // handler runs on whichever thread changed Items.
            Items.CollectionChanged += (s, e) =>
            {
                if (e.Action.ToString().ToUpper().Equals("ADD"))
                {
                    ObservableCollection<LibraryContainer> viewItems = cvm.ContentCollectionView.Source as ObservableCollection<LibraryContainer>;

                    foreach (object newItem in e.NewItems)
                    {
                        LibraryContainer item = newItem as LibraryContainer;
                        if (item == null)
                            continue;

                        // Only items of the type on screen are copied; the others stay in Items
                        // and their per-type list until the type is switched.
                        if ((CurrentContentType == ContentType.Movie && item.IsVideoItem)
                            || (CurrentContentType == ContentType.Photo && item.IsPhotoItem)
                            || (CurrentContentType == ContentType.Music && item.IsMusicItem))
                        {
                            // Server filter: a combo Tag of "ALLCONTENT" in any case shows every
                            // server; otherwise the Tag must contain the item's server device
                            // name. A null SelectedItem makes this throw back into the code that
                            // modified Items.
                            if ((cvm.ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString().ToUpperInvariant() == "ALLCONTENT"
                                || (cvm.ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString().Contains(item.Server.UniqueDeviceName))
                            {
                                int sameCount = Items.Where(tempItem => tempItem.UniqueDeviceName.Contains(item.UniqueDeviceName) && item.Id.Equals(item.Id)).Count();

                                if (sameCount == 0)
                                {
                                    // Once something was added, the "no content" message is
                                    // cleared. The local-server empty message is cleared only when
                                    // the selected Tag contains the local UUID.
                                    cvm.ContentViewWin.IsShowContentCountErrorMsg = false;
                                    viewItems.Add(item);

                                    if (cvm.ContentViewWin.IsShowContentCountErrorMsg)
                                    {
                                        cvm.ContentViewWin.IsShowContentCountErrorMsg = false;
                                    }

                                    if (cvm.ContentViewWin.IsMyServerContentErrorMsg && (cvm.ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString().Contains(DMSSQLControl.Instance.GetUUID()))
                                    {
                                        cvm.ContentViewWin.IsMyServerContentErrorMsg = false;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (e.Action.ToString().ToUpper().Equals("REMOVE"))
                {
                    // ObservableCollection.Remove returns false for an item that is not shown, so
                    // the catch only logs other failures, such as a null source.
                    ObservableCollection<LibraryContainer> viewItems = cvm.ContentCollectionView.Source as ObservableCollection<LibraryContainer>;

                    foreach (object oldItem in e.OldItems)
                    {
                        LibraryContainer item = oldItem as LibraryContainer;
                        if (item != null)
                        {
                            try
                            {
                                viewItems.Remove(item);
                            }
                            catch (Exception ex)
                            {
                                FileLogger.Instance.Log(LogLevel.DebugAll1, "Content Remove Exception : " + ex.ToString());
                            }
                        }
                    }
                }

                // Runs four passes over Items per server, so the cost grows with servers times
                // items on every add or remove.
                ServerItemCountRefresh();
            };

            // Network availability changes drive IsOnline and the offline warning. Power mode
            // changes drive the suspend and resume handling in ChangeSystemMode.
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(isUsingNetwork);
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(ChangeSystemMode);

            if (OptionProperties.Instance.SoundStatus)
            {
                PlaySound(Resources._4pagechange);
            }

            // The stored view types are read before ContentViewModelSettings, whose GetViewType
            // call chooses the initial view from them.
            MovieViewType = OptionProperties.Instance.MovieViewType;
            PhotoViewType = OptionProperties.Instance.PhotoViewType;
            MusicViewType = OptionProperties.Instance.MusicViewType;

            // The header gets the content type both before and after cvm and dmrvm are wired, so
            // its second assignment happens with both view models present.
            HeaderViewModelSettings(win);
            CurrentHeaderViewMdoel.CurrentContentType = contenttype;
            ContentViewModelSettings(win);
            DmrViewModelSettings(win);

            cvm.dmrViewModel = dmrvm;
            cvm.DmrItems = DmrItems;
            CurrentHeaderViewMdoel.CurrentContentType = contenttype;

            // One-shot timer: two seconds after construction, the first tick stops the timer and
            // calls RefreshRenderer(true) on the UI thread. That call starts the first renderer
            // and server discovery.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 2);
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                RefreshRenderer(true);
            };
            timer.Start();

            // Forwards mouse-over state changes of the renderer panel to the content view, once
            // that view exists.
            dmrvm._dmrView.DMRItemMouseEnter += new DMRItemMouseEvent((isMouseOver) =>
            {
                if (cvm.ContentViewWin != null)
                {
                    cvm.ContentViewWin.text_DmrMouseOver_StateChanged(isMouseOver);
                }
            });

            // Watches process exits through WMI. When the option process ends and its window is
            // gone, the option results are read back. A chosen content refresh starts
            // RefreshRenderer on the thread pool, and a changed fast-refresh setting is copied to
            // cvm. Any failure while setting up the watcher is swallowed, and the application then
            // runs without it.
            try
            {
                OptionInfo.GetCurrentOptionData();
                OptionInfo.GetCurrentFastRefreshData();

                ManagementScope scope = new ManagementScope("\\\\.\\root\\CIMV2");
                // This builds the WQL query SELECT * FROM __InstanceDeletionEvent WITHIN 1 WHERE
                // TargetInstance isa "Win32_Process". WMI polls for ended processes once per
                // second.
                WqlEventQuery query = new WqlEventQuery("__InstanceDeletionEvent", new TimeSpan(0, 0, 1), "TargetInstance isa \"Win32_Process\"");
                ManagementEventWatcher watcher = new ManagementEventWatcher();
                watcher.Query = query;
                watcher.Scope = scope;
                // EventArrived is raised on a WMI thread, not the UI thread, which is why the
                // refresh is queued on the thread pool.
                watcher.EventArrived += (s, e) =>
                {
                    try
                    {
                        ManagementBaseObject targetInstance = (ManagementBaseObject)e.NewEvent["TargetInstance"];
                        // Win32_Process.Name includes the extension, so the comparison includes
                        // ".exe" and ignores case.
                        string processName = targetInstance["Name"].ToString();

                        if (processName.ToLowerInvariant() == "SmartShareOption.exe".ToLowerInvariant())
                        {
                            // If a window with the option title still exists (for example another
                            // instance of the option process), nothing is done for this exit.
                            IntPtr hWnd = FindWindow(null, "SmartShareOption_" + DMCStack.Utils.UserInfo.UserName);
                            if (hWnd == IntPtr.Zero)
                            {
                                if (OptionInfo.IsContentRefreshChecked())
                                {
                                    // FindServerOn is set before the refresh is queued, so servers
                                    // announced during this search are aggregated as they arrive.
                                    FindServerOn = true;
                                    FileLogger.Instance.Log(LogLevel.Debug, "Option DialogResult : True");
                                    ThreadPool.QueueUserWorkItem(new WaitCallback(RefreshRendererThread), new object());
                                }
                                else
                                {
                                    FileLogger.Instance.Log(LogLevel.Debug, "Option DialogResult : False");
                                }

                                if (OptionInfo.IsFastRefreshChanged)
                                {
                                    cvm.IsFastRefresh = OptionInfo.FastRefresh;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                };
                watcher.Start();
            }
            catch
            {
            }

            // MyDMSFind adds the local server to Servers when it is already known. MyServerRefresh
            // then aggregates it on a background worker.
            MyDMSFind();
            MyServerRefresh();
        }

        /// <summary>
        /// Recounts each server's items by device-name containment: an item counts for a server
        /// when its device name contains the server's. The total and the movie, photo and music
        /// counts are written onto the server object.
        /// </summary>
        private void ServerItemCountRefresh()
        {
            foreach (Server server in Servers)
            {
                server.ContentsCount = Items.Where(tempItem => tempItem.UniqueDeviceName.Contains(server.UniqueDeviceName)).Count();
                server.MovieCount = Items.Where(tempItem => tempItem.UniqueDeviceName.Contains(server.UniqueDeviceName) && tempItem.IsVideoItem).Count();
                server.PhotoCount = Items.Where(tempItem => tempItem.UniqueDeviceName.Contains(server.UniqueDeviceName) && tempItem.IsPhotoItem).Count();
                server.MusicCount = Items.Where(tempItem => tempItem.UniqueDeviceName.Contains(server.UniqueDeviceName) && tempItem.IsMusicItem).Count();
            }
        }

        /// <summary>
        /// Asks the local service for its state once. Only the ALIVE_ON answer counts as running.
        /// </summary>
        public bool IsMyDmsService()
        {
            if (SmartShare.ViewUtils.DMSProtocol.Instance.SendMessage2(DMSRequestType.DMSREQ_ALIVE) == DMSRespondType.DMSRES_ALIVE_ON)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the marker file dbdone.ok exists under the user application directory in
        /// User\&lt;user name&gt;\DB. MyServerRefresh aggregates the local server only after this
        /// file exists.
        /// </summary>
        public bool IsdDBDone
        {
            get
            {
                string filepath = DMCStack.Utils.UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\DB\dbdone.ok", DMCStack.Utils.UserInfo.UserName);
                if (System.IO.File.Exists(filepath))
                {                   
                    return true;
                }
                return false;
               
            }
        }

        /// <summary>
        /// Aggregates the local server in the background. The local server is looked up with
        /// retries, and the database marker is required. Then the aggregation starts, items the
        /// database lists as removed are dropped, the progress bar is hidden, RefreshUITimer is
        /// stopped and the combo selection is re-applied. An exception in DoWork is stored for
        /// RunWorkerCompleted, which has no handler here.
        /// </summary>
        public void MyServerRefresh()
        {
            FileLogger.Instance.Log(LogLevel.DebugAll3, "MyServerRefresh Start");
            BackgroundWorker bw = new BackgroundWorker();

            bw.DoWork += (s, e) =>
                {
                    Server myServer = GetMyServer();
                    if (myServer == null) return;


                    if (!IsdDBDone) return;

                    
                    if (_mainView != null)
                    {
                        // Invoke blocks the worker until the UI-thread part has finished, so the
                        // return just below comes after that work.
                        _mainView.Dispatcher.Invoke(DispatcherPriority.Normal,
                            (new DmrView.ThisDelegate(() =>
                            {
                                IsService = true;
                                FileLogger.Instance.Log(LogLevel.DebugAll3, "MyServerRefresh StartAggregation");
                                aggregation.StartAggregation(myServer);
                                FileLogger.Instance.Log(LogLevel.DebugAll3, "MyServerRefresh MyServerRemoveContent");
                                MyServerRemoveContent();
                                FileLogger.Instance.Log(LogLevel.DebugAll3, "MyServerRefresh ProgressBarShowControl");
                                ProgressBarShowControl(false);
                                FileLogger.Instance.Log(LogLevel.DebugAll3, "MyServerRefresh RefreshUITimer Stop");

                                RefreshUITimer.Stop();

                                if (cvm.ComboboxSelectedItem == null) return;

                                // The selected combo item is assigned to itself before and after
                                // DoEvents, so its setter runs again once pending layout and
                                // messages have been processed. DoEvents pumps the current
                                // thread's message queue, which also lets queued dispatcher work
                                // run.
                                cvm.ComboboxSelectedItem = cvm.ComboboxSelectedItem;
                                cvm.ComboboxSelectedItem.UpdateLayout();

                                System.Windows.Forms.Application.DoEvents();

                                cvm.ComboboxSelectedItem = cvm.ComboboxSelectedItem;
                                cvm.ComboboxSelectedItem.UpdateLayout();
                            })));
                        return;
                    }

                    // Same sequence as the dispatcher branch, run directly on the worker thread
                    // when no main view is set.
                    aggregation.StartAggregation(myServer);

                        MyServerRemoveContent();
                        
                        ProgressBarShowControl(false);                        

                        RefreshUITimer.Stop();

                        if (cvm.ComboboxSelectedItem == null) return;

                        cvm.ComboboxSelectedItem = cvm.ComboboxSelectedItem;
                        cvm.ComboboxSelectedItem.UpdateLayout();

                        System.Windows.Forms.Application.DoEvents();

                        cvm.ComboboxSelectedItem = cvm.ComboboxSelectedItem;
                        cvm.ComboboxSelectedItem.UpdateLayout();

                };

            bw.RunWorkerAsync();

        }

        /// <summary>
        /// Drops local-server items whose Id is in the database's removal list. Matches are
        /// collected first and removed in a second loop, because removing from Items while
        /// enumerating it would throw. Removing from Items also removes the item from the displayed
        /// collection through the constructor's handler; RemoveItems handles the per-type list. The
        /// view is refreshed even if the loop failed.
        /// </summary>
        public void MyServerRemoveContent()
        {
            List<string> removeIdList = DMSSQLControl.Instance.ProcGetRemoveContentList();
            List<LibraryContainer> removeList = new List<LibraryContainer>();

            try
            {
                foreach (LibraryContainer item in Items)
                {
                    if (item.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
                    {
                        foreach (string removeId in removeIdList)
                        {
                            if (item.Id == removeId)
                            {
                                removeList.Add(item);
                                break;
                            }
                        }
                    }
                }

                foreach (LibraryContainer item in removeList)
                {
                    Items.Remove(item);
                    RemoveItems(item);
                }
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.DebugAll1, "MyServerRemoveContent : " + ex);
            }

            RefreshContentCollectionView();
        }

        /// <summary>
        /// Called when the network comes back. Servers whose address IsNetworkAreaEqual reports as
        /// outside the current address and mask are removed, together with their items. A loopback
        /// current address means no usable interface, so nothing is removed then.
        /// </summary>
        private void NotAccessibleServersRemoved()
        {
            List<Server> removeList = new List<Server>();

            lock (_servers)
            {
                IPAddress currentAddress = DMCStack.Utils.NetUtils.GetCurrentIPAddress();
                if (currentAddress != null && currentAddress.ToString() == "127.0.0.1")
                {
                    return;
                }

                IPAddress ipaddress = DMCStack.Utils.NetUtils.GetCurrentIPAddress();
                IPAddress maskAddress = NetUtils.GetSubnetMask(ipaddress);

                foreach (Server server in _servers)
                {
                    if (!DMCStack.Utils.NetUtils.IsNetworkAreaEqual(server.IPAddress.ToString(), ipaddress, maskAddress))
                    {
                        removeList.Add(server);
                    }
                }

                foreach (Server server in removeList)
                {
                    logger.LogMessage("DVB==", "ServerRemoved =", new object[] { server.UniqueDeviceName, " /", server.Name });

                    RemoveServerItems(server);

                    // Servers and _servers are the same object, and Monitor locks are re-entrant
                    // for the thread that already holds the outer lock, so this inner lock does
                    // not block.
                    lock (Servers)
                    {
                        _servers.Remove(server);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the local server and retries when it is missing. The loop sleeps one second
        /// before each retry and stops after the try made at i = 5, so there are at most 7 lookups
        /// and about 6 seconds of sleeping. The calling thread blocks for that time.
        /// </summary>
        public Server GetMyServer()
        {

            Server myServer = MyDMSFind();

            if (myServer == null)
            {
                int i = 0;
                while (true)
                {
                    Thread.Sleep(1000);
                    myServer = MyDMSFind();
                    if (myServer != null || i >= 5)
                    { break; }
                    i++;
                }
            }
            return myServer;
        }

        /// <summary>
        /// Returns null while the local service has not started. Otherwise the server is looked up
        /// by "uuid:"+UUID in ServerManager. A found server is added to Servers once, matched by
        /// exact device name, and given its ServerManager reference so later ServerRemove calls
        /// work.
        /// </summary>
        private Server MyDMSFind()
        {
            
            FileLogger.Instance.Log(LogLevel.DebugAll1, "GetMyServer(FindByUDN Start) UUID :: uuid:" + DMSSQLControl.Instance.GetUUID());

            if (SmartShare.ViewUtils.DMSProtocol.Instance.IsDMSStart == false)

            {
                FileLogger.Instance.Log(LogLevel.DebugAll1, "GetMyServer MYDMS : NULL(IsDMSStart FALSE)");

                return null;

            }


            Server myServer = ServerManager.FindByUDN("uuid:" + DMSSQLControl.Instance.GetUUID());

            if (myServer != null)
            {
                FileLogger.Instance.Log(LogLevel.DebugAll1, "GetMyServer MYDMS : " + DMSSQLControl.Instance.GetUUID());


                lock (_servers)
                {
                    if (Servers.Where(s => s.UniqueDeviceName.Equals(myServer.UniqueDeviceName)).Count() == 0)
                    {
                        myServer.ServerManager = ServerManager;
                        Servers.Add(myServer);
                    }
                }
                return myServer;
            }

            FileLogger.Instance.Log(LogLevel.DebugAll1, "GetMyServer MYDMS : NULL");

            return null;
        }


        public void RefreshContentCollectionView()
        {
            cvm.RefreshContentCollectionView();
        }
        
        /// <summary>
        /// Loads more local-server content starting at startIndex and returns what SubAggregation
        /// returns. If the local server is absent or the call fails, startIndex is returned
        /// unchanged. The two-second timer restarts RefreshUITimer on each tick and stops once
        /// nRetcount has been assigned. When this runs on the UI thread, the first tick comes after
        /// the return, so one refresh is scheduled.
        /// </summary>
        public int SubContentAdd(int startIndex)
        {
            
            try
            {
                Server myServer = GetMyServer();
                if (myServer == null) return startIndex;

                DispatcherTimer sTimer = new DispatcherTimer();
                int nRetcount = -1;
                sTimer.Interval = new TimeSpan(0, 0, 2);
                sTimer.Tick += new EventHandler((e, s) =>
                {
                    RefreshUITimer.Start();
                    if (nRetcount != -1)
                    {
                        sTimer.Stop();
                    }
                });
                sTimer.Start();

                nRetcount = aggregation.SubAggregation(startIndex, GetMyServer());
                return nRetcount;
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.DebugAll1, "SubContentAdd : " + ex.ToString());
                return startIndex;
            }
        }

        /// <summary>
        /// Reloads the local server's contents from the database into a temporary collection. Their
        /// art paths are copied onto matching items in Items and in the displayed collection,
        /// matched by device-name containment and equal Id. An art path that is not an existing
        /// file is cleared and its background hidden. Per-item failures are ignored.
        /// </summary>
        public void RefreshMyThumbnail()
        {

           
            FileLogger.Instance.Log(LogLevel.DebugAll1, "RefreshMyThumbnail");
            Server myServer = GetMyServer();

            if (myServer != null)
            {
                LibraryCollection libraryCol = new LibraryCollection();
                DMSSQLControl.Instance.ProcGetContents(myServer, libraryCol);

                // The local server is marked as aggregated here, because its contents were just
                // read straight from the database.
                myServer.IsAggregationCompleted = true;

                ObservableCollection<LibraryContainer> cvmItems = (cvm.ContentCollectionView.Source as ObservableCollection<LibraryContainer>);

                LibraryContainer temp = null;
                foreach (LibraryContainer newItem in libraryCol.Items)
                {
                    try
                    {
                        foreach (LibraryContainer item in Items.Where(item => item.UniqueDeviceName.Contains(newItem.UniqueDeviceName) && item.Id.Equals(newItem.Id)))
                        {
                            temp = item;
                        }

                        if (temp != null)
                        {
                            temp.ArtUri = newItem.ArtUri;

                            if (File.Exists(temp.ArtUri) == true)
                            {
                                temp.IsBGVisibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                temp.ArtUri = "";
                                temp.IsBGVisibility = System.Windows.Visibility.Hidden;
                            }
                        }

                        foreach (LibraryContainer item in cvmItems.Where(item => item.UniqueDeviceName.Contains(newItem.UniqueDeviceName) && item.Id.Equals(newItem.Id)))
                        {
                            temp = item;
                        }
                        if (temp != null)
                        {
                            temp.ArtUri = newItem.ArtUri;

                            if (File.Exists(temp.ArtUri) == true)
                            {
                                temp.IsBGVisibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                temp.ArtUri = "";
                                temp.IsBGVisibility = System.Windows.Visibility.Hidden;
                            }
                        }
                    }
                    catch { }
                }

            }

        }

        /// <summary>
        /// When the value falls from true to false, ContentItemsCountChecked runs through the main
        /// view's dispatcher; from the UI thread, Invoke runs it inline. Then the value is stored,
        /// copied into cvm's refresh state and refresh text, and notified. _mainView and cvm must
        /// be set.
        /// </summary>
        public bool ServerRefresh
        {
            
            get { return serverRefresh; }
            set
            {
                
                if (value == false && serverRefresh == true)
                {
                    // ContentCheck is reset to null before one handler is added, so the Invoke
                    // below calls exactly one delegate even if this path runs many times.
                    ContentCheck = null;
                    if (ContentCheck != null) ContentCheck = null;
                    ContentCheck += new DelegateZeroCountParameter(ContentItemsCountChecked);
                    _mainView.Dispatcher.Invoke(DispatcherPriority.Normal, ContentCheck);
                }

                serverRefresh = value;
                cvm.IsServerRefresh = value;
                cvm.RefreshTextState = value;                
                this.OnPropertyChanged("ServerRefresh");
            }
        }

        /// <summary>
        /// Set when the system resumes while offline. isUsingNetwork then runs the postponed
        /// refresh once the network is back.
        /// </summary>
        private bool IsOnlineReq = false;
		/// <summary>
		/// True from when RefreshRenderer starts renderer discovery until RendererSearchComplete.
		/// It prevents overlapping renderer searches, and RendererAdded skips duplicate renderers
		/// only while it is true.
		/// </summary>
		public bool RendererRefresh = false;	

        /// <summary>
        /// Watchdog for a server refresh that never ends. Every two seconds it counts one tick
        /// while ServerRefresh stays true. On the 302nd tick the count exceeds 300 and
        /// ServerRefresh is forced to false, about 604 seconds after the start.
        /// </summary>
        private DispatcherTimer RefreshTextTimer;
        private int RefreshTextTimerCount;
        
        /// <summary>
        /// Does nothing while offline or while a renderer search runs. Otherwise renderers that
        /// fail their access check are dropped and discovery starts. With bServerSearch and no
        /// server refresh running, it also resets the server state and starts server discovery.
        /// Exceptions are logged.
        /// </summary>
        public void RefreshRenderer(bool bServerSearch)
        {
            try
            {
                FileLogger.Instance.Log(LogLevel.Debug, "DVB==RefreshRenderer = Clicked"); 

                if (IsOnline == false)
                {
                    FileLogger.Instance.Log(LogLevel.Debug, "RefreshRenderer (Parameter : " + bServerSearch + ") IsOnline False"); 
                    
					return;
                }

                if (RendererRefresh == true) return;


                FileLogger.Instance.Log(LogLevel.Debug, "DVB==RefreshRenderer = Started");


                // Delete invalid renderer
                List<Renderer> invalidList = new List<Renderer>();

                
                // Invalid renderers are collected first and removed in a second loop, so nothing
                // is removed while the renderer list is being walked.
                foreach (Renderer r in this.RendererManager.GetRenderers())
                {
                    if (!r.IsValidCheckAccess())
                    {
                        invalidList.Add(r);
                    }
                }

                foreach (Renderer r in invalidList)
                {
                    this.RendererManager.RendererRemoved(r.UniqueDeviceName);
                }

                
                // Set before FindRenderers, so RendererAdded callbacks raised during discovery
                // already apply the duplicate check.
                RendererRefresh = true;

                // new renderer add
                this.RendererManager.FindRenderers();
                
                // Server discovery runs only when requested and only when no server refresh is
                // already running, so repeated clicks do not restart a search.
                if (bServerSearch)
                {
                    if (!ServerRefresh)
                    {
                        if (RefreshTextTimer == null)
                        {
                            RefreshTextTimer = new DispatcherTimer();
                            RefreshTextTimer.Interval = TimeSpan.FromSeconds(2);
                            RefreshTextTimer.Tick += new EventHandler(new EventHandler((e, s) =>
                            {
                                if (RefreshTextTimerCount > 300)
                                {
                                    ServerRefresh = false;
                                }

                                if (ServerRefresh == false)
                                {
                                    RefreshTextTimer.Stop();
                                    RefreshTextTimerCount = 0;
                                }
                                else
                                {
                                    RefreshTextTimerCount++;
                                }

                            }));
                        }

                        // The watchdog count restarts at zero for every new search.
                        RefreshTextTimer.Stop();
                        RefreshTextTimerCount = 0;

						List<Server> temp = new List<Server>();


						// Invalid servers are only collected under the lock; the removal calls
						// below run outside it.
						lock (Servers)
                        {
                            
                            try
                            {
                                foreach (var num in Servers)
                                {

                                    if (!num.IsValid())
                                    {
                                        temp.Add(num);
                                        FileLogger.Instance.Log(LogLevel.Debug,
                                         string.Format("Server IsValid False : {0}", num.Name));
                                    }
                                }
                            }
                            catch
                            {

                            }
						}
						foreach (Server server in temp)
						{
                            try
                            {
                                // First throws when no item from that server exists, and the catch
                                // then skips the server. So only invalid servers that still have
                                // items are removed here, and the null check never sees null.
                                LibraryContainer removeServer = (Items.Where(r => r.UniqueDeviceName.Equals(server.UniqueDeviceName))).First();
                                if (removeServer != null)
                                {
                                    FileLogger.Instance.Log(LogLevel.DebugAll3, "RefreshRenderer RemoveServer : {0}", server.UniqueDeviceName);
                                    (server).ServerManager.ServerRemove(server.UniqueDeviceName);
                                }
                            }
                            catch
                            {
                            }
						}

                        // A runner still aggregating from the previous search is stopped before
                        // the new search resets the shared counters.
                        if (createLibraryXmlRunner != null && createLibraryXmlRunner.IsAlive == true)
                        {
                            CreateLibraryXmlRunnerAbort();
                        }

                        
                        FindServerOn = true;

						// Every item is marked invalid. collection_ItemChanged sets Valid again
						// for items that are reported again, and AggregationCompleted_Callback
						// removes the ones still invalid on later searches.
						for (int i = 0; i < Items.Count; i++)
						{
							Items[i].Valid = false;
						}


                        ServerRefresh = true;
                        RefreshTextTimer.Start();
                        
						foreach (Server server in Servers)
						{
							// On the first search the local server keeps its IsAggregation flag;
							// on later searches every server is reset.
							// AggregationCompleted_Callback sets the flag again per server and
							// ends ServerRefresh when all servers have it.
							if (ServerSearchCnt == 0)
							{
								if (!server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
									server.IsAggregation = false;
							}
							else
							{
								server.IsAggregation = false;

							}
						}
						cvm.SetRefreshState();

                        // Discovery starts last, after every flag is reset, so ServerAdded
                        // callbacks see the new state.
                        ServerManager.FindServers();
                    }

                }
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.DebugAll1, "RefreshRenderer" + e); 
            }
        }
        
        private bool StartFindServerCompleted = false;

        /// <summary>
        /// Removes the items of one server from Items and from its per-type list under the Items
        /// lock, then re-syncs the list control and schedules a UI refresh. An item matches when
        /// the server's device name contains the item's, so an item with an empty device name
        /// matches every server.
        /// </summary>
        public void RemoveServerContentItems(Server server)
        {
            try
            {
                logger.LogMessage("DVA - RemoveServerContentItems : ", server.Name + "  :  " + server.UniqueDeviceName);

                lock (Items)
                {
                    List<LibraryContainer> removeList = new List<LibraryContainer>();
                    foreach (LibraryContainer item in Items)
                    {
                        if (server.UniqueDeviceName.Contains(item.UniqueDeviceName))
                        {
                            removeList.Add(item);
                        }
                    }

                    foreach (LibraryContainer item in removeList)
                    {
                        Items.Remove(item);

                        if (item.IsVideoItem)
                        {
                            ContentMovieItems.Remove(item);
                        }
                        else if (item.IsPhotoItem)
                        {
                            ContentPhotoItems.Remove(item);
                        }
                        else if (item.IsMusicItem)
                        {
                            ContentMusicItems.Remove(item);
                        }
                    }
                }
            }
            catch
            {
            }

            ContentItemsCountChecked();
            RefreshUITimer.Start();
        }

        /// <summary>
        /// Removes every item whose server's device name contains the local UUID. The work runs
        /// synchronously on the content view's dispatcher, because Items feeds bound collections.
        /// ContentItemsCountChecked and a UI refresh follow even after a failure.
        /// </summary>
        public void RemoveMyServerContentItems()
        {
            try
            {
                cvm.ContentViewWin.Dispatcher.Invoke((Action)(() =>
                {
                    List<LibraryContainer> removeList = new List<LibraryContainer>();
                    foreach (LibraryContainer item in Items)
                    {
                        if (item.Server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
                        {
                            removeList.Add(item);
                        }
                    }

                    foreach (LibraryContainer item in removeList)
                    {
                        Items.Remove(item);

                        if (item.IsVideoItem)
                        {
                            ContentMovieItems.Remove(item);
                        }
                        else if (item.IsPhotoItem)
                        {
                            ContentPhotoItems.Remove(item);
                        }
                        else if (item.IsMusicItem)
                        {
                            ContentMusicItems.Remove(item);
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.DebugAll1, "RemoveMyServerContentItems : " + ex);
            }

            ContentItemsCountChecked();
            RefreshUITimer.Start();
        }

        public void OnRefresh()
        {
            cvm.OnRefresh();
        }

        public void ContentEnterPlay()
        {
            cvm.ContentViewWin.ContentEnterPlay();
        }

        private delegate void RemoveDMRDelegate();
        
		/// <summary>
		/// Puts the current renderer back into PlayTo view, then reports the first DMRItem's
		/// renderer as removed over and over. The loop ends only when DmrItems is empty, so each
		/// ReportRemoval must lead to that item leaving DmrItems, as RendererRemoved does.
		/// </summary>
		public void RemoveDmrList()
		{
            if (this.dmrvm.CurrentDmr != null) this.dmrvm.CurrentDmr.CurrentDmrViewType = DmrViewType.PlayTo;
            
            while (true)
            {
                DMRItem DMRItem = this.DmrItems.FirstOrDefault();
                if (DMRItem == null)
                    break;

                this.RendererManager.ReportRemoval(DMRItem.Renderer);
            }
        }

        /// <summary>
        /// Sends Stop to every renderer that is not stopped, each on its own BackgroundWorker, so
        /// one slow device does not hold up the loop. Failures of single stops are logged inside
        /// the workers.
        /// </summary>
        public void DmrItemAllStop()
        {
            try
            {
                FileLogger.Instance.Log(LogLevel.Debug, string.Format("DmrItemAllStop"));
                foreach (DMRItem dmrItem in DmrItems)
                {
                    if (dmrItem.CurrentState != PlayState.Stopped)
                    {
                        BackgroundWorker bw = new BackgroundWorker();
                        bw.DoWork += (w, e) =>
                            {
                                try
                                {
                                    dmrItem.Renderer.Stop(dmrItem.CurrentPlayItem);
                                }
                                catch (Exception ex)
                                {
                                    FileLogger.Instance.Log(LogLevel.DebugAll1, ex);
                                }
                            };
                        bw.RunWorkerAsync();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On resume, the main view is disabled for five seconds. Then a refresh runs if online; if
        /// offline, IsOnlineReq marks it for the next reconnect. Suspend, the remaining mode
        /// besides StatusChange, only ends ServerRefresh. StatusChange is ignored.
        /// </summary>
        private void ChangeSystemMode(object obj, PowerModeChangedEventArgs eArg)
        {
            PowerModes mode = eArg.Mode;

            if (mode == PowerModes.Resume)
            {
                try
                {
                    FileLogger.Instance.Log(LogLevel.Debug, "CurrentPowerMode == PowerModes.Resume");
                    logger.LogMessage("DVB==", "ChangeSystemMode =", new object[] { eArg.Mode.ToString() });

                    DispatcherTimer timer = new DispatcherTimer();
                    // The five-second delay happens through a dispatcher timer rather than a
                    // sleep, so the UI stays responsive while it is disabled.
                    timer.Interval = new TimeSpan(0, 0, 5);
                    _mainView.IsEnabled = false;
                    timer.Tick += (s, e) =>
                    {
                        timer.Stop();
                        _mainView.IsEnabled = true;

                        if (IsOnline)
                        {
                            ServerRefresh = false;
                            RefreshRenderer(true);
                        }
                        else
                        {
                            ServerRefresh = false;
                            IsOnlineReq = true;
                        }
                    };
                    timer.Start();
                }
                catch (Exception ex)
                {
                    FileLogger.Instance.Log(LogLevel.DebugAll1, "ChangeSystemMode : " + ex);
                }
            }
            else if (mode != PowerModes.StatusChange)
            {
                ServerRefresh = false;
            }
        }

        /// <summary>
        /// Ignores events that repeat the known state. Coming online runs a refresh postponed by a
        /// resume. Going offline shows the warning on the UI thread and then aborts the runner.
        /// Invoke waits for the modal dialog, so the abort happens only after the dialog has
        /// closed.
        /// </summary>
        private void isUsingNetwork(object obj, NetworkAvailabilityEventArgs eArg)
        {
            if (IsOnline == eArg.IsAvailable)
                return;

            IsOnline = eArg.IsAvailable;
            FileLogger.Instance.Log(LogLevel.Debug, "IsOnline Change : " + eArg.IsAvailable);

            if (IsOnline)
            {
                if (IsOnlineReq)
                {
                    IsOnlineReq = false;
                    ServerRefresh = false;
                    RefreshRenderer(true);
                }
            }
            else
            {
                _mainView.Dispatcher.Invoke(DispatcherPriority.Normal, new CannotNetworkWindowDlelgate(ShowNetworkWariningDelegate));
                CreateLibraryXmlRunnerAbort();
            }
        }

        /// <summary>
        /// Creates the header view model and binds it to the header's layout root. win must be a
        /// MainView, or the as-cast yields null and this throws.
        /// </summary>
        private void HeaderViewModelSettings(Window win)
        {
            CurrentHeaderViewMdoel = new HeaderViewModel();
            CurrentHeaderViewMdoel.MainViewModel = this;
            (win as MainView).HeaderView.LayoutRoot.DataContext = CurrentHeaderViewMdoel;
        }

		/// <summary>
		/// Takes the ContentsViewModel declared as a resource of the content view, so the XAML
		/// bindings and this class share one instance. It wires that view's controls into it,
		/// builds the grid views with the saved columns, chooses the initial view and sets the
		/// DataContext.
		/// </summary>
		private void ContentViewModelSettings(Window win)
		{
			ViewType viewType = GetViewType(CurrentContentType); 

			cvm = ((ContentsViewModel)((win as MainView).ContentView.FindResource("ContentsViewModelDataSource")));

            ContentsView cwin = (win as MainView).ContentView;

			cvm.mainViewModel = this;
            cvm.ContentViewWin = cwin;
            cvm.ContentsView = cwin.lvContentsArea;
            cvm.Progressbar = cwin.ContentsLoadCanvas;
            // The progress canvas starts visible, and aggregation callbacks hide it through
            // ProgressBarShowControl later.
            cvm.Progressbar.Visibility = System.Windows.Visibility.Visible;

            cvm.SortComboBox = cwin.cbSortBy;
			
			cvm.TileRadioButton = cwin.btnTile_RadioButton;
			cvm.ListRadioButton = cwin.btnList_RadioButton;
			cvm.GridRadioButton = cwin.btnGrid_RadioButton;
			cvm.AlbumRadioButton = cwin.btnAlbum_RadioButton;
            // The view first gets an empty collection; AttachToCollectionView2 then binds the
            // current type's list and fills it in batches.
            cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
			AttachToCollectionView2(CurrentContentType);

            cvm.TileView = ((System.Windows.Controls.ViewBase)cwin.FindResource("ContentsTileView"));
			cvm.ListView = ((System.Windows.Controls.ViewBase)cwin.FindResource("ContentsListView"));

            // Column strings are the ones SaveGridViewColumn stored: header Tags joined with
            // commas.
            cvm.MovieGridView = cvm.GetGridViewColumn(((GridView)cwin.FindResource("movie_ContentsGridView")), OptionProperties.Instance.MovieGridViewColumns);
            cvm.PhotoGridView = cvm.GetGridViewColumn(((GridView)cwin.FindResource("photo_ContentsGridView")), OptionProperties.Instance.PhotoGridViewColumns);
            cvm.MusicGridView = cvm.GetGridViewColumn(((GridView)cwin.FindResource("music_ContentsGridView")), OptionProperties.Instance.MusicGridViewColumns);

            // FindResource throws when a key is missing, so the per-type list views are optional
            // and a missing one leaves its property unset.
            try
            {
                cvm.MovieListView = ((System.Windows.Controls.ViewBase)cwin.FindResource("movie_ContentsListView"));
                cvm.PhotoListView = ((System.Windows.Controls.ViewBase)cwin.FindResource("photo_ContentsListView"));
                cvm.MusicListView = ((System.Windows.Controls.ViewBase)cwin.FindResource("music_ContentsListView"));
            }
            catch { }

			cvm.AlbumView = cvm.GetGridViewColumn(((GridView)cwin.FindResource("musicCoverFlow_ContentsGridView")), OptionProperties.Instance.CoverFlowGridViewColumns);

            // The cover-flow control is expected as the first child; any other type makes the
            // as-cast give null.
            cvm.AlbumList = cwin.CoverFlow.Children[0] as CoverFlowLib.ElementFlowEx;

            cvm.SetAlbumListEvent();

            (cvm.MovieGridView as GridView).Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(cvm.ListViewHeaderChanged);
            (cvm.PhotoGridView as GridView).Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(cvm.ListViewHeaderChanged);
            (cvm.MusicGridView as GridView).Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(cvm.ListViewHeaderChanged);

            cvm.GridViewItemStyle = cwin.FindResource("gridViewItem") as Style;
            cvm.ListVIewItemStyle = cwin.FindResource("listViewItem") as Style;

			// The initial view uses the type stored for CurrentContentType.
			cvm.ChangeView(viewType,false);
				

            cvm.ContentInfo = ((Evravel.Models.ContentInformation)(win as MainView).ContentView.FindResource("ContentInformation"));

            (win as MainView).ContentView.LayoutRoot.DataContext = cvm;

		}

		/// <summary>
		/// Takes the renderer panel's view model from its resources, binds its collection view to
		/// DmrItems, and links it back to this object and to cvm. It needs cvm to be set already.
		/// </summary>
		private void DmrViewModelSettings(Window win)
		{
			dmrvm = ((DmrViewModel)(win as MainView).ContentView.DMRView.FindResource("DmrViewModelDataSource"));

			dmrvm.DmrCollectionView.Source = DmrItems;
			dmrvm.MainViewModel = this;
			dmrvm.RefContentsViewModel = cvm;
		}

		/// <summary>
		/// Stops aggregation for every server and reports each one removed, taking the first server
		/// each time. The loop ends only when _servers is empty. In this class that happens in
		/// ServerRemoved, which removes servers only when _WindowClosing or IsOnline is true; its
		/// lock on _servers is re-entrant for this thread.
		/// </summary>
		public void StopAggregation()
		{
			lock (_servers)
			{
				while (true)
				{
					Server item = (_servers.FirstOrDefault());

					if (item == null)
						break;

					aggregation.StopAggregation(item, false);
					ServerManager.ReportRemoval(item);
				}

			}

		}

        bool serverRefresh = false;

		/// <summary>
		/// During a renderer search, a renderer whose device name is already in DmrItems is
		/// ignored. Otherwise it is registered with RendererListManager and a new DMRItem, wired to
		/// the panels and in Ready state, is appended under the lock. Outside a search no duplicate
		/// check is made.
		/// </summary>
		public void RendererAdded(Renderer renderer)
		{

            try
            {
                FileLogger.Instance.Log(LogLevel.Debug, string.Format("RendererAdded : {0}", renderer.Name));


                if (RendererRefresh == true)
                {
                    lock (_dmrItems)
                    {

                        DMRItem dItem = null;

                        try
                        {
                            // First throws when no item matches; the catch leaves dItem null,
                            // which means the renderer is new.
                            dItem = (_dmrItems.Where(r => r.Renderer.UniqueDeviceName.Equals(renderer.UniqueDeviceName)).First());
                        }
                        catch
                        {

                        }
                        if (dItem != null) return;
                    }
                }



                RendererListManager.Instance.AddRendererItem(renderer);

                DMRItem item = new DMRItem(renderer);
                item.PlayControlModel = new PlayControlViewModel(item);
                item.PlayControlModel.CurrentContentType = this.CurrentContentType;
                item.DmrModel = dmrvm;
                item.MainViewModel = this;
                item.DmrViewState = DmrViewState.Ready;

                item.IsOnHold = false;

                lock (_dmrItems)
                    _dmrItems.Add(item);
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.DebugAll1, "RendererAdded Exception : " + ex.ToString());
            }

		}

        private delegate void DelegateRemoveServerContentItems(Server server);        

		/// <summary>
		/// Removes the DMRItem of a lost renderer. Before the main view is loaded it is dropped
		/// directly. On the UI thread it is handled at once; from other threads the same steps are
		/// queued with BeginInvoke, so this returns before the removal. Removal switches a PlayList
		/// view of that renderer back to PlayTo and marks the item on hold first.
		/// </summary>
		public void RendererRemoved(Renderer renderer)
		{
            try
            {

                if (_mainView == null || _mainView.IsLoaded == false)
                {
                    DMRItem item;
                    lock (_dmrItems)
                    {
                        item = null;
                        try
                        {
                            // First throws when no item matches, and the catch then leaves item
                            // null.
                            item = (_dmrItems.Where(r => r.Renderer.UniqueDeviceName.Equals(renderer.UniqueDeviceName)).First());
                        }
                        catch
                        {

                        }
                        if (item != null)
                        {
                            lock (_dmrItems)
                                _dmrItems.Remove(item);
                            FileLogger.Instance.Log(LogLevel.DebugAll3, "MainWindow Not Loaded :: Renderer Removed ID = " + item.UID);                            
                        }
                    }
                }
                else
                {
                    if (Thread.CurrentThread == _mainView.Dispatcher.Thread)
                    {
                        FileLogger.Instance.Log(LogLevel.Debug, string.Format("RendererRemoved : {0}", renderer.Name));

                        var windows = Application.Current.Windows;
                        var window = new Window();

                        foreach (Window w in windows)
                        {
                            if (w is Evravel.Views.MainView)
                            {
                                window = w as Evravel.Views.MainView;
                            }
                        }

                        if (window.Equals(null))
                            return;

                        lock (_dmrItems)
                        {
                            DMRItem item = null;
                            try
                            {
                                item = (_dmrItems.Where(r => r.Renderer.UniqueDeviceName.Equals(renderer.UniqueDeviceName)).First());
                            }
                            catch
                            {

                            }

                            if (item != null)
                            {

                                FileLogger.Instance.Log(LogLevel.Debug, "DVA RendererRemoved (Name : " + item.Nickname + "   UUID : " + item.Renderer.UniqueDeviceName + "IP Address : " + item.Renderer.IPAddress.ToString() + ")");

                                try
                                {
                                    // CurrentDmr may be null; the resulting exception is
                                    // swallowed, so a missing current renderer does not stop the
                                    // removal.
                                    if (dmrvm.CurrentDmr.CurrentDmrViewType == DmrViewType.PlayList && dmrvm.CurrentDmr.Renderer.UniqueDeviceName.Equals(item.Renderer.UniqueDeviceName))
                                    {
                                        dmrvm.CurrentDmr.CurrentDmrViewType = DmrViewType.PlayTo;
                                    }
                                }
                                catch
                                {
                                }

                                // IsOnHold is set before the item leaves the collection, so
                                // anything still holding the item sees it as on hold.
                                item.IsOnHold = true;

                                lock (_dmrItems)
                                {
                                    _dmrItems.Remove(item);
                                }

                                if (OptionProperties.Instance.SoundStatus)
                                {
                                    PlaySound(Resources.Windows_Hardware_Remove);
                                }
                            }
                        }
                    }
                    else
                    {
                        // BeginInvoke queues the work and returns at once; the callback thread
                        // does not wait for the removal.
                        _mainView.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            FileLogger.Instance.Log(LogLevel.Debug, string.Format("RendererRemoved : {0}", renderer.Name));

                            var windows = Application.Current.Windows;
                            var window = new Window();

                            foreach (Window w in windows)
                            {
                                if (w is Evravel.Views.MainView)
                                {
                                    window = w as Evravel.Views.MainView;
                                }
                            }

                            if (window.Equals(null))
                                return;

                            lock (_dmrItems)
                            {
                                DMRItem item = null;
                                try
                                {
                                    item = (_dmrItems.Where(r => r.Renderer.UniqueDeviceName.Equals(renderer.UniqueDeviceName)).First());
                                }
                                catch
                                {

                                }
                                if (item != null)
                                {

                                    FileLogger.Instance.Log(LogLevel.Debug, "DVA RendererRemoved (Name : " + item.Nickname + "   UUID : " + item.Renderer.UniqueDeviceName + "IP Address : " + item.Renderer.IPAddress.ToString() + ")");

                                    try
                                    {
                                        if (dmrvm.CurrentDmr.CurrentDmrViewType == DmrViewType.PlayList && dmrvm.CurrentDmr.Renderer.UniqueDeviceName.Equals(item.Renderer.UniqueDeviceName))
                                        {
                                            dmrvm.CurrentDmr.CurrentDmrViewType = DmrViewType.PlayTo;
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    item.IsOnHold = true;

                                    lock (_dmrItems)
                                    {
                                        _dmrItems.Remove(item);
                                    }

                                    if (OptionProperties.Instance.SoundStatus)
                                    {
                                        PlaySound(Resources.Windows_Hardware_Remove);
                                    }
                                }
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.Debug, string.Format("RendererRemoved Error: {0} ======={1}", renderer.Name, ex.ToString()));
            }

		}

		/// <summary>
		/// Ends the renderer search, reports removal of renderers that fail CheckAccess, and
		/// refreshes the content list items. A failure inside the loop stops the check for the
		/// remaining renderers.
		/// </summary>
		public void RendererSearchComplete()
		{

			RendererRefresh = false;

            lock (_dmrItems)
            {
                DMRItem temp = null;
                try
                {
                    for (short i = 0; i < DmrItems.Count; i++)
                    {

                        temp = DmrItems[i];

                        if (this.RendererManager.CheckAccess(temp.Renderer.UniqueDeviceName) == false)
                        {
                            this.RendererManager.ReportRemoval(temp.Renderer);
                        }
                    }
                }
                catch
                {

                }
            }


			try
			{
                cvm.ContentViewWin.lvContentsArea.Items.Refresh();
			}
			catch (Exception e)
			{
                FileLogger.Instance.Log(LogLevel.DebugAll1, e);
			}

        }

        #region ServerAdded, Removed, SearchComplete

        /// <summary>
        /// Handles a discovered server. First its cached content is cleared when CacheList.xml
        /// records it at an address outside the current subnet or different from its current one.
        /// Then a new server is added to Servers and aggregated or not depending on FindServerOn
        /// and ServerSearchCnt. The local server also sets IsService and its display name.
        /// </summary>
        public void ServerAdded(Server server)
        {
            try
            {
                // AP Change Check
                if (File.Exists(Path.Combine(LibraryAggregation.CacheFolder, "CacheList.xml")))
                {
                    try
                    {
                        var doc = XDocument.Load(Path.Combine(LibraryAggregation.CacheFolder, "CacheList.xml"));
                        // The cache file holds LIST elements under CACHELIST, each with IPADDR and
                        // UUID attributes. A missing attribute throws, and the inner catch then
                        // ends the check.
                        IEnumerable<XElement> xels = from element in
                                                         doc.Descendants("CACHELIST").Descendants("LIST")
                                                     select element;
                        IPAddress ipaddress;
                        ipaddress = DMCStack.Utils.NetUtils.GetCurrentIPAddress();
                        IPAddress maskAddress = NetUtils.GetSubnetMask(ipaddress);
                        foreach (XElement xel in xels)
                        {
                            FileLogger.Instance.Log(LogLevel.DebugAll3, "ServerAdded Server Ip Check : " + xel.Attribute("IPADDR").Value + " :::: " + xel.Attribute("UUID").Value);

                            if (!server.UniqueDeviceName.Contains(xel.Attribute("UUID").Value))
                                continue;

                            string sIpaddr = server.IPAddress.ToString();

                            // The local server may report loopback; the machine's current address
                            // is used instead, so the comparison with the cached address is
                            // meaningful.
                            if (sIpaddr == "127.0.0.1")
                            {
                                sIpaddr = DMCStack.Utils.NetUtils.GetCurrentIPAddress().ToString();
                            }
                            // Cached content is cleared when the cached address is outside the
                            // current subnet or differs from the server's address, for example
                            // after the machine joins another network.
                            if (!DMCStack.Utils.NetUtils.IsNetworkAreaEqual(xel.Attribute("IPADDR").Value, ipaddress, maskAddress))
                            {
                                aggregation.ClearServer(server, true);
                            }
                            else
                            {
                                if (xel.Attribute("IPADDR").Value != sIpaddr)
                                {
                                    aggregation.ClearServer(server, true);
                                }
                            }



                        }
                    }
                    catch { }
                }
                // The duplicate check is done by exact device name; only the add itself takes the
                // lock.
                if (Servers.Where(s => s.UniqueDeviceName.Equals(server.UniqueDeviceName)).Count() == 0)
                {
                    logger.LogMessage("DVB==", "ServerAdded =", new object[] { server.UniqueDeviceName });
                    lock (_servers)
                    {
                        _servers.Add(server);
                        if (server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
                        {
                            IsService = true;
                        }
                    }


                    // Decision table. During a discovery search on the first round, the server is
                    // aggregated immediately. During later searches nothing happens here, because
                    // CreateLibraryXML aggregates all servers after the search. A server announced
                    // outside a search after the first round has its cache cleared and is
                    // aggregated at once.
                    if (FindServerOn)
                    {
                        if (ServerSearchCnt == 0)
                        {
                            if (server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
                            {
                                // The local server is flagged as aggregated before its aggregation
                                // starts.
                                server.IsAggregation = true;
                                aggregation.StartAggregation(server);
                            }
                            else
                            {
                                aggregation.StartAggregation(server);
                            }
                        }
                    }
                    else
                    {
                        if (ServerSearchCnt != 0)
                        {
                            aggregation.ClearServer(server, true);
                            aggregation.StartAggregation(server);
                        }
                    }

                }
                else
                {
                    // A server already in the list during the first search only gets the local
                    // server's IsAggregation flag set; it is not aggregated again.
                    if (ServerSearchCnt == 0)
                    {
                        if (server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
                        {
                            server.IsAggregation = true;
                        }
                    }
                }

                if (server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
                {
                    cvm.SetMyServerName(server.Name);
                }

        }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.DebugAll1, "ServerAdded Exception : " + e.ToString());
            }
        }
        
        /// <summary>
        /// Removes a lost server and its items only while online or while the window closes, so
        /// servers reported lost during a network outage stay listed. The progress bar is hidden
        /// and the server list refreshed in every case.
        /// </summary>
        public void ServerRemoved(Server server)
        {
            if (_WindowClosing || IsOnline)
            {
                Server item;
                lock (_servers)
                {
                    item = null;
                    try
                    {
                        item = (_servers.Where(r => r.UniqueDeviceName.Equals(server.UniqueDeviceName)).First());
                    }
                    catch
                    {
                    }

                    if (item != null)
                    {                        

                        logger.LogMessage("DVB==", "ServerRemoved =", new object[] { server.UniqueDeviceName, " /", server.Name });

                        
                        RemoveServerItems(item);

                        lock (_servers)
                        {
                            _servers.Remove(item);
                        }
                    }
                }
            }

            ProgressBarShowControl(false);
			cvm.ServerItemChange();
        }

        /// <summary>
        /// Repeatedly takes the first item whose device name equals the server's and removes it
        /// from its per-type list and from Items. When none is left, First throws
        /// InvalidOperationException, which ends the loop through the catch and is logged there.
        /// </summary>
        private void RemoveServerItems(Server server)
        {
			LibraryContainer remItem = null;            
			try
			{
                logger.LogMessage("DVB==", "RemoveServerItems SERVER NAME =", new object[] { server.Name });

                remItem = (Items.Where(r => r.UniqueDeviceName.Equals(server.UniqueDeviceName)).First());
                while(remItem!=null)
				{
					RemoveItems(remItem);
                    Items.Remove(remItem);

                    remItem = (Items.Where(r => r.UniqueDeviceName.Equals(server.UniqueDeviceName)).First());

                }

			}
			catch (Exception e)
			{
                logger.LogMessage("DVB==", "RemoveServerItems fail [Etc] =", new object[] { e.Message });
			}            
        }

        /// <summary>
        /// Runs when a discovery search ends. It clears FindServerOn and counts the search. The
        /// first time, it hooks the RefreshUITimer tick. Later, it starts the CreateLibraryXML
        /// runner when the first pass has finished and no runner is alive. Then it saves the server
        /// list to user settings; with no servers, it ends the refresh and hides the progress bar.
        /// </summary>
        public void ServerSearchComplete()
        {

            logger.LogMessage("", "ServerSearchComplete");

            try
            {

                this.FindServerOn = false;


                ServerSearchCnt++;

                if (ServerSearchCnt == 1)
                {
                    // The tick handler is attached once, here, because this branch runs only when
                    // the count reaches 1; attaching it on every search would fire the handler
                    // several times per tick.
                    RefreshUITimer.Tick += new EventHandler(RefreshUITimer_Tick);
                    RefreshUITimer.Interval = new TimeSpan(0, 0, 1);
                }
                else
                {
                    if (IsServerAggregationCompleted == true)
                    {
                        if (createLibraryXmlRunner == null || createLibraryXmlRunner.IsAlive == false)
                        {

                            logger.LogMessage("DVB==", "[ServerSearchComplete_Start]", new object[] { "" });

                            serverCount = 0;
                            // serverCount is reset before the runner starts, because the runner
                            // takes its server snapshot only when serverCount is 0.
                            IsContentOverLapChecked = true;
                            b_createLibraryXmlRunnerAbort = false;
                            ThreadStart ts = new ThreadStart(CreateLibraryXML);
                            createLibraryXmlRunner = new Thread(ts);
                            // Background thread, so it does not keep the process alive when the
                            // window closes.
                            createLibraryXmlRunner.IsBackground = true;
                            createLibraryXmlRunner.Start();
                        }
                    }
                }

                // Parallel arrays: index i holds the device name, name and address of the same
                // server.
                string[] uniqueDeviceName = new string[Servers.Count];
                string[] name = new string[Servers.Count];
                string[] ipAddr = new string[Servers.Count];
                lock (_servers)
                {
                    int i = 0;
                    foreach (Server server in Servers)
                    {
                        uniqueDeviceName[i] = server.UniqueDeviceName;
                        name[i] = server.Name;

                        ipAddr[i] = server.IPAddress.ToString();

                        i++;
                    }
                }

                DMCStack.Utils.UserSettings.Instance.saveDMSLIST(uniqueDeviceName, name,ipAddr);

            }
            catch
            {
            }
            finally
            {
                if (Servers.Count.Equals(0))
                {
                    ServerRefresh = false;
                    cvm.Progressbar.Visibility = Visibility.Hidden;
                }
            }

        }

        /// <summary>
        /// Sets the abort flag, aborts the runner thread and signals the event, so a wait in
        /// CreateLibraryXML does not hold it. It does nothing when the runner is missing or
        /// finished. Errors are logged.
        /// </summary>
        public void CreateLibraryXmlRunnerAbort()
        {
			try
			{
				if (createLibraryXmlRunner != null && createLibraryXmlRunner.IsAlive == true)
				{
					b_createLibraryXmlRunnerAbort = true;
					createLibraryXmlRunner.Abort();
					isAggregationCompletedEvent.Set();
				}
			}
			catch (Exception e)
			{
                FileLogger.Instance.Log(LogLevel.DebugAll1, "CreateLibraryXmlRunnerAbort"+e);
			}
        }

        /// <summary>
        /// Runs when the aggregation of one server ends. A queued UI part marks the server done,
        /// ends or continues ServerRefresh depending on whether every server is aggregated, and
        /// refreshes the view when the filter includes this server. The rest runs on the calling
        /// thread: it removes stale items on later searches, counts finished servers in the first
        /// pass and releases the runner.
        /// </summary>
        public void AggregationCompleted_Callback(Server server)
        {
			try
			{
				cvm.ContentViewWin.Dispatcher.BeginInvoke((Action)(() =>
				{
                    
			FileLogger.Instance.Log(LogLevel.DebugAll1, "AggregationCompleted_Callback : " + server.UniqueDeviceName);
			FileLogger.Instance.Log(LogLevel.DebugAll1, "AggregationCompleted_Callback : " + server.Name);

					foreach (Server s in Servers)
					{
						if (s.UniqueDeviceName == server.UniqueDeviceName)
						{
							s.IsAggregationCompleted = true;
							s.IsAggregation = true;
							cvm.SetRefreshState();
							break;
						}
					}


					// ServerRefresh ends only when every server in Servers has IsAggregation set;
					// one server still running keeps it true.
					int nChkcount = 0;
					foreach (Server s in Servers)
					{
						if (s.IsAggregation)
						{
							nChkcount++;
						}
					}

					FileLogger.Instance.Log(LogLevel.DebugAll1, "AggregationCompleted_Callback : ServerCount :  " + Servers.Count + "  CompletedCount : " + nChkcount);

					if (nChkcount == Servers.Count)
					{
						ServerRefresh = false;
					}
					else
					{
						ServerRefresh = true;
					}

					if ((cvm.ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString().ToUpperInvariant() == "ALLCONTENT")
					{
						cvm.RefreshContentCollectionView();
					}
					else
					{
                        if ((cvm.ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString().Contains(server.UniqueDeviceName))
						{
							cvm.RefreshContentCollectionView();

                            // For the local server, the empty-content message follows whether the
                            // displayed collection ended up empty.
                            if (server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
                            {
                                if ((cvm.ContentCollectionView.Source as ObservableCollection<LibraryContainer>).Count == 0)
                                {
                                    cvm.ContentViewWin.IsMyServerContentErrorMsg = true;
                                }
                                else
                                {
                                    cvm.ContentViewWin.IsMyServerContentErrorMsg = false;
                                }
                            }
						}


					}
				}));

                #region Remove Valid Is False

                // Stale item removal on later searches. An item reported again in this aggregation
                // has Valid true; it is kept and reset to false for the next round. An item not
                // reported still has the false set by RefreshRenderer, so it is removed.
                if (ServerSearchCnt > 1)
                {
                    try
                    {
                            List<LibraryContainer> temp = new List<LibraryContainer>();
                            // Removal from Items is deferred to the second loop, because it would
                            // change Items during this enumeration. RemoveItems only touches the
                            // per-type lists.
                            foreach (LibraryContainer item in Items.Where(item => item.UniqueDeviceName.Equals(server.UniqueDeviceName)))
                            {
                                if (item.Valid == false)
                                {
                                    RemoveItems(item);
                                    temp.Add(item);
                                }
                                else
                                {
                                    item.Valid = false;
                                }

                            }

                            foreach (LibraryContainer r in temp)
                            {
                                FileLogger.Instance.Log(LogLevel.Debug, "DVA==[Content Valid == False(Item Remove)]->" + r.Title);
                                
                                Items.Remove(r);
                            }


                            RefreshUITimer.Start();
                    }
                    catch
                    {

                    }
                }
                #endregion

				// While no runner thread exists (first pass), finished servers are counted here;
				// the runner advances serverCount itself.
				if (createLibraryXmlRunner == null)
					serverCount++;

                FileLogger.Instance.Log(LogLevel.Debug, "DVB==DMS->" + server.Name);
                FileLogger.Instance.Log(LogLevel.Debug, "DVB==[item count after aggregation]->" + Items.Count.ToString());
				FileLogger.Instance.Log(LogLevel.Debug, "DVB==[movie item count after aggregation]->" + ContentMovieItems.Count.ToString());
				FileLogger.Instance.Log(LogLevel.Debug, "DVB==[photo item count after aggregation]->" + ContentPhotoItems.Count.ToString());
				FileLogger.Instance.Log(LogLevel.Debug, "DVB==[music item count after aggregation]->" + ContentMusicItems.Count.ToString());

				// Releases the runner's WaitOne for the next server. If no thread is waiting, the
				// event stays signaled until the next wait.
				isAggregationCompletedEvent.Set();

                // The first pass ends when every server was counted. It then marks aggregation
                // complete, hides the progress bar, enables the overlap check and clears every
                // Valid flag for the next search.
                if (serverCount >= Servers.Count && createLibraryXmlRunner == null)
                {
                    IsServerAggregationCompleted = true;

                    ProgressBarShowControl(false);
					
                    serverCount = 0;

                    IsContentOverLapChecked = true;

                    if (createLibraryXmlRunner != null && createLibraryXmlRunner.IsAlive == true)
                    {
                        CreateLibraryXmlRunnerAbort();
                    }


					foreach (LibraryContainer c in Items)					{						c.Valid = false;					}					
						ServerRefresh = false;

							// The "no content" message appears only when the file count is zero
							// and the loading canvas is not visible.
							cvm.ContentViewWin.Dispatcher.BeginInvoke((Action)(() =>
							{
                                if (cvm.ContentInfo.NumberOfCount_Files == 0 && (cvm.ContentViewWin.ContentsLoadCanvas.Visibility != Visibility.Visible))
								{
									cvm.ContentViewWin.IsShowContentCountErrorMsg = true;
								}
                                else
                                {
                                    cvm.ContentViewWin.IsShowContentCountErrorMsg = false;
                                }

							}));
                }

            }
            catch (Exception e)
            {
                logger.LogMessage("DVA", "AggregationCompleted_Callback Exception =", new object[] { e });
            }
        }
        
        /// <summary>
        /// Handshake between AttachToCollectionView and AttachToCollectionView2. It is true while a
        /// list is being refilled, and clearing it tells a running refill loop to stop.
        /// </summary>
        bool isRefreshContetList = false;
        
        /// <summary>
        /// Runner thread for later searches. It takes a snapshot of Servers and aggregates the
        /// servers one at a time: clear cache, start aggregation, wait for the completion event,
        /// next server. Then it removes invalid servers and their items, re-syncs the view and
        /// progress bar on the UI thread, schedules a UI refresh, ends ServerRefresh and finally
        /// aborts itself.
        /// </summary>
        private void CreateLibraryXML()
        {
            try
            {

				Server[] serverAgg = new Server[Servers.Count];

                // The snapshot is taken only when serverCount is 0.
                if (serverCount == 0)
                {

                    lock (_servers)
                    {
                        for (short i = 0; i < Servers.Count; i++)
                        {
                            serverAgg[i] = Servers[i];
                        }
                    }
                }


                int nServerCount = -1;
				// The loop ends once every snapshot entry was handled. It stops early when the
				// abort flag is set (returning without the final cleanup) or when the network is
				// lost (continuing to the cleanup).
				while (serverCount < serverAgg.Length)
                {
                    if (b_createLibraryXmlRunnerAbort)
                    {
                        isAggregationCompletedEvent.Set();
                        return;
                    }

                    if (IsOnline == false)
                    {
                        isAggregationCompletedEvent.Set();
                        break;
                    }
                    // Work for an index starts only when serverCount has moved since the last
                    // start. Each path inside advances serverCount, so the next iteration begins
                    // the next server.
                    if (nServerCount != serverCount)
					{
						try
						{
                            nServerCount = serverCount;
                            if (serverCount >= serverAgg.Length)
                            {
                                isAggregationCompletedEvent.Set();
                                break;
                            }
                            Server server = serverAgg[serverCount];
                            try
                            {
							    // Servers that are no longer valid are skipped without aggregation
							    // but still counted.
							    if (server.IsValid())
							    {

								    aggregation.ClearServer(server, true);


								    logger.LogMessage("DVB==","[ServerAggregationName]==",new object[] { server.Name });
								    logger.LogMessage("DVB==","[ServerAggregationCnt]==",new object[] { serverCount.ToString() });

								    aggregation.StartAggregation(server);

								    // Blocks until AggregationCompleted_Callback (or an abort)
								    // sets the event. The callback skips its own serverCount
								    // increment while this runner exists, so only this thread
								    // advances the index.
								    isAggregationCompletedEvent.WaitOne();

								    serverCount++;
							    }
							    else
							    {
								    serverCount++;
							    }
                            }
                            catch (Exception ex)
                            {
                                serverCount++;
                                FileLogger.Instance.Log(LogLevel.DebugAll1, "DMC CreateLiblraryXML:: StartThread : ", ex);
                            }
						}
						catch ( Exception ex)
						{
							FileLogger.Instance.Log(LogLevel.DebugAll1,"DMC CreateLiblraryXML:: StartThread : " , ex);
						}
                    }
                }

				IsContentOverLapChecked = true;

				serverCount = 0;

				// Invalid servers are collected under the Servers lock; their removal runs outside
				// it.
				List<Server> temp = new List<Server>();

				lock (Servers)
				{
					foreach (Server num in Servers)
					{
						if (!num.IsValid())
						{
							temp.Add(num);
						}
					}
				}
                foreach (Server server in temp)
                {
                    try
                    {
                        LibraryContainer remItem;
                        lock (Items)
                        {
                            // First throws when the server has no items, and the catch below then
                            // skips that server entirely.
                            remItem = (Items.Where(r => r.UniqueDeviceName.Equals(server.UniqueDeviceName)).First());
                        }
                        if (remItem != null)
                        {
                            // Synchronous call on the UI thread with the server as argument,
                            // because RemoveServerContentItems changes bound collections.
                            _mainView.Dispatcher.Invoke(DispatcherPriority.Normal, (DelegateRemoveServerContentItems)this.RemoveServerContentItems, server);
                        }
                        FileLogger.Instance.Log(LogLevel.DebugAll3, "CreateLibraryXml RemoveServer : {0}", server.UniqueDeviceName);

						
						(server).ServerManager.ServerRemove(server.UniqueDeviceName);
                    }
                    catch
                    {
                    }
					
                }

				// The delegate field is reset before one handler is added, so each Invoke runs
				// ContentItemsCountChecked exactly once.
				ContentCheck = null;
				ContentCheck += new DelegateZeroCountParameter(ContentItemsCountChecked);
				_mainView.Dispatcher.Invoke(DispatcherPriority.Normal, ContentCheck);

				delegateProgressbarHidden = null;
				delegateProgressbarHidden += new DelegateZeroCountParameter(ProgressbarHidden);
				_mainView.Dispatcher.Invoke(DispatcherPriority.Normal, delegateProgressbarHidden);


				RefreshUITimer.Start();
                RefreshUITimer.Start(); 

                StartFindServerCompleted = true;

                this.ServerRefresh = false;

				logger.LogMessage("DVB==", "[ServerSearchComplete_End]", new object[] { "" });

				System.Diagnostics.Debug.Write("<<<<<<<<<<<<<<<<<<<ServerSearchComplete_End>>>>>>>>>>>>>>>>>>>>>>>>");

                // The runner calls this on its own thread as its last step, so
                // CreateLibraryXmlRunnerAbort sees it alive and aborts it.
                CreateLibraryXmlRunnerAbort();
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.DebugAll1, "DMC CreateLiblraryXML : " , e);
            }
        }

		/// <summary>
		/// Parameterless delegate type for Dispatcher.Invoke calls from the runner thread.
		/// </summary>
		private delegate void DelegateZeroCountParameter();
		DelegateZeroCountParameter ContentCheck=null;
		DelegateZeroCountParameter delegateProgressbarHidden=null;


		/// <summary>
		/// Hides the loading canvas. It is invoked through the main view's dispatcher because it
		/// touches a UI element.
		/// </summary>
		private void ProgressbarHidden()
		{
			Control c = new Control();

            c.MinWidth = 0;

			cvm.Progressbar.Visibility = Visibility.Hidden;
		}
        #endregion


		/// <summary>
		/// Passes straight through to cvm.CurrentViewItems.
		/// </summary>
		public ObservableCollection<LibraryContainer> ContentCollectionView
        {
            get
            {
                return cvm.CurrentViewItems;
            }
            set
            {
                cvm.CurrentViewItems = value;
            }
        }

		/// <summary>
		/// When the list control shows a different number of rows than the current type's list
		/// holds (for example 118 rows for 120 movies), the view is rebound: first to an empty
		/// collection, then back to the type's list, with a refresh after each step so the control
		/// rebuilds all rows. Off the UI thread the same work is queued and this returns at once.
		/// </summary>
		public void ContentItemsCountChecked()
		{
			if (Thread.CurrentThread == cvm.ContentViewWin.Dispatcher.Thread)
            {
				if (CurrentContentType == Evravel.ViewUtils.ContentType.Movie && ContentMovieItems.Count != cvm.ContentViewWin.lvContentsArea.Items.Count)
                {

                    cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
                    cvm.ContentViewWin.lvContentsArea.Items.Refresh();

					cvm.ChangeContentCollectionView(ContentMovieItems);
                    cvm.ContentViewWin.lvContentsArea.Items.Refresh();

				}

				if (CurrentContentType == Evravel.ViewUtils.ContentType.Photo && ContentPhotoItems.Count != cvm.ContentViewWin.lvContentsArea.Items.Count)
				{
                    cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
                    cvm.ContentViewWin.lvContentsArea.Items.Refresh();

					cvm.ChangeContentCollectionView(ContentPhotoItems);
                    cvm.ContentViewWin.lvContentsArea.Items.Refresh();

				}

				if (CurrentContentType == Evravel.ViewUtils.ContentType.Music && ContentMusicItems.Count != cvm.ContentViewWin.lvContentsArea.Items.Count)
				{
                    cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
                    cvm.ContentViewWin.lvContentsArea.Items.Refresh();

					cvm.ChangeContentCollectionView(ContentMusicItems);

                    cvm.ContentViewWin.lvContentsArea.Items.Refresh();

				}

			}
			else
			{
				cvm.ContentViewWin.Dispatcher.BeginInvoke((Action)(() =>
				{

					if (CurrentContentType == Evravel.ViewUtils.ContentType.Movie && ContentMovieItems.Count != cvm.ContentViewWin.lvContentsArea.Items.Count)
					{
                        cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
                        cvm.ContentViewWin.lvContentsArea.Items.Refresh();

						cvm.ChangeContentCollectionView(ContentMovieItems);
                        cvm.ContentViewWin.lvContentsArea.Items.Refresh();
					}

					if (CurrentContentType == Evravel.ViewUtils.ContentType.Photo && ContentPhotoItems.Count != cvm.ContentViewWin.lvContentsArea.Items.Count)
					{
                        cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
                        cvm.ContentViewWin.lvContentsArea.Items.Refresh();

						cvm.ChangeContentCollectionView(ContentPhotoItems);
                        cvm.ContentViewWin.lvContentsArea.Items.Refresh();

					}

					if (CurrentContentType == Evravel.ViewUtils.ContentType.Music && ContentMusicItems.Count != cvm.ContentViewWin.lvContentsArea.Items.Count)
					{
                        cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
                        cvm.ContentViewWin.lvContentsArea.Items.Refresh();

						cvm.ChangeContentCollectionView(ContentMusicItems);

                        cvm.ContentViewWin.lvContentsArea.Items.Refresh();

					}

				}));
			}


		}


        #region file and content events        
        
        /// <summary>
        /// One-shot UI refresh. It hides the progress bar, stops the timer and re-applies the combo
        /// selection around DoEvents. While offline it returns before Stop, so the timer keeps
        /// ticking every second until the network is back.
        /// </summary>
        private void RefreshUITimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (IsOnline == false)
                    return;

                ProgressBarShowControl(false);

                RefreshUITimer.Stop();

                if (cvm.ComboboxSelectedItem == null) return;

                cvm.ComboboxSelectedItem = cvm.ComboboxSelectedItem;
                cvm.ComboboxSelectedItem.UpdateLayout();

                System.Windows.Forms.Application.DoEvents();

                cvm.ComboboxSelectedItem = cvm.ComboboxSelectedItem;
                cvm.ComboboxSelectedItem.UpdateLayout();
            }
             catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles an item from aggregation; it does nothing when the event has no NewItem. If an
        /// equal item already exists, it is refreshed in place and the method returns. Otherwise
        /// the new item is marked valid and added on the UI thread to Items and its per-type list.
        /// </summary>
        private void collection_ItemChanged(object sender, LibraryAggregationEventArgs e)
        {
            if (e.NewItem != null)
            {
			lock (_items)
			{
					// After the first full pass, existing copies are looked for from every server.
					// Before that, only local-server items are matched, and other servers' items
					// go straight to the add path.
					if (IsContentOverLapChecked)
					{
						try
						{
							LibraryContainer temp = null;
							// An existing item matches when its device name contains the new
							// item's and the Ids are equal. Its thumbnail is downloaded again and
							// it is marked valid, so the stale-item pass keeps it.
							foreach (LibraryContainer item in Items.Where(item => item.UniqueDeviceName.Contains(e.NewItem.UniqueDeviceName) && item.Id.Equals(e.NewItem.Id)))
							{
								try
								{
									SmartShare.ViewUtils.Thumbnail.DownloadThumbnail(item, true);
								}
								catch (Exception ex)
								{
									FileLogger.Instance.Log(LogLevel.DebugAll1, ex);
								}

								// The resource list is replaced only when its size changed.
								if (e.NewItem.ResourceItems.Count != item.ResourceItems.Count)
								{
									item.ResourceItems = e.NewItem.ResourceItems;
								}

								temp = item;

								item.Valid = true;
								temp.Valid = true;

							}

							if (temp != null && temp.Valid == true)
							{

								// Local-server items without a Date are filled from the new report
								// and marked not loaded, so their details are read again.
								if (DMSSQLControl.Instance.GetUUID() != "" && e.NewItem.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()) && temp.Date == "")
								{
									temp.PropertyRefresh(e.NewItem);
									temp.Valid = true;
									temp.Loaded = false;
								}
                                return;
							}
						}
						catch
						{
							
						}
					}
                    else
                    {
			        // Before the overlap check is enabled, only local-server items with a
			        // non-empty local UUID are matched against existing ones.
			        if (DMSSQLControl.Instance.GetUUID() != "" && e.NewItem.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
			        {

				        try
				        {
					        LibraryContainer temp = null;
					        foreach (LibraryContainer item in Items.Where(item => item.UniqueDeviceName.Contains(e.NewItem.UniqueDeviceName) && item.Id.Equals(e.NewItem.Id)))
					        {
						        try
						        {
							        SmartShare.ViewUtils.Thumbnail.DownloadThumbnail(item, true);
						        }
						        catch (Exception ex)
						        {
							        FileLogger.Instance.Log(LogLevel.DebugAll1, ex);
						        }

						        if (e.NewItem.ResourceItems.Count != item.ResourceItems.Count)
						        {
							        item.ResourceItems = e.NewItem.ResourceItems;
						        }


						        temp = item;

						        item.Valid = true;
						        temp.Valid = true;

					        }

					        if (temp != null && temp.Valid == true)
					        {
                                if (temp.Date == "")
                                {
                                    temp.PropertyRefresh(e.NewItem);
                                    temp.Valid = true;
                                    temp.Loaded = false;
                                }
						        return;
					        }

				        }
				        catch
				        {
				        }
			        }
                    }

			}

            System.Windows.Forms.Application.DoEvents();

                    LibraryContainer libraryContainer = e.NewItem;
					// The new item starts valid, so a later stale-item pass does not remove it
					// right after it was added.
					libraryContainer.Valid = true;


					// Invoke blocks this thread until the item is in the UI collections, which
					// keeps the adds in arrival order.
					Application.Current.Dispatcher.Invoke((Action)(() =>
					{
                        // Up to and including the period after the first search completes, items
                        // are added without a lookup. Later, an item is added only when no item
                        // has the same Id and exact device name.
                        if (ServerSearchCnt <= 1)
                        {
                            

                            try
                            {
                                SmartShare.ViewUtils.Thumbnail.DownloadThumbnail(libraryContainer, false);
                            }
                            catch (Exception ex)
                            {
                                FileLogger.Instance.Log(LogLevel.DebugAll1, ex);
                            }


                            Items.Add(libraryContainer);


                            DistributeItems(libraryContainer);

                            ProgressBarShowControl(false);
                        }
                        else
                        {

                            
                            {

                                LibraryContainer temp = null;
                                try
                                {
                                    // First throws when nothing matches; the catch then leaves
                                    // temp null, which means the item is new.
                                    temp = (Items.Where(r => r.Id.Equals(libraryContainer.Id) && r.UniqueDeviceName.Equals(libraryContainer.UniqueDeviceName)).First());
                                }
                                catch
                                {

                                }


                                if (temp == null)
                                {
                                    try
                                    {
                                        SmartShare.ViewUtils.Thumbnail.DownloadThumbnail(libraryContainer, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        FileLogger.Instance.Log(LogLevel.DebugAll1, ex);
                                    }

                                    Items.Add(libraryContainer);
                                    DistributeItems(libraryContainer);


                                    ProgressBarShowControl(false);
                                }
                                
                            }
                        }
						// Shows the not-found message when the list still has no rows after this
						// item.
						if (cvm.ContentViewWin.lvContentsArea.Items.Count == 0)
						{
							cvm.ContentViewWin.ContentNotfoundMsg();
						}


					}), null);
            }
        }

		/// <summary>
		/// Shows or hides the loading canvas from any thread. Off the UI thread the change is
		/// queued and takes effect later.
		/// </summary>
		private void ProgressBarShowControl(bool visible)
		{
            if (Thread.CurrentThread == cvm.Progressbar.Dispatcher.Thread)
            {
                if (visible == false)
                {

                    cvm.Progressbar.Visibility = Visibility.Hidden;
                }
                else
                {
                    cvm.Progressbar.Visibility = Visibility.Visible;
                }
            }
            else
            {
                cvm.Progressbar.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (visible == false)
                        {

                            cvm.Progressbar.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            cvm.Progressbar.Visibility = Visibility.Visible;
                        }
                    }), null);
            }
		}

        

        /// <summary>
        /// Puts an item into exactly one per-type list, checking video, then photo, then music; an
        /// item with none of these flags stays only in Items. A photo's Duration becomes the
        /// slideshow timeout in h:mm:ss, so 5 seconds gives "0:00:05" and 90 gives "0:01:30".
        /// </summary>
        private void DistributeItems(LibraryContainer libraryContainer)
        {
            try
            {
                if (libraryContainer.IsVideoItem)
                {
                    ContentMovieItems.Add(libraryContainer);
                }
                else if (libraryContainer.IsPhotoItem)
                {
                    libraryContainer.Duration = TimeSpan.FromSeconds(UserSettings.Instance.SlideShowTimeout).ToString(@"h\:mm\:ss");
                    ContentPhotoItems.Add(libraryContainer);
                }
                else if (libraryContainer.IsMusicItem)
                {
                    ContentMusicItems.Add(libraryContainer);
                }
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.DebugAll1, "DistributeItems Exception : " + ex.ToString());
            }
        }

        /// <summary>
        /// Delegate field reused by RemoveItems and reset on every call, so each Invoke calls one
        /// handler.
        /// </summary>
        private ContentItemsRemove ItemRemove = null;

        /// <summary>
        /// Removes an item from its per-type list only; callers remove it from Items themselves.
        /// Calls from other threads are marshalled synchronously to the main view's thread.
        /// _mainView must be set, or the failure is logged with the item's title.
        /// </summary>
        public void RemoveItems(LibraryContainer libraryContainer)
        {			
            try
            {				
                ItemRemove = null;

				if (libraryContainer.IsVideoItem)
				{
					if (_mainView.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
					{
						ItemRemove += new ContentItemsRemove(ContentMovieItemsRemove);
						_mainView.Dispatcher.Invoke(DispatcherPriority.Normal, ItemRemove, libraryContainer);						
					}
					else
					{
						ContentMovieItemsRemove(libraryContainer);
					}
				}
				else if (libraryContainer.IsPhotoItem)
				{
					if (_mainView.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
					{
						ItemRemove += new ContentItemsRemove(ContentPhotoItemsRemove);
						_mainView.Dispatcher.Invoke(DispatcherPriority.Normal, ItemRemove, libraryContainer);
					}
					else
					{
						ContentPhotoItemsRemove(libraryContainer);
					}

				}
				else if (libraryContainer.IsMusicItem)
				{
					if (_mainView.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
					{
						ItemRemove += new ContentItemsRemove(ContentMusicItemsRemove);
						_mainView.Dispatcher.Invoke(DispatcherPriority.Normal, ItemRemove, libraryContainer);
					}
					else
					{
						ContentMusicItemsRemove(libraryContainer);
					}

				}

              
            }
            catch (Exception e)
            {
                logger.LogMessage("DVB==", "RemoveItems failed =", new object[] { libraryContainer.Title });
                logger.LogMessage("DVB==", "RemoveItems failed ex =", new object[] { e.Message });
            }
        }


		/// <summary>
		/// Signature used to pass the item through Dispatcher.Invoke to the per-type removal
		/// methods below.
		/// </summary>
		private delegate void ContentItemsRemove(LibraryContainer lib);

		/// <summary>
		/// Collection.Remove returns false for an item that is not in the list, so these helpers
		/// tolerate repeated removals.
		/// </summary>
		private void ContentMovieItemsRemove(LibraryContainer lib)
		{
            if (lib != null)
			ContentMovieItems.Remove(lib);
		}

		private void ContentPhotoItemsRemove(LibraryContainer lib)
		{
            if (lib != null)
			ContentPhotoItems.Remove(lib);
		}

		private void ContentMusicItemsRemove(LibraryContainer lib)
		{
            if (lib != null)
			ContentMusicItems.Remove(lib);
		}
        #endregion

		/// <summary>
		/// Suppresses View_CollectionChanged updates while a list is swapped or refilled; it is
		/// turned back on once binding is done.
		/// </summary>
		bool isContentCountChangedEvent = true;

		/// <summary>
		/// Rebinds the contents view to one type's list. Default counts and servers are taken from
		/// it, the view is cleared, the view type is set and the list is bound. Then the change
		/// handler is re-hooked on the new view and counts are refreshed. If a batch refill is
		/// still running, it is told to stop first.
		/// </summary>
		public void AttachToCollectionView(Evravel.ViewUtils.ContentType currentContentType)
		{
			isContentCountChangedEvent = false;
			lock (cvm.ContentCollectionView)
			{
				// AttachToCollectionView2 calls DoEvents while it refills, so this method can run
				// in the middle of it on the same thread. Clearing the flag makes that loop break,
				// and the one-second sleep gives it time.
				if (isRefreshContetList == true)
				{
					isRefreshContetList = false;
					System.Threading.Thread.Sleep(1000);
				}
				isRefreshContetList = true;

				if (currentContentType == Evravel.ViewUtils.ContentType.Movie)
				{
					lock (ContentMovieItems)
					{
						cvm.DefaultContentCountChange(ContentMovieItems);

						cvm.DefaultContentServerChange(ContentMovieItems);
						
                        // Binding an empty collection first makes the view drop its old rows
                        // before the view type changes; the real list is bound afterwards.
                        cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
                        cvm.ChangeView(GetViewType(currentContentType), false);
                        cvm.ChangeContentCollectionView(ContentMovieItems);
                        LibraryContainer item = cvm.ContentInfo;
					}

					System.Diagnostics.Debug.WriteLine("MovieItemsCount = " + ContentMovieItems.Count.ToString());
                    FileLogger.Instance.Log(LogLevel.Debug, "DVA TEST LOG ::: MovieItemsCount = " + ContentMovieItems.Count.ToString());
				}
				else if (currentContentType == Evravel.ViewUtils.ContentType.Photo)
				{
					lock (ContentPhotoItems)
					{
						cvm.DefaultContentCountChange(ContentPhotoItems);

						cvm.DefaultContentServerChange(ContentPhotoItems);

                        cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
                        cvm.ChangeView(GetViewType(currentContentType), false);
                        cvm.ChangeContentCollectionView(ContentPhotoItems);
						LibraryContainer item = cvm.ContentInfo;
					}

					System.Diagnostics.Debug.WriteLine("PhotoItemsCount = " + ContentPhotoItems.Count.ToString());
                    FileLogger.Instance.Log(LogLevel.Debug, "DVA TEST LOG ::: PhotoItemsCount = " + ContentPhotoItems.Count.ToString());
				}
				else if (currentContentType == Evravel.ViewUtils.ContentType.Music)
				{
					lock (ContentMusicItems)
					{

						cvm.DefaultContentCountChange(ContentMusicItems);

						cvm.DefaultContentServerChange(ContentMusicItems);
                            cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
                            cvm.ChangeView(GetViewType(currentContentType), false);
                            cvm.ChangeContentCollectionView(ContentMusicItems);

                            LibraryContainer item = cvm.ContentInfo;

					}

					System.Diagnostics.Debug.WriteLine("MusicItemsCount = " + ContentMusicItems.Count.ToString());
                    FileLogger.Instance.Log(LogLevel.Debug, "DVA TEST LOG ::: MusicItemsCount = " + ContentMusicItems.Count.ToString());
				}

                // Removing before adding keeps exactly one subscription. Removing with a new
                // delegate for the same method and target removes an existing one.
                cvm.ContentCollectionView.View.CollectionChanged -= new NotifyCollectionChangedEventHandler(View_CollectionChanged);
                cvm.ContentCollectionView.View.CollectionChanged += new NotifyCollectionChangedEventHandler(View_CollectionChanged);
				isContentCountChangedEvent = true;
				isRefreshContetList = false;
				cvm.ServerItemChange();
				cvm.ContentCountChange();
				cvm.ServerCountChange();
			}

		}

		/// <summary>
		/// Startup binding that refills the current type's list in batches. The items are copied
		/// out, the list is cleared and bound, and the items are added back one by one with
		/// DoEvents after every 30, so 95 items pump after the 30th, 60th and 90th. If a rebind
		/// clears isRefreshContetList meanwhile, the loop stops and the field is replaced by the
		/// full copy.
		/// </summary>
		public void AttachToCollectionView2(Evravel.ViewUtils.ContentType currentContentType)
		{
            ObservableCollection<LibraryContainer> addItems = new ObservableCollection<LibraryContainer>();
            try
            {

                if (isRefreshContetList == true)
                {
                    isRefreshContetList = false;
                    System.Threading.Thread.Sleep(1000);
                }
                isRefreshContetList = true;

                isContentCountChangedEvent = false;

                if (currentContentType == Evravel.ViewUtils.ContentType.Movie)
                {
                    lock (ContentMovieItems)
                    {
                        foreach (LibraryContainer item in ContentMovieItems)
                        {
                            addItems.Add(item);
                        }
                        ContentMovieItems.Clear();
                        cvm.ChangeContentCollectionView(ContentMovieItems);

                        int i = 0;
                        foreach (LibraryContainer item in addItems)
                        {
                            isContentCountChangedEvent = false;
                            ContentMovieItems.Add(item);
                            i++;

                            if (i % 30 == 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                
                            }

                            if (isRefreshContetList == false)
                            {
                                ContentMovieItems = addItems;
                                break;
                            }


                        }

                        LibraryContainer temp = cvm.ContentInfo;

                    }

                    System.Diagnostics.Debug.WriteLine("MovieItemsCount = " + ContentMovieItems.Count.ToString());
                    FileLogger.Instance.Log(LogLevel.Debug, "DVA TEST LOG ::: MovieItemsCount = " + ContentMovieItems.Count.ToString());
                }
                else if (currentContentType == Evravel.ViewUtils.ContentType.Photo)
                {
                    lock (ContentPhotoItems)
                    {

                        foreach (LibraryContainer item in ContentPhotoItems)
                        {
                            addItems.Add(item);
                        }
                        ContentPhotoItems.Clear();
                        cvm.ChangeContentCollectionView(ContentPhotoItems);

                        int i = 0;
                        foreach (LibraryContainer item in addItems)
                        {
                            isContentCountChangedEvent = false;
                            ContentPhotoItems.Add(item);
                            i++;

                            if (i % 30 == 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                            }

                            if (isRefreshContetList == false)
                            {
                                ContentPhotoItems = addItems;
                                break;
                            }



                        }

                        LibraryContainer temp = cvm.ContentInfo;
                    }

                    System.Diagnostics.Debug.WriteLine("PhotoItemsCount = " + ContentPhotoItems.Count.ToString());
                    FileLogger.Instance.Log(LogLevel.Debug, "DVA TEST LOG ::: PhotoItemsCount = " + ContentPhotoItems.Count.ToString());
                }
                else if (currentContentType == Evravel.ViewUtils.ContentType.Music)
                {
                    lock (ContentMusicItems)
                    {
                        // In album view the music list is bound as it is, without the batch
                        // refill.
                        if (cvm.CurrentViewType == ViewType.Album)
                        {
                            cvm.ChangeContentCollectionView(ContentMusicItems);
                        }
                        else
                        {
                            foreach (LibraryContainer item in ContentMusicItems)
                            {
                                addItems.Add(item);
                            }
                            ContentMusicItems.Clear();
                            cvm.ChangeContentCollectionView(ContentMusicItems);

                            int i = 0;
                            foreach (LibraryContainer item in addItems)
                            {
                                isContentCountChangedEvent = false;
                                ContentMusicItems.Add(item);
                                i++;

                                if (i % 30 == 0)
                                {
                                    System.Windows.Forms.Application.DoEvents();
                                }

                                if (isRefreshContetList == false)
                                {
                                    ContentMusicItems = addItems;
                                    break;
                                }

                            }
                        }

                        LibraryContainer temp = cvm.ContentInfo;

                    }

                    System.Diagnostics.Debug.WriteLine("MusicItemsCount = " + ContentMusicItems.Count.ToString());
                    FileLogger.Instance.Log(LogLevel.Debug, "DVA TEST LOG ::: MusicItemsCount = " + ContentMusicItems.Count.ToString());
                }

                cvm.ContentCollectionView.View.CollectionChanged -= new NotifyCollectionChangedEventHandler(View_CollectionChanged);
                cvm.ContentCollectionView.View.CollectionChanged += new NotifyCollectionChangedEventHandler(View_CollectionChanged);
                
                isContentCountChangedEvent = true;
                isRefreshContetList = false;

            }
            catch { }
            finally
            {
                // Runs even after a failure, so the default counts and servers are always updated
                // from the copied items.
                cvm.DefaultContentServerChange(addItems);
                cvm.DefaultContentCountChange(addItems);
            }
        }


		/// <summary>
		/// True when "ALLCONTENT" is selected, or when the selected Tag equals the item's server
		/// device name exactly; the constructor's filter uses containment instead.
		/// </summary>
		private bool SelectServerItem(LibraryContainer item)
		{
                if ((cvm.ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString().ToUpperInvariant() != "ALLCONTENT")
                {
                    if ((cvm.ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString() == item.Server.UniqueDeviceName)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }

		}

        /// <summary>
        /// Updates the server list and the content and server counts after each change of the
        /// displayed view, unless a rebind is in progress.
        /// </summary>
        private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
			if (isContentCountChangedEvent)
            {
                cvm.ServerItemChange();
                cvm.ContentCountChange();
                cvm.ServerCountChange();
            }
        }

        #region Notify Methods

        /// <summary>
        /// Errors reported as exceptions are only logged.
        /// </summary>
        public void SetError(Exception e)
        {
            FileLogger.Instance.Log(LogLevel.DebugAll1, e);
        }

        /// <summary>
        /// Maps an error code to a resource key, and codes without a case keep the generic text;
        /// FileNotFound uses the format text. A missing key gives null. A new
        /// InformationErrorViewModel instance always differs from the old one, so bindings are
        /// notified every time.
        /// </summary>
        public void SetError(StandardError eCode)
        {
			string errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Generic"];

			switch (eCode)
			{
                case StandardError.Play: errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Play"]; break;
                case StandardError.Pause: errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Pause"]; break;
                case StandardError.Stop: errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Stop"]; break;
                case StandardError.Seek: errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Seek"]; break;
                case StandardError.Volume: errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Volume"]; break;
                case StandardError.FileNotFound: errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Format"]; break;
			}

			this.InformationErrorViewModel = new InformationErrorViewModel(errorMessage);
            
            
        }

        #endregion

        public void PlaySound(Stream path)
        {

            try
            {
            }
            catch { }
            
        }

        public void PlaySound(string path)
        {
            try
            {
            }
            catch { }
        }

        /// <summary>
        /// Returns the view type kept in memory for a content type; any other type gets Tile.
        /// </summary>
        private ViewType GetViewType(ContentType type)
        {
			OptionProperties op = OptionProperties.Instance;
			if (type == Evravel.ViewUtils.ContentType.Movie)
			{
				return MovieViewType;
			}
			else if (type == Evravel.ViewUtils.ContentType.Photo)
			{
				return PhotoViewType;
			}
			else if (type == Evravel.ViewUtils.ContentType.Music)
			{
				return MusicViewType;
			}

			return ViewType.Tile;
        }

        /// <summary>
        /// Copies cvm's current view type into the field for the current content type. It must run
        /// before SaveConditionProperties for the latest choice to be stored.
        /// </summary>
        public void SaveViewType()
        {
            OptionProperties op = OptionProperties.Instance;

			if (CurrentContentType == Evravel.ViewUtils.ContentType.Movie)
			{
				MovieViewType = cvm.CurrentViewType;
			}
			else if (CurrentContentType == Evravel.ViewUtils.ContentType.Photo)
			{
				PhotoViewType = cvm.CurrentViewType;
			}
			else if (CurrentContentType == Evravel.ViewUtils.ContentType.Music)
			{
				MusicViewType = cvm.CurrentViewType;
			}
			
        }

        /// <summary>
        /// Writes the three in-memory view types to OptionProperties.
        /// </summary>
        public void SaveConditionProperties()
        {
			OptionProperties.Instance.MovieViewType = MovieViewType;
			OptionProperties.Instance.PhotoViewType = PhotoViewType;
			OptionProperties.Instance.MusicViewType = MusicViewType;
        }

        /// <summary>
        /// Stops every renderer synchronously through its play control. An exception ends the loop,
        /// and the remaining renderers are not stopped.
        /// </summary>
        public void StopAll()
        {
            try
            {
                foreach (DMRItem dmrItem in this.DmrItems)
                {
                    dmrItem.PlayControlModel.StopAction(false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Read-only alias of _mainView; ShowNetworkWarining uses it as the dialog owner.
        /// </summary>
        public MainView mainView
        {
            get
            {
                return _mainView;
            }
        }

        public void DragShadowEnable()
        {
            try
            {
                DropShadowEffect shadow = new DropShadowEffect();
                Color color;
                color = new Color();


				if (CurrentContentType == Evravel.ViewUtils.ContentType.Movie)
				{
					color = (Color)ColorConverter.ConvertFromString("#FF7AC524");
				}
				else if (CurrentContentType == Evravel.ViewUtils.ContentType.Music)
				{
					color = (Color)ColorConverter.ConvertFromString("#FFEE7F80");
				}
				else if (CurrentContentType == Evravel.ViewUtils.ContentType.Photo)
				{
					color = (Color)ColorConverter.ConvertFromString("#FFFA9E02");								
				}

				shadow.Color = color;

                shadow.BlurRadius = 15;
                shadow.Direction = 315;
                shadow.Opacity = 1;
                shadow.ShadowDepth = -1;
            }
            catch
            {
            }
        }

        public void DragShadowDisable()
        {

        }

		/// <summary>
		/// Forwards to the renderer panel; a missing panel or any failure is ignored.
		/// </summary>
		public void DmrPlayListItemSelectAll()
		{
			try
			{
				dmrvm._dmrView.PlayListItemSelectAll();
			}
			catch
			{
			}
		}

		public void PlayListItemSelectAllCh()
		{
			try
			{
				dmrvm._dmrView.PlayListItemSelectAllCh();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sends the content list's selected items to the mini-controller playlist of the given
		/// renderer, then clears the selection. The items must be read before the selection is
		/// cleared.
		/// </summary>
		public void SetMiniControllerStart(DMRItem dmrItem)
		{
			try
			{
                    cvm.ContentViewWin.HitResult2 = null;
					SmartShare.ViewUtils.MiniControllerPlayLists.Instance.AddToMiniController(dmrItem.Renderer.UniqueDeviceName, cvm.ContentViewWin.GetSelectedItems());

					cvm.ContentViewWin.ListViewSelectedItemClear();
			}
			catch (Exception)
			{

			}

		}


		/// <summary>
		/// Clears the content list's selection through the content view.
		/// </summary>
		public void ContentListSelectedItemClear()
		{
			cvm.ContentViewWin.ListViewSelectedItemClear();
		}
    }
}
