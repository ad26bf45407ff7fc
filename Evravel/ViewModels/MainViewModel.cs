/*
 * Keeps the main window's model of the network media library in step with discovery: servers and
 * renderers reported by the two managers, content items produced by LibraryAggregation, and the
 * movie, photo or music list the content view shows. Aggregation events go through
 * collection_ItemChanged into Items and one per-type list, and an Items.CollectionChanged handler
 * copies them into the displayed source. A search starts in RefreshRenderer; ServerAdded,
 * ServerSearchComplete and the CreateLibraryXML thread aggregate servers one at a time, pacing
 * each on an event that AggregationCompleted_Callback sets. The local server is the one named
 * "uuid:" plus DMSSQLControl's UUID.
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
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using DMCStack.Common;
using DMCStack.MediaRenderer;
using DMCStack.MediaServer;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using Evravel.Models;
using Evravel.ViewUtils;
using Evravel.Views;
using Microsoft.Win32;
using SmartShare;
using SmartShare.ViewUtils;

namespace Evravel.ViewModels
{
	/// <summary>
	/// Acts as observer of both managers (registered in the constructor), so server and renderer
	/// callbacks arrive here. Many members compare Thread.CurrentThread with the window's
	/// dispatcher thread and marshal when they differ, because these callbacks and the aggregation
	/// events can come from other threads while the bound collections and controls belong to the UI
	/// thread.
	/// </summary>
	public class MainViewModel : ViewModelBase, IServerManagerCallback, IRendererManagerCallback
	{
		/// <summary>
		/// Called with a null class name, so only the window title is matched; IntPtr.Zero means no
		/// such window exists. The option window's title is "SmartShareOption_" plus the user name.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr FindWindow(string strClassName, string strWindowName);

		/// <summary>
		/// Used to signal an option window that is already running instead of starting a second
		/// process.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

		private int runTimerInterval;

		private Evravel.ViewUtils.DelegateCommand _windowOption;

		private Evravel.ViewUtils.DelegateCommand _windowHelp;

		/// <summary>
		/// Set while a server search started by RefreshRenderer or by the option-process watcher is
		/// running; ServerSearchComplete clears it. ServerAdded reads it to decide whether a newly
		/// found server is aggregated at once.
		/// </summary>
		private bool FindServerOn;

		/// <summary>
		/// Background thread running CreateLibraryXML, which aggregates servers one after another.
		/// It stays null until the second completed search, so code testing it for null can tell
		/// the first search from later ones.
		/// </summary>
		private Thread createLibraryXmlRunner;

		/// <summary>
		/// Checked by CreateLibraryXML on each loop pass; set by CreateLibraryXmlRunnerAbort just
		/// before the thread is aborted.
		/// </summary>
		private bool b_createLibraryXmlRunnerAbort;

		/// <summary>
		/// Paces CreateLibraryXML: the runner resets it, starts one server's aggregation and waits
		/// on it; AggregationCompleted_Callback sets it when that server is done. The abort path
		/// and the offline path also set it, so a waiting thread is released.
		/// </summary>
		private AutoResetEvent isAggregationCompletedEvent;

		public DispatcherTimer dispatcherTimer;

		/// <summary>
		/// Its Tick handler and one-second interval are attached only in ServerSearchComplete, when
		/// the first search completes. Each tick hides the progress bar, stops the timer and
		/// re-applies the selected server item.
		/// </summary>
		public DispatcherTimer RefreshUITimer;

		private ObservableCollection<bool> _serversIncludedInAggregation;

		/// <summary>
		/// Servers found on the network, unique by UniqueDeviceName. Adds and removes lock this
		/// collection; the property Servers and the field _servers are the same object, so nested
		/// locks on both are reentrant.
		/// </summary>
		private ObservableCollection<Server> _servers;

		/// <summary>
		/// Master list of every content item from every server. DistributeItems also puts each item
		/// into at most one per-type list, and the CollectionChanged handler wired in the
		/// constructor copies matching items into the view's source.
		/// </summary>
		private ObservableCollection<LibraryContainer> _items;

		private ObservableCollection<DMRItem> _dmrItems;

		private ObservableCollection<LibraryContainer> _contentMovieItems;

		private ObservableCollection<LibraryContainer> _contentPhotoItems;

		private ObservableCollection<LibraryContainer> _contentMusicItems;

		/// <summary>
		/// Serves two roles: in CreateLibraryXML it is the index of the next server in the
		/// snapshot; when no runner thread exists it counts servers whose aggregation has
		/// completed. Both paths reset it to 0 when they finish.
		/// </summary>
		private int serverCount;

		/// <summary>
		/// Number of completed server searches. 0 means the first search is still running. Several
		/// branches treat the first search differently from later ones: on the first search items
		/// are simply added; on later ones the Valid mark-and-sweep removes stale items.
		/// </summary>
		public int ServerSearchCnt;

		/// <summary>
		/// Once true, collection_ItemChanged checks every incoming item against Items and updates a
		/// match instead of adding a duplicate. Before that, only local-server items get this
		/// check.
		/// </summary>
		private bool IsContentOverLapChecked;

		private IServerManager ServerManager;

		private IRendererManager RendererManager;

		/// <summary>
		/// Set when every server has reported completion on the first-search path. On later
		/// searches ServerSearchComplete starts the runner thread only if this is true and no
		/// runner is alive.
		/// </summary>
		public bool IsServerAggregationCompleted;

		private LibraryAggregation aggregation;

		/// <summary>
		/// Guards OnWindowOption against re-entry while the option process is being signalled or
		/// started.
		/// </summary>
		private bool optionWindowStart;

		public string MovieSelectContentDuration;

		private ContentsViewModel cvm;

		public HeaderViewModel CurrentHeaderViewMdoel;

		private DmrViewModel dmrvm;

		private ContentType _currentContentType;

		private Brush _CurrentBrush;

		public ViewType MovieViewType;

		public ViewType PhotoViewType;

		public ViewType MusicViewType;

		private Visibility _movieVisible;

		private Visibility _photoVisible;

		private Visibility _musicVisible;

		private Visibility _explorerVisible;

		/// <summary>
		/// While set, ServerRemoved still removes servers even when the machine is offline.
		/// </summary>
		public bool _WindowClosing;

		private SolidColorBrush _movieDefaultColor;

		private SolidColorBrush _photoDefaultColor;

		private SolidColorBrush _musicDefaultColor;

		/// <summary>
		/// Stops a second network-warning dialog from opening while one is already shown.
		/// </summary>
		private bool IsShowCannotNetwork;

		/// <summary>
		/// Set when the machine resumes from sleep while offline. isUsingNetwork then runs the
		/// refresh that was put off, as soon as the network comes back.
		/// </summary>
		private bool IsOnlineReq;

		/// <summary>
		/// True from FindRenderers until RendererSearchComplete. RendererAdded ignores renderers
		/// already listed only while it is true, and RefreshRenderer does nothing while it is true.
		/// </summary>
		public bool RendererRefresh;

		private bool serverRefresh;

		/// <summary>
		/// Watchdog with a 2 s interval, created on first use. While ServerRefresh stays true it
		/// counts ticks; once the count exceeds 300 (about 300 × 2 s, some ten minutes) it forces
		/// ServerRefresh to false and stops.
		/// </summary>
		private DispatcherTimer RefreshTextTimer;

		private int RefreshTextTimerCount;

		/// <summary>
		/// Whether the local media server is taken as running; the IsService setter adds or removes
		/// its content when this changes.
		/// </summary>
		private bool isService;

		private bool _isOnline;

		private bool StartFindServerCompleted;

		private InformationErrorViewModel _informationErrorViewModel;

		private LoggingMessageControl logger;

		/// <summary>
		/// Turned off while AttachToCollectionView swaps the view's source, so
		/// View_CollectionChanged does not recount on every intermediate change.
		/// </summary>
		private bool isContentCountChangedEvent;

		private MainViewModel.DelegateZeroCountParameter ContentCheck;

		private MainViewModel.DelegateZeroCountParameter delegateProgressbarHidden;

		private MainViewModel.ContentItemsRemove ItemRemove;

		/// <summary>
		/// Marks an AttachToCollectionView or AttachToCollectionView2 call in progress. A call that
		/// finds it set clears it and sleeps one second before going on.
		/// </summary>
		private bool isRefreshContetList;

		public MainView _mainView;

		public ObservableCollection<bool> ServersIncludedInAggregation
		{
			get
			{
				return this._serversIncludedInAggregation;
			}
			set
			{
				this._serversIncludedInAggregation = value;
			}
		}

		public ObservableCollection<Server> Servers
		{
			get
			{
				return this._servers;
			}
			set
			{
				this._servers = value;
			}
		}

		public ObservableCollection<LibraryContainer> Items
		{
			get
			{
				return this._items;
			}
			set
			{
				this._items = value;
			}
		}

		public ObservableCollection<DMRItem> DmrItems
		{
			get
			{
				return this._dmrItems;
			}
			set
			{
				this._dmrItems = value;
			}
		}

		public ObservableCollection<LibraryContainer> ContentMovieItems
		{
			get
			{
				return this._contentMovieItems;
			}
			set
			{
				this._contentMovieItems = value;
			}
		}

		public ObservableCollection<LibraryContainer> ContentPhotoItems
		{
			get
			{
				return this._contentPhotoItems;
			}
			set
			{
				this._contentPhotoItems = value;
			}
		}

		public ObservableCollection<LibraryContainer> ContentMusicItems
		{
			get
			{
				return this._contentMusicItems;
			}
			set
			{
				this._contentMusicItems = value;
			}
		}

		/// <summary>
		/// Opens the option tool in a separate process. If a SmartShareOption process already runs
		/// in this logon session, its window (found by title) gets message 2114 with wParam 1 and
		/// no new process starts. Otherwise SmartShareOption.exe under the setup path's DMS folder
		/// starts with the argument "start". The sound is played before the re-entry guard is
		/// checked.
		/// </summary>
		public void OnWindowOption()
		{
			if (Evravel.ViewUtils.OptionProperties.Instance.SoundStatus)
			{
				this.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
			}
			if (this.optionWindowStart)
			{
				return;
			}
			this.optionWindowStart = true;
			// Processes from other sessions (other logged-on users) are passed over. An exception
			// while reading a process's session is swallowed and the loop moves to the next
			// process.
			foreach (Process process in Process.GetProcessesByName("SmartShareOption"))
			{
				try
				{
					if (Process.GetCurrentProcess().SessionId == process.SessionId)
					{
						int num1 = 2114;
						IntPtr intPtr = MainViewModel.FindWindow(null, string.Concat("SmartShareOption_", UserInfo.UserName));
						if (intPtr != IntPtr.Zero)
						{
							MainViewModel.SendMessage(intPtr, num1, (IntPtr)1, IntPtr.Zero);
						}
						// The guard is cleared before returning so that a later click can signal
						// the window again.
						this.optionWindowStart = false;
						return;
					}
				}
				catch (Exception)
				{
				}
			}
			try
			{
				(new Process()
				{
					StartInfo = { FileName = string.Concat(UserSettings.Instance.SmartShareSetupPath, "\\DMS\\SmartShareOption.exe"), Arguments = "start" }
				}).Start();
				this.optionWindowStart = false;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Thread-pool entry used by the option-process watcher. It runs RefreshRenderer(true)
		/// synchronously on the pool thread; the state object is ignored.
		/// </summary>
		private void RefreshRendererThread(object o)
		{
			(new MainViewModel.RefreshRendererDelegate(this.RefreshRenderer)).Invoke(true);
		}

		/// <summary>
		/// Opens the help file for the user's selected language: the language tag goes in
		/// parentheses after TALNENOR under the setup path's Help folder. If that file is missing,
		/// the en-US file is opened instead, and if neither exists nothing happens. Errors from
		/// Process.Start are swallowed.
		/// </summary>
		public void OnWindowHelp()
		{
			if (Evravel.ViewUtils.OptionProperties.Instance.SoundStatus)
			{
				this.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
			}
			try
			{
				string str = string.Concat(UserSettings.Instance.SmartShareSetupPath, "\\DMC\\Help\\TALNENOR(", SmartShare.ViewUtils.csLang.GetUserSelectedLanguage(), ").CHM");
				string str1 = string.Concat(UserSettings.Instance.SmartShareSetupPath, "\\DMc\\Help\\TALNENOR(en-US).CHM");
				if (!File.Exists(str))
				{
					if (File.Exists(str1))
					{
						Process.Start(str1);
					}
				}
				else
				{
					Process.Start(str);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The setter fans the new type out to every place that depends on it: the DMR view model
		/// and each renderer's play control, the saved start view, the accent brush, and finally
		/// the displayed content collection.
		/// </summary>
		public ContentType CurrentContentType
		{
			get
			{
				return this._currentContentType;
			}
			set
			{
				// The field must be assigned first: the DefaultBrush getter and SetBrush both read
				// _currentContentType, so they would return the old type's colour otherwise.
				this._currentContentType = value;
				if (this.dmrvm != null)
				{
					this.dmrvm.CurrentContentType = this._currentContentType;
					this.dmrvm.DefaultBrush = this.DefaultBrush;
					// RendererAdded and RendererRemoved lock the same collection while they add or
					// remove, so this loop does not run while one of them changes the list.
					lock (this._dmrItems)
					{
						try
						{
							foreach (DMRItem _dmrItem in this._dmrItems)
							{
								_dmrItem.PlayControlModel.CurrentContentType = this._currentContentType;
								_dmrItem.ContentTypeText = this.dmrvm.ContentTypeText;
							}
						}
						catch (Exception exception)
						{
							FileLogger.Instance.Log(LogLevel.ERROR, string.Concat("ZRW ==> DMR Items List Exception : ", exception.ToString()));
						}
					}
				}
				Evravel.ViewUtils.OptionProperties.Instance.StartContentViewType = value;
				this.CurrentBrush = this.SetBrush();
				base.OnPropertyChanged("CurrentBrush");
				base.OnPropertyChanged("CurrentContentType");
				// cvm is null until ContentViewModelSettings has run in the constructor, so the
				// collection swap is skipped before then.
				if (this.cvm != null)
				{
					this.cvm.CurrentContentType = this._currentContentType;
					// AttachToCollectionView rebinds the content view to the per-type list for the
					// new type and recounts items and servers.
					this.AttachToCollectionView(this._currentContentType);
					this.cvm.RefreshContentCollectionView();
					if (this.cvm.ContentViewWin != null)
					{
						this.cvm.ContentViewWin.ContentNotfoundMsg();
					}
				}
			}
		}

		/// <summary>
		/// Saves the current column order of the movie, photo, music and album grids as
		/// comma-joined tag lists in the option properties. cvm and its grid views must already
		/// exist.
		/// </summary>
		public void SaveGridViewColumn()
		{
			Evravel.ViewUtils.OptionProperties.Instance.MovieGridViewColumns = this.GetColumnListString(this.cvm.MovieGridView as GridView);
			Evravel.ViewUtils.OptionProperties.Instance.PhotoGridViewColumns = this.GetColumnListString(this.cvm.PhotoGridView as GridView);
			Evravel.ViewUtils.OptionProperties.Instance.MusicGridViewColumns = this.GetColumnListString(this.cvm.MusicGridView as GridView);
			Evravel.ViewUtils.OptionProperties.Instance.CoverFlowGridViewColumns = this.GetColumnListString(this.cvm.AlbumView as GridView);
		}

		/// <summary>
		/// Builds the saved form of a column layout by joining, in current display order, the Tag
		/// of each column whose header is a GridViewColumnHeader with a non-null Tag. Other columns
		/// are skipped. Example: tags Title, Size and Date give "Title,Size,Date". A grid with no
		/// tagged columns gives "". The grid must not be null.
		/// </summary>
		public string GetColumnListString(GridView gridview)
		{
			string str = "";
			foreach (GridViewColumn column in gridview.Columns)
			{
				// The condition is true, and the column is skipped, when the header is not a
				// GridViewColumnHeader or its Tag is null.
				if (!(!(column.Header is GridViewColumnHeader) ? false : (column.Header as GridViewColumnHeader).Tag != null))
				{
					continue;
				}
				if (str != "")
				{
					object[] end = new object[] { str, ",", (column.Header as GridViewColumnHeader).Tag };
					str = string.Concat(end);
				}
				else
				{
					object[] objArray = new object[] { str, (column.Header as GridViewColumnHeader).Tag };
					str = string.Concat(objArray);
				}
			}
			return str;
		}

		private Brush CreateBrush(string color)
		{
			return new SolidColorBrush(this.GetColorFromHexString(color));
		}

		/// <summary>
		/// Picks the accent brush for the current content type; any type other than Movie, Photo
		/// and Music gets the fallback colour. The Movie, Photo and Music colours match the default
		/// brushes built in the constructor.
		/// </summary>
		private Brush SetBrush()
		{
			switch (this._currentContentType)
			{
				case ContentType.Movie:
				{
					return this.CreateBrush("#FF7AC524");
				}
				case ContentType.Photo:
				{
					return this.CreateBrush("#FFFA9E02");
				}
				case ContentType.Music:
				{
					return this.CreateBrush("#FFEE7F80");
				}
			}
			return this.CreateBrush("#FF9d7Fee");
		}

		/// <summary>
		/// Expects exactly eight hex digits in AARRGGBB order once '#' is removed. Example:
		/// "#FF7AC524" gives A=0xFF=255, R=0x7A=122, G=0xC5=197, B=0x24=36, the same values as
		/// _movieDefaultColor. A six-digit RRGGBB string makes Substring(6, 2) throw.
		/// </summary>
		private System.Windows.Media.Color GetColorFromHexString(string s)
		{
			s = s.Replace("#", string.Empty);
			byte num = Convert.ToByte(s.Substring(0, 2), 16);
			byte num1 = Convert.ToByte(s.Substring(2, 2), 16);
			byte num2 = Convert.ToByte(s.Substring(4, 2), 16);
			byte num3 = Convert.ToByte(s.Substring(6, 2), 16);
			return System.Windows.Media.Color.FromArgb(num, num1, num2, num3);
		}

		public Brush CurrentBrush
		{
			get
			{
				return this._CurrentBrush;
			}
			set
			{
				this._CurrentBrush = value;
			}
		}

		/// <summary>
		/// Fills the selection summary panel under the content list. Each of the three blocks runs
		/// when its type's visibility is Visible. It shows that type's panel and hides the other
		/// two, or hides all three when nothing is selected. One selected item shows its own
		/// duration and size. Several items show totals. Returns at once when cvm or its view is
		/// not ready.
		/// </summary>
		public void RefreshSelectedItemDataVisibility()
		{
			if (this.cvm == null)
			{
				return;
			}
			if (this.cvm.ContentViewWin == null)
			{
				return;
			}
			ContentDurationConverter contentDurationConverter = new ContentDurationConverter();
			ContentSizeConverter contentSizeConverter = new ContentSizeConverter();
			if (this.MovieVisible == Visibility.Visible)
			{
				if (this.cvm.ContentViewWin.lvContentsArea.SelectedItems.Count <= 0)
				{
					this.cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Hidden;
					this.cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Hidden;
					this.cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Hidden;
				}
				else
				{
					this.cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Visible;
					this.cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Hidden;
					this.cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Hidden;
					// Frame size only makes sense for a single item, so those fields are collapsed
					// when several items are selected.
					if (this.cvm.ContentViewWin.lvContentsArea.SelectedItems.Count != 1)
					{
						this.cvm.ContentViewWin.MovieSelectedItemFrameSize.Visibility = Visibility.Collapsed;
						this.cvm.ContentViewWin.MovieSelectedItemFrameSize2.Visibility = Visibility.Collapsed;
						this.cvm.ContentViewWin.MovieSelectedItemFrameSize3.Visibility = Visibility.Collapsed;
						// Each item contributes only the Hours, Minutes and Seconds of its parsed
						// duration, so any day part and fractions of a second are dropped. Items
						// whose duration or size fails to parse are skipped by the empty catch
						// blocks, not counted as zero.
						TimeSpan timeSpan = new TimeSpan(0, 0, 0);
						double num = 0;
						foreach (LibraryContainer selectedItem in this.cvm.ContentViewWin.lvContentsArea.SelectedItems)
						{
							try
							{
								TimeSpan duration = TimeSpan.Parse(selectedItem.Duration);
								timeSpan = timeSpan.Add(new TimeSpan(duration.Hours, duration.Minutes, duration.Seconds));
							}
							catch
							{
							}
							try
							{
								num = num + double.Parse(selectedItem.Size);
							}
							catch
							{
							}
						}
						// Under one day the total is shown as hh:mm:ss. From one day up, days are
						// folded into hours without zero padding. Example: a total of 1 day
						// 2:05:09 gives hours = 2 + 1 × 24 = 26 and the string "26:5:9" before
						// conversion.
						if (timeSpan.Days == 0)
						{
							this.cvm.ContentViewWin.MovieSelectContentDuration.Text = contentDurationConverter.Convert(timeSpan.ToString("hh\\:mm\\:ss"), null, null, null).ToString();
						}
						else
						{
							int hours = timeSpan.Hours + timeSpan.Days * 24;
							int minutes = timeSpan.Minutes;
							int seconds = timeSpan.Seconds;
							this.cvm.ContentViewWin.MovieSelectContentDuration.Text = contentDurationConverter.Convert(string.Format("{0}:{1}:{2}", hours, minutes, seconds), null, null, null).ToString();
						}
						this.cvm.ContentViewWin.MovieSelectContentSize.Text = contentSizeConverter.Convert(num.ToString(), null, null, null).ToString();
					}
					else
					{
						this.cvm.ContentViewWin.MovieSelectedItemFrameSize.Visibility = Visibility.Visible;
						this.cvm.ContentViewWin.MovieSelectedItemFrameSize2.Visibility = Visibility.Visible;
						this.cvm.ContentViewWin.MovieSelectedItemFrameSize3.Visibility = Visibility.Visible;
						this.cvm.ContentViewWin.MovieSelectContentDuration.Text = contentDurationConverter.Convert((this.cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Duration, null, null, null).ToString();
						this.cvm.ContentViewWin.MovieSelectContentSize.Text = contentSizeConverter.Convert((this.cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Size, null, null, null).ToString();
					}
				}
			}
			// The photo totals follow the movie pattern, with two differences: sizes are parsed as
			// int, so a size above Int32.MaxValue or with a fraction is skipped, and the summed
			// timespan goes to the resolution field in TimeSpan's default format.
			if (this.PhotoVisible == Visibility.Visible)
			{
				if (this.cvm.ContentViewWin.lvContentsArea.SelectedItems.Count <= 0)
				{
					this.cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Hidden;
					this.cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Hidden;
					this.cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Hidden;
				}
				else
				{
					this.cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Hidden;
					this.cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Visible;
					this.cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Hidden;
					if (this.cvm.ContentViewWin.lvContentsArea.SelectedItems.Count != 1)
					{
						TimeSpan timeSpan1 = new TimeSpan(0, 0, 0);
						double num1 = 0;
						foreach (LibraryContainer libraryContainer in this.cvm.ContentViewWin.lvContentsArea.SelectedItems)
						{
							try
							{
								TimeSpan timeSpan2 = TimeSpan.Parse(libraryContainer.Duration);
								timeSpan1 = timeSpan1.Add(new TimeSpan(timeSpan2.Hours, timeSpan2.Minutes, timeSpan2.Seconds));
							}
							catch
							{
							}
							try
							{
								num1 = num1 + int.Parse(libraryContainer.Size);
							}
							catch
							{
							}
						}
						this.cvm.ContentViewWin.PhotoSelectContentResolution.Text = contentDurationConverter.Convert(timeSpan1.ToString(), null, null, null).ToString();
						this.cvm.ContentViewWin.PhotoSelectContentSize.Text = contentSizeConverter.Convert(num1.ToString(), null, null, null).ToString();
					}
					else
					{
						this.cvm.ContentViewWin.PhotoSelectContentResolution.Text = contentDurationConverter.Convert((this.cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Duration, null, null, null).ToString();
						this.cvm.ContentViewWin.PhotoSelectContentSize.Text = contentSizeConverter.Convert((this.cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Size, null, null, null).ToString();
					}
				}
			}
			// Music is checked last, so its returns only end the method early. The one-item and
			// several-item cases match the movie block, except that sizes are parsed as int.
			if (this.MusicVisible == Visibility.Visible)
			{
				if (this.cvm.ContentViewWin.lvContentsArea.SelectedItems.Count > 0)
				{
					this.cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Hidden;
					this.cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Hidden;
					this.cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Visible;
					if (this.cvm.ContentViewWin.lvContentsArea.SelectedItems.Count == 1)
					{
						this.cvm.ContentViewWin.MusicSelectContentDuration.Text = contentDurationConverter.Convert((this.cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Duration, null, null, null).ToString();
						this.cvm.ContentViewWin.MusicSelectContentSize.Text = contentSizeConverter.Convert((this.cvm.ContentViewWin.lvContentsArea.SelectedItem as LibraryContainer).Size, null, null, null).ToString();
						return;
					}
					TimeSpan timeSpan3 = new TimeSpan(0, 0, 0);
					double num2 = 0;
					foreach (LibraryContainer selectedItem1 in this.cvm.ContentViewWin.lvContentsArea.SelectedItems)
					{
						try
						{
							TimeSpan duration1 = TimeSpan.Parse(selectedItem1.Duration);
							timeSpan3 = timeSpan3.Add(new TimeSpan(duration1.Hours, duration1.Minutes, duration1.Seconds));
						}
						catch
						{
						}
						try
						{
							num2 = num2 + int.Parse(selectedItem1.Size);
						}
						catch
						{
						}
					}
					if (timeSpan3.Days == 0)
					{
						this.cvm.ContentViewWin.MusicSelectContentDuration.Text = contentDurationConverter.Convert(timeSpan3.ToString("hh\\:mm\\:ss"), null, null, null).ToString();
					}
					else
					{
						int num3 = timeSpan3.Hours + timeSpan3.Days * 24;
						int minutes1 = timeSpan3.Minutes;
						int seconds1 = timeSpan3.Seconds;
						this.cvm.ContentViewWin.MusicSelectContentDuration.Text = contentDurationConverter.Convert(string.Format("{0}:{1}:{2}", num3, minutes1, seconds1), null, null, null).ToString();
					}
					this.cvm.ContentViewWin.MusicSelectContentSize.Text = contentSizeConverter.Convert(num2.ToString(), null, null, null).ToString();
					return;
				}
				this.cvm.ContentViewWin.MovieSelectedItemData.Visibility = Visibility.Hidden;
				this.cvm.ContentViewWin.PhotoSelectedItemData.Visibility = Visibility.Hidden;
				this.cvm.ContentViewWin.MusicSelectedItemData.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Setting any of the three type visibilities also re-runs
		/// RefreshSelectedItemDataVisibility, so the summary panel follows the visible content
		/// type.
		/// </summary>
		public Visibility MovieVisible
		{
			get
			{
				return this._movieVisible;
			}
			set
			{
				this._movieVisible = value;
				base.OnPropertyChanged("MovieVisible");
				this.RefreshSelectedItemDataVisibility();
			}
		}

		public Visibility PhotoVisible
		{
			get
			{
				return this._photoVisible;
			}
			set
			{
				this._photoVisible = value;
				base.OnPropertyChanged("PhotoVisible");
				this.RefreshSelectedItemDataVisibility();
			}
		}

		public Visibility MusicVisible
		{
			get
			{
				return this._musicVisible;
			}
			set
			{
				this._musicVisible = value;
				base.OnPropertyChanged("MusicVisible");
				this.RefreshSelectedItemDataVisibility();
			}
		}

		public Visibility ExplorerVisible
		{
			get
			{
				return this._explorerVisible;
			}
			set
			{
				this._explorerVisible = value;
				base.OnPropertyChanged("ExplorerVisible");
			}
		}

		/// <summary>
		/// Default colour for the current content type; any other type falls back to the movie
		/// colour.
		/// </summary>
		public SolidColorBrush DefaultBrush
		{
			get
			{
				if (this._currentContentType == ContentType.Movie)
				{
					return this._movieDefaultColor;
				}
				if (this._currentContentType == ContentType.Photo)
				{
					return this._photoDefaultColor;
				}
				if (this._currentContentType == ContentType.Music)
				{
					return this._musicDefaultColor;
				}
				return this._movieDefaultColor;
			}
		}

		/// <summary>
		/// The change notification and the add/remove work run only when the value changes. The
		/// service message flag on the content view is updated on every set, so cvm.ContentViewWin
		/// must exist before this setter is used.
		/// </summary>
		public bool IsService
		{
			get
			{
				return this.isService;
			}
			set
			{
				if (this.isService != value)
				{
					this.isService = value;
					// Turning the service off removes the local server's items and reports the
					// server removed to ServerManager by its "uuid:" name, then refreshes the
					// view.
					if (!value)
					{
						this.RemoveMyServerContentItems();
						this.ServerManager.ServerRemove(string.Concat("uuid:", DMSSQLControl.Instance.GetUUID()));
						this.RefreshContentCollectionView();
					}
					else if (this.Servers.Count(new Func<Server, bool>(s => s.UniqueDeviceName.Equals(string.Concat("uuid:", DMSSQLControl.Instance.GetUUID())))) == 0)
					{
						this.MyServerRefresh();
					}
					base.OnPropertyChanged("IsService");
				}
				this.cvm.ContentViewWin.IsMyServerServiceMsg = !value;
			}
		}

		/// <summary>
		/// Going online prunes servers that are no longer on the current subnet (see
		/// NotAccessibleServersRemoved). Going offline removes nothing here.
		/// </summary>
		public bool IsOnline
		{
			get
			{
				return this._isOnline;
			}
			set
			{
				this._isOnline = value;
				base.OnPropertyChanged("IsOnline");
				if (value)
				{
					this.NotAccessibleServersRemoved();
				}
			}
		}

		/// <summary>
		/// Shows the modal "cannot use network" dialog once while offline and returns the network
		/// state read after it closes. When online, or while a dialog is already open, it only
		/// returns IsOnline.
		/// </summary>
		public bool ShowNetworkWarining()
		{
			if (!this.IsOnline && !this.IsShowCannotNetwork)
			{
				this.IsShowCannotNetwork = true;
				CannotNetwork cannotNetwork = new CannotNetwork()
				{
					Owner = this._mainView
				};
				// On close, the local server is looked up again and IsService is set from the
				// result. GetMyServer can block the UI thread for up to about six seconds while it
				// retries.
				cannotNetwork.Closed += (object s, EventArgs e) => this._mainView.Dispatcher.Invoke(DispatcherPriority.Normal, new Evravel.Views.DmrView.ThisDelegate(() => {
					Server myServer = this.GetMyServer();
					if (myServer == null)
					{
						this.IsService = false;
						return;
					}
					this.IsService = true;
				}));
				// ShowDialog blocks until the user closes the dialog. The network state is then
				// re-read; if it is now available, the IsOnline setter also prunes off-subnet
				// servers.
				bool? nullable = cannotNetwork.ShowDialog();
				this.IsOnline = NetworkInterface.GetIsNetworkAvailable();
				this.IsShowCannotNetwork = false;
				cannotNetwork.Activate();
			}
			return this.IsOnline;
		}

		private void ShowNetworkWariningDelegate()
		{
			this.ShowNetworkWarining();
		}

		public InformationErrorViewModel InformationErrorViewModel
		{
			get
			{
				return this._informationErrorViewModel;
			}
			set
			{
				if (this._informationErrorViewModel != value)
				{
					this._informationErrorViewModel = value;
					base.OnPropertyChanged("InformationErrorViewModel");
				}
			}
		}

		/// <summary>
		/// Created on first access and reused afterwards; the help command below follows the same
		/// pattern.
		/// </summary>
		public ICommand WindowOption
		{
			get
			{
				if (this._windowOption == null)
				{
					this._windowOption = new Evravel.ViewUtils.DelegateCommand(new System.Action(this.OnWindowOption));
				}
				return this._windowOption;
			}
		}

		public ICommand WindowHelp
		{
			get
			{
				if (this._windowHelp == null)
				{
					this._windowHelp = new Evravel.ViewUtils.DelegateCommand(new System.Action(this.OnWindowHelp));
				}
				return this._windowHelp;
			}
		}

		/// <summary>
		/// The order of construction matters: the collections and managers come first, then the
		/// header, content and DMR view models (the DMR model needs cvm), then the timers and
		/// watchers that may call back into them, and finally the local-server lookup.
		/// </summary>
		public MainViewModel(Window win, ContentType contenttype)
		{
			this._mainView = win as MainView;
			this.runTimerInterval = 10;
			this.isAggregationCompletedEvent = new AutoResetEvent(false);
			this.dispatcherTimer = new DispatcherTimer();
			this.RefreshUITimer = new DispatcherTimer();
			this._serversIncludedInAggregation = new ObservableCollection<bool>();
			this._servers = new ObservableCollection<Server>();
			this._items = new ObservableCollection<LibraryContainer>();
			this._dmrItems = new ObservableCollection<DMRItem>();
			this._contentMovieItems = new ObservableCollection<LibraryContainer>();
			this._contentPhotoItems = new ObservableCollection<LibraryContainer>();
			this._contentMusicItems = new ObservableCollection<LibraryContainer>();
			this.MovieSelectContentDuration = "0:00:00";
			this._movieDefaultColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 122, 197, 36));
			this._photoDefaultColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 250, 158, 2));
			this._musicDefaultColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 238, 127, 128));
			this.isService = true;
			this._isOnline = true;
			this._informationErrorViewModel = new InformationErrorViewModel(null);
			this.logger = LoggingMessageControl.Instance;
			this.isContentCountChangedEvent = true;
			// SetError reads its message texts from this shared dictionary.
			ResourceDictionaryUtil.Resources = new ResourceDictionary();
			this.ServerManager = new ServerManager();
			// Registering as observer before any search starts ensures no ServerAdded or
			// RendererAdded callback is missed.
			this.ServerManager.Observers.Add(this);
			this.RendererManager = new RendererManager();
			this.RendererManager.Observers.Add(this);
			this.aggregation = new LibraryAggregation();
			// Both events go to the same handler; it acts only when the event carries a NewItem.
			this.aggregation.ItemAdded += new EventHandler<LibraryAggregationEventArgs>(this.collection_ItemChanged);
			this.aggregation.ItemRemoved += new EventHandler<LibraryAggregationEventArgs>(this.collection_ItemChanged);
			this.aggregation.AggregationCompleted += new AggregationCompleted(this.AggregationCompleted_Callback);
			// Copies changes of Items into the collection the content view is showing. The action
			// is matched by its name. Adds are copied only for items of the current content type
			// that pass the server filter: "ALLCONTENT", or a combo tag containing the item's
			// server name. Removals are always passed on. Replace, Move and Reset only trigger the
			// recount.
			this.Items.CollectionChanged += new NotifyCollectionChangedEventHandler((object s, NotifyCollectionChangedEventArgs e) =>
			{
				if (e.Action.ToString().ToUpper().Equals("ADD"))
				{
					ObservableCollection<LibraryContainer> source = this.cvm.ContentCollectionView.Source as ObservableCollection<LibraryContainer>;
					foreach (object newItem in e.NewItems)
					{
						LibraryContainer tag = newItem as LibraryContainer;
						if (tag == null)
						{
							continue;
						}
						if ((this.CurrentContentType != ContentType.Movie || !tag.IsVideoItem) && (this.CurrentContentType != ContentType.Photo || !tag.IsPhotoItem) && (this.CurrentContentType != ContentType.Music || !tag.IsMusicItem) || !((this.cvm.ContentViewWin.cb_serverlists.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString().ToUpperInvariant() == "ALLCONTENT" || (this.cvm.ContentViewWin.cb_serverlists.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString().Contains(tag.Server.UniqueDeviceName)))
						{
							continue;
						}
						int num = 0;
						foreach (LibraryContainer libraryContainer in 
							from item in this.Items
							where item.UniqueDeviceName.Contains(tag.UniqueDeviceName) && item.Id.Equals(tag.Id)
							select item)
						{
							num++;
						}
						if (num == 0)
						{
							this.cvm.ContentViewWin.IsShowContentCountErrorMsg = false;
							source.Add(tag);
							if (this.cvm.ContentViewWin.IsShowContentCountErrorMsg)
							{
								this.cvm.ContentViewWin.IsShowContentCountErrorMsg = false;
							}
							if (this.cvm.ContentViewWin.IsMyServerContentErrorMsg && (this.cvm.ContentViewWin.cb_serverlists.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString().Contains(DMSSQLControl.Instance.GetUUID()))
							{
								this.cvm.ContentViewWin.IsMyServerContentErrorMsg = false;
							}
						}
					}
				}
				else if (e.Action.ToString().ToUpper().Equals("REMOVE"))
				{
					ObservableCollection<LibraryContainer> libraryContainers = this.cvm.ContentCollectionView.Source as ObservableCollection<LibraryContainer>;
					foreach (object oldItem in e.OldItems)
					{
						LibraryContainer libraryContainer1 = oldItem as LibraryContainer;
						if (libraryContainer1 == null)
						{
							continue;
						}
						try
						{
							libraryContainers.Remove(libraryContainer1);
						}
						catch (Exception exception1)
						{
							Exception exception = exception1;
							FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("Content Remove Exception : ", exception.ToString()));
						}
					}
				}
				// Per-server counts are recomputed after every change, each time scanning Items
				// four times per server.
				this.ServerItemCountRefresh();
			});
			// Both handlers are static system events; they drive the offline warning and the
			// resume-from-sleep refresh.
			NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(this.isUsingNetwork);
			SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(this.ChangeSystemMode);
			if (Evravel.ViewUtils.OptionProperties.Instance.SoundStatus)
			{
				this.PlaySound(SmartShare.Properties.Resources._4pagechange);
			}
			this.MovieViewType = Evravel.ViewUtils.OptionProperties.Instance.MovieViewType;
			this.PhotoViewType = Evravel.ViewUtils.OptionProperties.Instance.PhotoViewType;
			this.MusicViewType = Evravel.ViewUtils.OptionProperties.Instance.MusicViewType;
			// The header model is created first so that the initial content type can be handed to
			// it before the content model exists.
			this.HeaderViewModelSettings(win);
			this.CurrentHeaderViewMdoel.CurrentContentType = contenttype;
			this.ContentViewModelSettings(win);
			this.DmrViewModelSettings(win);
			// The content model needs the DMR model and the renderer list, which are only
			// available after DmrViewModelSettings.
			this.cvm.dmrViewModel = this.dmrvm;
			this.cvm.DmrItems = this.DmrItems;
			this.CurrentHeaderViewMdoel.CurrentContentType = contenttype;
			// One-shot timer: two seconds after construction it stops itself and starts the first
			// renderer and server search on the UI thread.
			DispatcherTimer timer = new DispatcherTimer();
			timer.Interval = new TimeSpan(0, 0, 2);
			timer.Tick += (object s, EventArgs e) => {
				timer.Stop();
				this.RefreshRenderer(true);
			};
			timer.Start();
			this.dmrvm._dmrView.DMRItemMouseEnter += new Evravel.Views.DMRItemMouseEvent((bool isMouseOver) => {
				if (this.cvm.ContentViewWin != null)
				{
					this.cvm.ContentViewWin.text_DmrMouseOver_StateChanged(isMouseOver);
				}
			});
			try
			{
				Evravel.ViewUtils.OptionInfo.GetCurrentOptionData();
				Evravel.ViewUtils.OptionInfo.GetCurrentFastRefreshData();
				// WMI watcher polling once per second for ended processes. When
				// SmartShareOption.exe exits and no option window for this user remains, it checks
				// the option settings. It may start a full refresh on the thread pool, and it
				// passes on a changed fast-refresh setting. Any failure in setting it up is
				// swallowed, and the app runs without it.
				ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher()
				{
					Query = new WqlEventQuery("__InstanceDeletionEvent", new TimeSpan(0, 0, 1), "TargetInstance isa \"Win32_Process\""),
					Scope = new ManagementScope("\\\\.\\root\\CIMV2")
				};
				managementEventWatcher.EventArrived += new EventArrivedEventHandler((object s, EventArrivedEventArgs e) =>
				{
					try
					{
						// Both names are lower-cased before comparing, so the process name match
						// is case-insensitive. The window check keeps a second still-open option
						// window from triggering the refresh.
						if (((System.Management.ManagementBaseObject)e.NewEvent["TargetInstance"])["Name"].ToString().ToLowerInvariant() == "SmartShareOption.exe".ToLowerInvariant() && MainViewModel.FindWindow(null, string.Concat("SmartShareOption_", UserInfo.UserName)) == IntPtr.Zero)
						{
							if (Evravel.ViewUtils.OptionInfo.IsContentRefreshChecked())
							{
								this.FindServerOn = true;
								FileLogger.Instance.Log(LogLevel.ERROR, "Option DialogResult : True");
								ThreadPool.QueueUserWorkItem(new WaitCallback(this.RefreshRendererThread), new object());
							}
							else
							{
								FileLogger.Instance.Log(LogLevel.ERROR, "Option DialogResult : False");
							}
							if (Evravel.ViewUtils.OptionInfo.IsFastRefreshChanged)
							{
								this.cvm.IsFastRefresh = Evravel.ViewUtils.OptionInfo.FastRefresh;
							}
						}
					}
					catch
					{
					}
				});
				managementEventWatcher.Start();
			}
			catch
			{
			}
			// MyDMSFind synchronously adds the local server to Servers if ServerManager already
			// knows it. MyServerRefresh then loads its content on a background worker.
			this.MyDMSFind();
			this.MyServerRefresh();
		}

		/// <summary>
		/// Recomputes each server's total, movie, photo and music counts. An item belongs to a
		/// server when the item's device name contains the server's name. An exception, such as
		/// Items changing during the scan, is swallowed, and the counts may then be only partly
		/// updated.
		/// </summary>
		private void ServerItemCountRefresh()
		{
			int num = 0;
			try
			{
				using (IEnumerator<Server> enumerator = this.Servers.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Server server = enumerator.Current;
						num = this.Items.Where((LibraryContainer tempItem) => tempItem.UniqueDeviceName.Contains(server.UniqueDeviceName)).Count<LibraryContainer>();
						server.ContentsCount = num;
						num = 0;
						num = this.Items.Where((LibraryContainer tempItem) => tempItem.UniqueDeviceName.Contains(server.UniqueDeviceName) && tempItem.IsVideoItem).Count<LibraryContainer>();
						server.MovieCount = num;
						num = 0;
						num = this.Items.Where((LibraryContainer tempItem) => tempItem.UniqueDeviceName.Contains(server.UniqueDeviceName) && tempItem.IsPhotoItem).Count<LibraryContainer>();
						server.PhotoCount = num;
						num = 0;
						num = this.Items.Where((LibraryContainer tempItem) => tempItem.UniqueDeviceName.Contains(server.UniqueDeviceName) && tempItem.IsMusicItem).Count<LibraryContainer>();
						server.MusicCount = num;
						num = 0;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sends an alive request to the local media server process; only the DMSRES_ALIVE_ON reply
		/// counts as running.
		/// </summary>
		public bool IsMyDmsService()
		{
			if (DMSProtocol.Instance.SendMessage2(DMSRequestType.DMSREQ_ALIVE) != DMSRespondType.DMSRES_ALIVE_ON)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Retries MyDMSFind until it finds the local server. Trace: a first try, then in each pass
		/// a one-second sleep and another try. The loop breaks when found or when the counter is 5,
		/// so there are at most 7 tries and 6 seconds of sleep. Callers on the UI thread block for
		/// that long.
		/// </summary>
		public Server GetMyServer()
		{
			Server server = this.MyDMSFind();
			if (server == null)
			{
				int num = 0;
				while (true)
				{
					Thread.Sleep(1000);
					server = this.MyDMSFind();
					if (server != null || num >= 5)
					{
						break;
					}
					num++;
				}
			}
			return server;
		}

		/// <summary>
		/// Returns null when the local media server has not started or ServerManager does not know
		/// it. Otherwise it also makes sure the server is in Servers, attaching ServerManager to it
		/// on first insert, so later lookups and removals go through the same manager.
		/// </summary>
		private Server MyDMSFind()
		{
			FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("GetMyServer(FindByUDN Start) UUID :: uuid:", DMSSQLControl.Instance.GetUUID()));
			if (!DMSProtocol.Instance.IsDMSStart)
			{
				FileLogger.Instance.Log(LogLevel.VERBOSE, "GetMyServer MYDMS : NULL(IsDMSStart FALSE)");
				return null;
			}
			Server server = this.ServerManager.FindByUDN(string.Concat("uuid:", DMSSQLControl.Instance.GetUUID()));
			if (server == null)
			{
				FileLogger.Instance.Log(LogLevel.VERBOSE, "GetMyServer MYDMS : NULL");
				return null;
			}
			FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("GetMyServer MYDMS : ", DMSSQLControl.Instance.GetUUID()));
			lock (this.Servers)
			{
				if (this.Servers.Count(new Func<Server, bool>(s => s.UniqueDeviceName.Equals(server.UniqueDeviceName))) == 0)
				{
					server.ServerManager = this.ServerManager;
					this.Servers.Add(server);
				}
			}
			return server;
		}

		public void RefreshContentCollectionView()
		{
			this.cvm.RefreshContentCollectionView();
		}

		/// <summary>
		/// Adds local-server content in a sub-pass starting at startIndex and returns the index
		/// from SubAggregation. It returns startIndex when no local server is found or on any
		/// exception. While it runs, a 2 s timer restarts RefreshUITimer on each tick and stops
		/// itself on the first tick after the result has been stored. Each GetMyServer call can
		/// block for several seconds.
		/// </summary>
		public int SubContentAdd(int startIndex)
		{
			int num;
			try
			{
				if (this.GetMyServer() == null)
				{
					return startIndex;
				}
				DispatcherTimer dispatcherTimer = new DispatcherTimer();
				int num1 = -1;
				dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
				dispatcherTimer.Tick += (object s, EventArgs e) => {
					this.RefreshUITimer.Start();
					if (num1 != -1)
					{
						dispatcherTimer.Stop();
					}
				};
				dispatcherTimer.Start();
				num1 = this.aggregation.SubAggregation(startIndex, this.GetMyServer());
				num = num1;
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("SubContentAdd : ", exception));
				num = startIndex;
			}
			return num;
		}

		/// <summary>
		/// Reloads the local server's contents from its database and copies each entry's ArtUri
		/// onto the matching items in Items and in the displayed source. A match has the same Id
		/// and a device name containing the entry's name; the last match found is updated. If the
		/// art file is missing, ArtUri is cleared and the background hidden.
		/// </summary>
		public void RefreshMyThumbnail()
		{
			FileLogger.Instance.Log(LogLevel.VERBOSE, "RefreshMyThumbnail");
			Server myServer = this.GetMyServer();
			if (myServer != null)
			{
				LibraryCollection libraryCollection = new LibraryCollection();
				DMSSQLControl.Instance.ProcGetContents(myServer, libraryCollection);
				myServer.IsAggregationCompleted = true;
				ObservableCollection<LibraryContainer> source = this.cvm.ContentCollectionView.Source as ObservableCollection<LibraryContainer>;
				LibraryContainer libraryContainer = null;
				using (List<LibraryContainer>.Enumerator enumerator = libraryCollection.Items.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						LibraryContainer current = enumerator.Current;
						libraryContainer = null;
						try
						{
							foreach (LibraryContainer item in 
								from item in this.Items
								where item.UniqueDeviceName.Contains(current.UniqueDeviceName) && item.Id.Equals(current.Id)
								select item)
							{
								libraryContainer = item;
							}
							if (libraryContainer != null)
							{
								libraryContainer.ArtUri = current.ArtUri;
								if (File.Exists(libraryContainer.ArtUri))
								{
									libraryContainer.IsBGVisibility = Visibility.Visible;
								}
								else
								{
									libraryContainer.ArtUri = "";
									libraryContainer.IsBGVisibility = Visibility.Hidden;
								}
							}
							foreach (LibraryContainer libraryContainer1 in 
								from item in source
								where item.UniqueDeviceName.Contains(current.UniqueDeviceName) && item.Id.Equals(current.Id)
								select item)
							{
								libraryContainer = libraryContainer1;
							}
							if (libraryContainer != null)
							{
								libraryContainer.ArtUri = current.ArtUri;
								if (File.Exists(libraryContainer.ArtUri))
								{
									libraryContainer.IsBGVisibility = Visibility.Visible;
								}
								else
								{
									libraryContainer.ArtUri = "";
									libraryContainer.IsBGVisibility = Visibility.Hidden;
								}
							}
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// True when the database-done marker file exists for the current user. The relative path
		/// is joined straight onto UserApplicationDirectory, so that directory string must end with
		/// a path separator.
		/// </summary>
		public bool IsdDBDone
		{
			get
			{
				if (!File.Exists(string.Concat(UserSettings.Instance.UserApplicationDirectory, string.Format("User\\{0}\\DB\\dbdone.ok", UserInfo.UserName))))
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Loads the local server's content in the background: it looks up the server, then stops
		/// if the server is not found or its database is not finished. If the two database counts
		/// differ, a sub-pass from index 0 runs first. Then full aggregation runs, deleted entries
		/// are removed, the progress bar is hidden and the combo selection is re-applied. With a
		/// window, that work is sent to the UI thread; without one it runs on the worker.
		/// </summary>
		public void MyServerRefresh()
		{
			FileLogger.Instance.Log(LogLevel.DBG, "MyServerRefresh Start");
			BackgroundWorker backgroundWorker = new BackgroundWorker();
			backgroundWorker.DoWork += new DoWorkEventHandler((object s, DoWorkEventArgs e) => {
				Server myServer = this.GetMyServer();
				if (myServer == null)
				{
					return;
				}
				if (!this.IsdDBDone)
				{
					return;
				}
				if (this._mainView != null)
				{
					this._mainView.Dispatcher.Invoke(DispatcherPriority.Normal, new Evravel.Views.DmrView.ThisDelegate(() => {
						this.IsService = true;
						int num = 0;
						double num1 = DMSSQLControl.Instance.ProcSSContentCount();
						double num2 = DMSSQLControl.Instance.ProcContentDirCount();
						if (num1 != num2)
						{
							this.SubContentAdd(num);
						}
						FileLogger.Instance.Log(LogLevel.DBG, "MyServerRefresh StartAggregation");
						this.aggregation.StartAggregation(myServer);
						FileLogger.Instance.Log(LogLevel.DBG, "MyServerRefresh MyServerRemoveContent");
						this.MyServerRemoveContent();
						FileLogger.Instance.Log(LogLevel.DBG, "MyServerRefresh ProgressBarShowControl");
						this.ProgressBarShowControl(false);
						FileLogger.Instance.Log(LogLevel.DBG, "MyServerRefresh RefreshUITimer Stop");
						this.RefreshUITimer.Stop();
						if (this.cvm.ComboboxSelectedItem == null)
						{
							return;
						}
						// The selected item is assigned back to itself and laid out twice, with
						// DoEvents in between to process pending window messages, so the view
						// picks up the new content.
						this.cvm.ComboboxSelectedItem = this.cvm.ComboboxSelectedItem;
						this.cvm.ComboboxSelectedItem.UpdateLayout();
						System.Windows.Forms.Application.DoEvents();
						this.cvm.ComboboxSelectedItem = this.cvm.ComboboxSelectedItem;
						this.cvm.ComboboxSelectedItem.UpdateLayout();
					}));
					return;
				}
				int num3 = 0;
				double num4 = DMSSQLControl.Instance.ProcSSContentCount();
				double num5 = DMSSQLControl.Instance.ProcContentDirCount();
				if (num4 != num5)
				{
					this.SubContentAdd(num3);
				}
				this.aggregation.StartAggregation(myServer);
				this.MyServerRemoveContent();
				this.ProgressBarShowControl(false);
				this.RefreshUITimer.Stop();
				if (this.cvm.ComboboxSelectedItem == null)
				{
					return;
				}
				this.cvm.ComboboxSelectedItem = this.cvm.ComboboxSelectedItem;
				this.cvm.ComboboxSelectedItem.UpdateLayout();
				System.Windows.Forms.Application.DoEvents();
				this.cvm.ComboboxSelectedItem = this.cvm.ComboboxSelectedItem;
				this.cvm.ComboboxSelectedItem.UpdateLayout();
			});
			backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Removes local-server items whose Id is on the database's removed-content list. Matches
		/// are collected first and removed afterwards, because removing from Items while
		/// enumerating it would throw. Each removal from Items also reaches the displayed source
		/// through the CollectionChanged handler, and RemoveItems takes it out of the per-type
		/// list. An exception ends the pass but the view is still refreshed.
		/// </summary>
		public void MyServerRemoveContent()
		{
			List<string> strs = DMSSQLControl.Instance.ProcGetRemoveContentList();
			List<LibraryContainer> libraryContainers = new List<LibraryContainer>();
			try
			{
				foreach (LibraryContainer item in this.Items)
				{
					if (!item.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
					{
						continue;
					}
					foreach (string str in strs)
					{
						if (!(item.Id == str))
						{
							continue;
						}
						libraryContainers.Add(item);
						break;
					}
				}
				foreach (LibraryContainer item1 in libraryContainers)
				{
					this.Items.Remove(item1);
					this.RemoveItems(item1);
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("MyServerRemoveContent : ", exception));
			}
			this.RefreshContentCollectionView();
		}

		private void NotAccessibleServersRemoved()
		{
			List<Server> servers = new List<Server>();
			lock (this._servers)
			{
				IPAddress currentIPAddress = NetUtils.GetCurrentIPAddress();
				if (currentIPAddress != null && currentIPAddress.ToString() == "127.0.0.1")
				{
					return;
				}
				IPAddress iPAddress = NetUtils.GetCurrentIPAddress();
				IPAddress iPAddress1 = NetUtils.GetSubnetMask(iPAddress);
				foreach (Server _server in this._servers)
				{
					if (NetUtils.IsNetworkAreaEqual(_server.IPAddress.ToString(), iPAddress, iPAddress1))
					{
						continue;
					}
					servers.Add(_server);
				}
				foreach (Server server in servers)
				{
					this.logger.LogMessage("ZPN==", "ServerRemoved =", new object[] { server.UniqueDeviceName, " /", server.Name });
					this.RemoveServerItems(server);
					lock (this.Servers)
					{
						this._servers.Remove(server);
					}
				}
			}
		}

		/// <summary>
		/// Sends Stop to every renderer that is not already stopped. Each stop runs in its own
		/// BackgroundWorker, so a slow device does not hold up the others or the caller. dmrItem is
		/// declared inside the loop, so each worker's lambda captures its own item.
		/// </summary>
		public void DmrItemAllStop()
		{
			try
			{
				FileLogger.Instance.Log(LogLevel.ERROR, string.Format("DmrItemAllStop", new object[0]));
				using (IEnumerator<DMRItem> enumerator = this.DmrItems.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DMRItem dmrItem = enumerator.Current;
						if (dmrItem.CurrentState != PlayState.STOPPED)
						{
							BackgroundWorker backgroundWorker = new BackgroundWorker();
							backgroundWorker.DoWork += new DoWorkEventHandler((object w, DoWorkEventArgs e) => {
								try
								{
									dmrItem.Renderer.Stop(dmrItem.CurrentPlayItem);
								}
								catch (Exception exception)
								{
									FileLogger.Instance.Log(LogLevel.VERBOSE, exception);
								}
							});
							backgroundWorker.RunWorkerAsync();
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// On resume, the window is disabled for five seconds. Then a full refresh runs if the
		/// network is up; otherwise IsOnlineReq is set so isUsingNetwork runs the refresh when the
		/// network returns. StatusChange is ignored. Any other mode, such as suspend, just ends the
		/// refresh state.
		/// </summary>
		private void ChangeSystemMode(object obj, PowerModeChangedEventArgs eArg)
		{
			PowerModes mode = eArg.Mode;
			if (mode != PowerModes.Resume)
			{
				if (mode == PowerModes.StatusChange)
				{
					return;
				}
				this.ServerRefresh = false;
			}
			else
			{
				try
				{
					FileLogger.Instance.Log(LogLevel.ERROR, "CurrentPowerMode == PowerModes.Resume");
					this.logger.LogMessage("ZPN==", "ChangeSystemMode =", new object[] { eArg.Mode.ToString() });
					DispatcherTimer dispatcherTimer = new DispatcherTimer();
					dispatcherTimer.Interval = new TimeSpan(0, 0, 5);
					this._mainView.IsEnabled = false;
					dispatcherTimer.Tick += (object s, EventArgs e) => {
						dispatcherTimer.Stop();
						this._mainView.IsEnabled = true;
						if (this.IsOnline)
						{
							this.ServerRefresh = false;
							this.RefreshRenderer(true);
							return;
						}
						this.ServerRefresh = false;
						this.IsOnlineReq = true;
					};
					dispatcherTimer.Start();
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("ChangeSystemMode : ", exception));
				}
			}
		}

		/// <summary>
		/// Only real changes are acted on. Going online runs a refresh that was put off on resume,
		/// if one is pending. Going offline shows the warning dialog on the UI thread and aborts
		/// the running aggregation thread.
		/// </summary>
		private void isUsingNetwork(object obj, NetworkAvailabilityEventArgs eArg)
		{
			if (this.IsOnline == eArg.IsAvailable)
			{
				return;
			}
			this.IsOnline = eArg.IsAvailable;
			FileLogger.Instance.Log(LogLevel.ERROR, string.Concat("IsOnline Change : ", eArg.IsAvailable.ToString()));
			if (this.IsOnline)
			{
				if (this.IsOnlineReq)
				{
					this.IsOnlineReq = false;
					this.ServerRefresh = false;
					this.RefreshRenderer(true);
				}
			}
			else
			{
				this._mainView.Dispatcher.Invoke(DispatcherPriority.Normal, new MainViewModel.CannotNetworkWindowDlelgate(this.ShowNetworkWariningDelegate));
				this.CreateLibraryXmlRunnerAbort();
			}
		}

		/// <summary>
		/// Resets the current DMR view to PlayTo, then reports the first renderer removed until the
		/// list is empty. The loop ends only when each ReportRemoval leads to its item being taken
		/// out of DmrItems before the next pass.
		/// </summary>
		public void RemoveDmrList()
		{
			if (this.dmrvm.CurrentDmr != null)
			{
				this.dmrvm.CurrentDmr.CurrentDmrViewType = DmrViewType.PlayTo;
			}
			DMRItem dMRItem = null;
			do
			{
				dMRItem = this.DmrItems.FirstOrDefault<DMRItem>();
				if (dMRItem == null)
				{
					break;
				}
				this.RendererManager.ReportRemoval(dMRItem.Renderer);
			}
			while (true);
		}

		/// <summary>
		/// Creates the header model with a back-reference to this instance and binds it to the
		/// header view's root.
		/// </summary>
		private void HeaderViewModelSettings(Window win)
		{
			this.CurrentHeaderViewMdoel = new HeaderViewModel()
			{
				MainViewModel = this
			};
			((Evravel.Views.MainView)win).HeaderView.LayoutRoot.DataContext = this.CurrentHeaderViewMdoel;
		}

		/// <summary>
		/// Takes the ContentsViewModel from the content view's resources and hands it every control
		/// and view resource it drives. Saved column layouts are restored into the grid views, and
		/// column reordering is hooked so it can be tracked. The view type is then applied, and the
		/// content view's root is bound to the model.
		/// </summary>
		private void ContentViewModelSettings(Window win)
		{
			ViewType viewType = this.GetViewType(this.CurrentContentType);
			this.cvm = ((Evravel.Views.MainView)win).ContentView.FindResource("ContentsViewModelDataSource") as ContentsViewModel;
			Evravel.Views.ContentsView contentView = ((Evravel.Views.MainView)win).ContentView;
			this.cvm.mainViewModel = this;
			this.cvm.ContentViewWin = contentView;
			this.cvm.ContentsView = contentView.lvContentsArea;
			this.cvm.Progressbar = contentView.ContentsLoadCanvas;
			this.cvm.Progressbar.Visibility = Visibility.Visible;
			this.cvm.SortComboBox = contentView.cbSortBy;
			this.cvm.TileRadioButton = contentView.btnTile_RadioButton;
			this.cvm.ListRadioButton = contentView.btnList_RadioButton;
			this.cvm.GridRadioButton = contentView.btnGrid_RadioButton;
			this.cvm.AlbumRadioButton = contentView.btnAlbum_RadioButton;
			// The view starts with an empty source before the per-type list is attached.
			this.cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
			this.AttachToCollectionView2(this.CurrentContentType);
			this.cvm.TileView = contentView.FindResource("ContentsTileView") as ViewBase;
			this.cvm.ListView = contentView.FindResource("ContentsListView") as ViewBase;
			this.cvm.MovieGridView = this.cvm.GetGridViewColumn(contentView.FindResource("movie_ContentsGridView") as GridView, Evravel.ViewUtils.OptionProperties.Instance.MovieGridViewColumns);
			this.cvm.PhotoGridView = this.cvm.GetGridViewColumn(contentView.FindResource("photo_ContentsGridView") as GridView, Evravel.ViewUtils.OptionProperties.Instance.PhotoGridViewColumns);
			this.cvm.MusicGridView = this.cvm.GetGridViewColumn(contentView.FindResource("music_ContentsGridView") as GridView, Evravel.ViewUtils.OptionProperties.Instance.MusicGridViewColumns);
			try
			{
				this.cvm.MovieListView = contentView.FindResource("movie_ContentsListView") as ViewBase;
				this.cvm.PhotoListView = contentView.FindResource("photo_ContentsListView") as ViewBase;
				this.cvm.MusicListView = contentView.FindResource("music_ContentsListView") as ViewBase;
			}
			catch
			{
			}
			this.cvm.AlbumView = this.cvm.GetGridViewColumn(contentView.FindResource("musicCoverFlow_ContentsGridView") as GridView, Evravel.ViewUtils.OptionProperties.Instance.CoverFlowGridViewColumns);
			this.cvm.AlbumList = contentView.CoverFlow.Children[0] as CoverFlowLib.ElementFlowEx;
			this.cvm.SetAlbumListEvent();
			(this.cvm.MovieGridView as GridView).Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(this.cvm.ListViewHeaderChanged);
			(this.cvm.PhotoGridView as GridView).Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(this.cvm.ListViewHeaderChanged);
			(this.cvm.MusicGridView as GridView).Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(this.cvm.ListViewHeaderChanged);
			this.cvm.GridViewItemStyle = contentView.FindResource("gridViewItem") as Style;
			this.cvm.ListVIewItemStyle = contentView.FindResource("listViewItem") as Style;
			this.cvm.ChangeView(viewType, false);
			this.cvm.ContentInfo = (ContentInformation)((Evravel.Views.MainView)win).ContentView.FindResource("ContentInformation");
			((Evravel.Views.MainView)win).ContentView.LayoutRoot.DataContext = this.cvm;
		}

		/// <summary>
		/// Must run after ContentViewModelSettings, because it stores cvm in the DMR model; the DMR
		/// list view is bound to DmrItems here.
		/// </summary>
		private void DmrViewModelSettings(Window win)
		{
			this.dmrvm = (DmrViewModel)((Evravel.Views.MainView)win).ContentView.DMRView.FindResource("DmrViewModelDataSource");
			this.dmrvm.DmrCollectionView.Source = this.DmrItems;
			this.dmrvm.MainViewModel = this;
			this.dmrvm.RefContentsViewModel = this.cvm;
		}

		/// <summary>
		/// Stops aggregation for each server and reports it removed, always taking the first
		/// remaining one. The loop ends only when _servers is empty. ServerRemoved removes a server
		/// only while _WindowClosing or IsOnline is true.
		/// </summary>
		public void StopAggregation()
		{
			lock (this._servers)
			{
				while (true)
				{
					Server server = this._servers.FirstOrDefault<Server>();
					if (server == null)
					{
						break;
					}
					this.aggregation.StopAggregation(server, false);
					this.ServerManager.ReportRemoval(server);
				}
			}
		}

		/// <summary>
		/// When the value goes from true to false, the content count check runs synchronously on
		/// the window's dispatcher before the new value is stored. Every set is mirrored into cvm's
		/// refresh flags and raises the change notification.
		/// </summary>
		public bool ServerRefresh
		{
			get
			{
				return this.serverRefresh;
			}
			set
			{
				if (!value && this.serverRefresh)
				{
					this.ContentCheck = null;
					if (this.ContentCheck != null)
					{
						this.ContentCheck = null;
					}
					this.ContentCheck = (MainViewModel.DelegateZeroCountParameter)Delegate.Combine(this.ContentCheck, new MainViewModel.DelegateZeroCountParameter(this.ContentItemsCountChecked));
					this._mainView.Dispatcher.Invoke(DispatcherPriority.Normal, this.ContentCheck);
				}
				this.serverRefresh = value;
				this.cvm.IsServerRefresh = value;
				this.cvm.RefreshTextState = value;
				base.OnPropertyChanged("ServerRefresh");
			}
		}

		/// <summary>
		/// Starts a renderer search, and a server search when bServerSearch is true and none is
		/// running. Offline, only a log line is written. While a renderer search is in progress,
		/// nothing happens. Renderers failing the access check are removed before FindRenderers.
		/// </summary>
		public void RefreshRenderer(bool bServerSearch)
		{
			try
			{
				FileLogger.Instance.Log(LogLevel.ERROR, "ZPN==RefreshRenderer = Clicked");
				if (!this.IsOnline)
				{
					FileLogger.Instance.Log(LogLevel.ERROR, string.Concat("RefreshRenderer (Parameter : ", bServerSearch.ToString(), ") IsOnline False"));
				}
				else if (!this.RendererRefresh)
				{
					FileLogger.Instance.Log(LogLevel.ERROR, "ZPN==RefreshRenderer = Started");
					List<Renderer> renderers = new List<Renderer>();
					foreach (Renderer renderer in this.RendererManager.GetRenderers())
					{
						if (renderer.IsValidCheckAccess())
						{
							continue;
						}
						renderers.Add(renderer);
					}
					foreach (Renderer renderer1 in renderers)
					{
						this.RendererManager.RendererRemoved(renderer1.UniqueDeviceName);
					}
					this.RendererRefresh = true;
					this.RendererManager.FindRenderers();
					if (bServerSearch && !this.ServerRefresh)
					{
						// The watchdog timer and its Tick handler are created once and then
						// reused; each new search stops it and resets its count.
						if (this.RefreshTextTimer == null)
						{
							this.RefreshTextTimer = new DispatcherTimer();
							this.RefreshTextTimer.Interval = new TimeSpan(0, 0, 2);
							this.RefreshTextTimer.Tick += (object s, EventArgs e) => {
								if (this.RefreshTextTimerCount > 300)
								{
									this.ServerRefresh = false;
								}
								if (!this.ServerRefresh)
								{
									this.RefreshTextTimer.Stop();
									this.RefreshTextTimerCount = 0;
									return;
								}
								this.RefreshTextTimerCount++;
							};
						}
						this.RefreshTextTimer.Stop();
						this.RefreshTextTimerCount = 0;
						// Servers failing IsValid are collected under the lock and removed outside
						// it. First throws when a server has no items; the catch swallows that, so
						// only servers with content are removed here.
						List<Server> servers = new List<Server>();
						lock (this.Servers)
						{
							try
							{
								foreach (Server _server in this.Servers)
								{
									if (_server.IsValid())
									{
										continue;
									}
									servers.Add(_server);
									FileLogger.Instance.Log(LogLevel.ERROR, string.Format("Server IsValid False : {0}", _server.Name));
								}
							}
							catch
							{
							}
						}
						foreach (Server server in servers)
						{
							try
							{
								if (this.Items.First<LibraryContainer>((LibraryContainer r) => r.UniqueDeviceName.Equals(server.UniqueDeviceName)) != null)
								{
									FileLogger.Instance.Log(LogLevel.DBG, "RefreshRenderer RemoveServer : {0}", new object[] { server.UniqueDeviceName });
									server.ServerManager.ServerRemove(server.UniqueDeviceName);
								}
							}
							catch
							{
							}
						}
						// A running aggregation thread is aborted, since its server snapshot is
						// about to be replaced.
						if (this.createLibraryXmlRunner != null && this.createLibraryXmlRunner.IsAlive)
						{
							this.CreateLibraryXmlRunnerAbort();
						}
						this.FindServerOn = true;
						// Mark-and-sweep: every item is marked invalid here.
						// collection_ItemChanged marks each item that a server reports again as
						// valid. On later searches, AggregationCompleted_Callback removes the
						// items still invalid for that server.
						for (int i = 0; i < this.Items.Count; i++)
						{
							this.Items[i].Valid = false;
						}
						this.ServerRefresh = true;
						this.RefreshTextTimer.Start();
						// On the first search the local server keeps its IsAggregation flag; every
						// other server, and on later searches every server, is reset.
						// AggregationCompleted_Callback counts these flags to decide when the
						// search is over.
						foreach (Server _server1 in this.Servers)
						{
							if (this.ServerSearchCnt != 0)
							{
								_server1.IsAggregation = false;
							}
							else if (_server1.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
							{
								continue;
							}
							else
							{
								_server1.IsAggregation = false;
							}
						}
						this.cvm.SetRefreshState();
						this.ServerManager.FindServers();
					}
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("RefreshRenderer", exception));
			}
		}

		/// <summary>
		/// Removes every item of the given server and then checks the counts and restarts the UI
		/// timer. An item matches here when the server's device name contains the item's, the
		/// opposite direction from most other matches in this class. An exception stops the
		/// removal, but the count check still runs.
		/// </summary>
		public void RemoveServerContentItems(Server server)
		{
			try
			{
				this.logger.LogMessage("ZRW - RemoveServerContentItems : ", string.Concat(new string[] { server.Name, "  :  ", server.UniqueDeviceName }), new object[0]);
				List<LibraryContainer> libraryContainers = new List<LibraryContainer>();
				foreach (LibraryContainer item in this.Items)
				{
					if (!server.UniqueDeviceName.Contains(item.UniqueDeviceName))
					{
						continue;
					}
					libraryContainers.Add(item);
				}
				foreach (LibraryContainer libraryContainer in libraryContainers)
				{
					this.Items.Remove(libraryContainer);
					this.RemoveItems(libraryContainer);
				}
			}
			catch
			{
			}
			this.ContentItemsCountChecked();
			this.RefreshUITimer.Start();
		}

		/// <summary>
		/// Removes all items whose server is the local one. The work runs synchronously on the
		/// content view's dispatcher, because removing from Items updates the bound view through
		/// the CollectionChanged handler.
		/// </summary>
		public void RemoveMyServerContentItems()
		{
			try
			{
				this.cvm.ContentViewWin.Dispatcher.Invoke(new Action(() => {
					List<LibraryContainer> libraryContainers = new List<LibraryContainer>();
					foreach (LibraryContainer item in this.Items)
					{
						if (!item.Server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
						{
							continue;
						}
						libraryContainers.Add(item);
					}
					lock (this.Items)
					{
						foreach (LibraryContainer libraryContainer in libraryContainers)
						{
							this.Items.Remove(libraryContainer);
							this.RemoveItems(libraryContainer);
						}
					}
				}), new object[0]);
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("RemoveMyServerContentItems : ", exception));
			}
			this.ContentItemsCountChecked();
			this.RefreshUITimer.Start();
		}

		public void OnRefresh()
		{
			this.cvm.OnRefresh();
		}

		public void ContentEnterPlay()
		{
			this.cvm.ContentViewWin.ContentEnterPlay();
		}

		/// <summary>
		/// Adds a list entry for a newly found renderer. During a renderer search, a renderer
		/// already listed under the same device name is ignored: First throws when there is no
		/// match and the catch leaves dMRItem null. Outside a search there is no duplicate check.
		/// </summary>
		public void RendererAdded(Renderer renderer)
		{
			try
			{
				FileLogger.Instance.Log(LogLevel.ERROR, string.Format("RendererAdded : {0}", renderer.Name));
				if (this.RendererRefresh)
				{
					ObservableCollection<DMRItem> dmrItems = this.DmrItems;
					bool flag = false;
					try
					{
						Monitor.Enter(dmrItems, ref flag);
						DMRItem dMRItem = null;
						try
						{
							dMRItem = this.DmrItems.First<DMRItem>((DMRItem r) => r.Renderer.UniqueDeviceName.Equals(renderer.UniqueDeviceName));
						}
						catch
						{
						}
						if (dMRItem != null)
						{
							return;
						}
					}
					finally
					{
						if (flag)
						{
							Monitor.Exit(dmrItems);
						}
					}
				}
				// The renderer is registered with the shared list manager before its DMRItem,
				// play-control model and back-references are created.
				Evravel.ViewUtils.RendererListManager.Instance.AddRendererItem(renderer);
				DMRItem dMRItem1 = new DMRItem(renderer);
				dMRItem1.PlayControlModel = new PlayControlViewModel(dMRItem1);
				dMRItem1.PlayControlModel.CurrentContentType = this.CurrentContentType;
				dMRItem1.DmrModel = this.dmrvm;
				dMRItem1.MainViewModel = this;
				dMRItem1.DmrViewState = DmrViewState.Ready;
				dMRItem1.IsOnHold = false;
				ObservableCollection<DMRItem> observableCollection = this._dmrItems;
				bool flag1 = false;
				try
				{
					Monitor.Enter(observableCollection, ref flag1);
					this._dmrItems.Add(dMRItem1);
				}
				finally
				{
					if (flag1)
					{
						Monitor.Exit(observableCollection);
					}
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("RendererAdded Exception : ", exception));
			}
		}

		/// <summary>
		/// Removes a renderer's entry. With no loaded window it is removed directly under the lock.
		/// On the UI thread it is removed synchronously. From any other thread the same work is
		/// queued with BeginInvoke and may run after this method returns. The nested Monitor.Enter
		/// on the same collection is reentrant.
		/// </summary>
		public void RendererRemoved(Renderer renderer)
		{
			try
			{
				if (this._mainView == null || !this._mainView.IsLoaded)
				{
					ObservableCollection<DMRItem> dmrItems = this.DmrItems;
					bool flag = false;
					try
					{
						Monitor.Enter(dmrItems, ref flag);
						DMRItem dMRItem = null;
						try
						{
							dMRItem = this.DmrItems.First<DMRItem>((DMRItem r) => r.Renderer.UniqueDeviceName.Equals(renderer.UniqueDeviceName));
						}
						catch
						{
						}
						if (dMRItem != null)
						{
							ObservableCollection<DMRItem> dmrItems1 = this.DmrItems;
							bool flag1 = false;
							try
							{
								Monitor.Enter(dmrItems1, ref flag1);
								this.DmrItems.Remove(dMRItem);
								FileLogger.Instance.Log(LogLevel.DBG, string.Concat("MainWindow Not Loaded :: Renderer Removed ID = ", dMRItem.UID));
							}
							finally
							{
								if (flag1)
								{
									Monitor.Exit(dmrItems1);
								}
							}
						}
					}
					finally
					{
						if (flag)
						{
							Monitor.Exit(dmrItems);
						}
					}
					return;
				}
				if (Thread.CurrentThread == this._mainView.Dispatcher.Thread)
				{
					FileLogger.Instance.Log(LogLevel.ERROR, string.Format("RendererRemoved : {0}", renderer.Name));
					WindowCollection windows = Application.Current.Windows;
					Window window = new Window();
					foreach (Window window1 in windows)
					{
						if (!(window1 is Evravel.Views.MainView))
						{
							continue;
						}
						window = window1 as Evravel.Views.MainView;
					}
					if (window.Equals(null))
					{
						return;
					}
					ObservableCollection<DMRItem> dmrItems2 = this.DmrItems;
					bool flag2 = false;
					try
					{
						Monitor.Enter(dmrItems2, ref flag2);
						DMRItem dMRItem1 = null;
						try
						{
							dMRItem1 = this.DmrItems.First<DMRItem>((DMRItem r) => r.Renderer.UniqueDeviceName.Equals(renderer.UniqueDeviceName));
						}
						catch
						{
						}
						if (dMRItem1 != null)
						{
							FileLogger.Instance.Log(LogLevel.ERROR, string.Concat(new object[] { "ZRW RendererRemoved (Name : ", dMRItem1.Nickname, "   UUID : ", dMRItem1.Renderer.UniqueDeviceName.ToString(), "IP Address : ", dMRItem1.Renderer.IPAddress.ToString(), ")" }));
							// If the current DMR is showing this renderer's play list, it is
							// switched back to PlayTo before removal. A null CurrentDmr throws
							// here and is swallowed.
							try
							{
								if (this.dmrvm.CurrentDmr.CurrentDmrViewType == DmrViewType.PlayList && this.dmrvm.CurrentDmr.Renderer.UniqueDeviceName.Equals(dMRItem1.Renderer.UniqueDeviceName))
								{
									this.dmrvm.CurrentDmr.CurrentDmrViewType = DmrViewType.PlayTo;
								}
							}
							catch
							{
							}
							// The item is put on hold before removal so its play controls stop
							// acting on a renderer that is gone.
							dMRItem1.IsOnHold = true;
							ObservableCollection<DMRItem> observableCollection = this.DmrItems;
							bool flag3 = false;
							try
							{
								Monitor.Enter(observableCollection, ref flag3);
								this.DmrItems.Remove(dMRItem1);
							}
							finally
							{
								if (flag3)
								{
									Monitor.Exit(observableCollection);
								}
							}
							if (Evravel.ViewUtils.OptionProperties.Instance.SoundStatus)
							{
								this.PlaySound(SmartShare.Properties.Resources.Windows_Hardware_Remove);
							}
						}
					}
					finally
					{
						if (flag2)
						{
							Monitor.Exit(dmrItems2);
						}
					}
				}
				else
				{
					this._mainView.Dispatcher.BeginInvoke((Action)(() => {
						FileLogger.Instance.Log(LogLevel.ERROR, string.Format("RendererRemoved : {0}", renderer.Name));
						WindowCollection windows = Application.Current.Windows;
						Window window = new Window();
						foreach (Window window1 in windows)
						{
							if (!(window1 is Evravel.Views.MainView))
							{
								continue;
							}
							window = window1 as Evravel.Views.MainView;
						}
						if (window.Equals(null))
						{
							return;
						}
						lock (this.DmrItems)
						{
							DMRItem dMRItem = null;
							try
							{
								dMRItem = this.DmrItems.First<DMRItem>((DMRItem r) => r.Renderer.UniqueDeviceName.Equals(renderer.UniqueDeviceName));
							}
							catch
							{
							}
							if (dMRItem != null)
							{
								FileLogger.Instance.Log(LogLevel.ERROR, string.Concat(new object[] { "ZRW RendererRemoved (Name : ", dMRItem.Nickname, "   UUID : ", dMRItem.Renderer.UniqueDeviceName.ToString(), "IP Address : ", dMRItem.Renderer.IPAddress.ToString(), ")" }));
								try
								{
									if (this.dmrvm.CurrentDmr.CurrentDmrViewType == DmrViewType.PlayList && this.dmrvm.CurrentDmr.Renderer.UniqueDeviceName.Equals(dMRItem.Renderer.UniqueDeviceName))
									{
										this.dmrvm.CurrentDmr.CurrentDmrViewType = DmrViewType.PlayTo;
									}
								}
								catch
								{
								}
								dMRItem.IsOnHold = true;
								lock (this.DmrItems)
								{
									this.DmrItems.Remove(dMRItem);
								}
								if (Evravel.ViewUtils.OptionProperties.Instance.SoundStatus)
								{
									this.PlaySound(SmartShare.Properties.Resources.Windows_Hardware_Remove);
								}
							}
						}
					}), new object[0]);
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				FileLogger.Instance.Log(LogLevel.ERROR, string.Concat(string.Format("RendererRemoved Error: {0} =======", renderer.Name), exception.ToString()));
			}
		}

		/// <summary>
		/// Ends the renderer search, then reports removal for each listed renderer whose device
		/// name fails the manager's access check. Last, the content list is refreshed, so items
		/// bound to renderer state redraw.
		/// </summary>
		public void RendererSearchComplete()
		{
			this.RendererRefresh = false;
			lock (this.DmrItems)
			{
				DMRItem dMRItem = null;
				try
				{
					for (short i = 0; i < this.DmrItems.Count; i++)
					{
						dMRItem = this.DmrItems[i];
						if (this.RendererManager.CheckAccess(dMRItem.Renderer.UniqueDeviceName))
						{
							continue;
						}
						this.RendererManager.ReportRemoval(dMRItem.Renderer);
					}
				}
				catch
				{
				}
			}
			try
			{
				this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
			}
			catch (Exception exception)
			{
				FileLogger.Instance.Log(LogLevel.VERBOSE, exception);
			}
		}

		/// <summary>
		/// Adds a newly reported server and decides whether to aggregate it now. During the first
		/// search with FindServerOn set, it is aggregated at once, the local one marked aggregated.
		/// During later searches nothing starts here, since the runner thread handles it. Outside a
		/// search after the first, its cache is cleared and it is aggregated at once.
		/// </summary>
		public void ServerAdded(Server server)
		{
			try
			{
				// The added server's own cached entry is compared against the current subnet. An
				// entry outside the subnet clears the server's cache. So does the same UUID cached
				// under a different address.
				if (File.Exists(Path.Combine(LibraryAggregation.CacheFolder, "CacheList.xml")))
				{
					try
					{
						IEnumerable<XElement> elements = 
							from item in XDocument.Load(Path.Combine(LibraryAggregation.CacheFolder, "CacheList.xml")).Descendants("CACHELIST").Descendants("LIST")
							select item;
						IPAddress currentIPAddress = NetUtils.GetCurrentIPAddress();
						IPAddress iPAddress = NetUtils.GetSubnetMask(currentIPAddress);
						foreach (XElement element in elements)
						{
							FileLogger.Instance.Log(LogLevel.DBG, string.Concat("ServerAdded Server Ip Check : ", element.Attribute("IPADDR").Value, " :::: ", element.Attribute("UUID").Value));
							// The local server may report the loopback address; the current
							// machine address replaces it so it can be compared with the cached
							// address.
							string str = server.IPAddress.ToString();
							if (str == "127.0.0.1")
							{
								str = NetUtils.GetCurrentIPAddress().ToString();
							}
							if (element.Attribute("UUID").Value == server.UniqueDeviceName && !NetUtils.IsNetworkAreaEqual(element.Attribute("IPADDR").Value, currentIPAddress, iPAddress))
							{
								this.aggregation.ClearServer(server, true);
							}
							else if (element.Attribute("UUID").Value == server.UniqueDeviceName && element.Attribute("IPADDR").Value != str)
							{
								this.aggregation.ClearServer(server, true);
							}
						}
					}
					catch
					{
					}
				}
				if (this.Servers.Count(new Func<Server, bool>(s => s.UniqueDeviceName.Equals(server.UniqueDeviceName))) == 0)
				{
					this.logger.LogMessage("ZPN==", "ServerAdded =", new object[] { server.UniqueDeviceName });
					// Finding the local server's name in a new server also switches IsService on.
					lock (this.Servers)
					{
						this.Servers.Add(server);
						if (server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
						{
							this.IsService = true;
						}
					}
					if (this.FindServerOn)
					{
						if (this.ServerSearchCnt == 0)
						{
							if (server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
							{
								server.IsAggregation = true;
								this.aggregation.StartAggregation(server);
							}
							else
							{
								this.aggregation.StartAggregation(server);
							}
						}
					}
					else if (this.ServerSearchCnt != 0)
					{
						this.aggregation.ClearServer(server, true);
						this.aggregation.StartAggregation(server);
					}
				}
				else if (this.ServerSearchCnt == 0 && server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
				{
					server.IsAggregation = true;
				}
				// The local server's name is passed to the content view whether or not it was new.
				if (server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
				{
					this.cvm.SetMyServerName(server.Name);
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("ServerAdded Exception : ", exception));
			}
		}

		/// <summary>
		/// Removes a server and its content, but only while online or when the window is closing. A
		/// network drop therefore does not empty the server list. Removing the local server also
		/// turns IsService off. The progress bar is hidden and the content view notified in every
		/// case.
		/// </summary>
		public void ServerRemoved(Server server)
		{
			if (this._WindowClosing || this.IsOnline)
			{
				lock (this._servers)
				{
					Server server1 = null;
					try
					{
						server1 = this._servers.First<Server>((Server r) => r.UniqueDeviceName.Equals(server.UniqueDeviceName));
					}
					catch
					{
					}
					if (server1 != null)
					{
						this.logger.LogMessage("ZPN==", "ServerRemoved =", new object[] { server.UniqueDeviceName, " /", server.Name });
						if (server1.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
						{
							this.IsService = false;
							this.RemoveServerItems(server1);
						}
						else
						{
							this.RemoveServerItems(server1);
						}
						lock (this.Servers)
						{
							this._servers.Remove(server1);
						}
					}
				}
			}
			this.ProgressBarShowControl(false);
			this.cvm.ServerItemChange();
		}

		/// <summary>
		/// Removes the server's items one at a time, starting again from the front after each
		/// removal. The loop normally ends when First finds no match and throws
		/// InvalidOperationException. The catch then writes its failure log even though every item
		/// was removed.
		/// </summary>
		private void RemoveServerItems(Server server)
		{
			LibraryContainer libraryContainer = null;
			try
			{
				this.logger.LogMessage("ZPN==", "RemoveServerItems SERVER NAME =", new object[] { server.Name });
				libraryContainer = this.Items.First<LibraryContainer>((LibraryContainer r) => r.UniqueDeviceName.Equals(server.UniqueDeviceName));
				while (libraryContainer != null)
				{
					this.RemoveItems(libraryContainer);
					this.Items.Remove(libraryContainer);
					libraryContainer = this.Items.First<LibraryContainer>((LibraryContainer r) => r.UniqueDeviceName.Equals(server.UniqueDeviceName));
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				this.logger.LogMessage("ZPN==", "RemoveServerItems fail [Etc] =", new object[] { exception.Message });
			}
		}

		/// <summary>
		/// Counts a finished server search and stores the current server list. The first completion
		/// wires up RefreshUITimer. A later one starts CreateLibraryXML on a background thread, but
		/// only if the previous aggregation finished and no runner is alive. If the search found no
		/// servers, the refresh state ends and the progress bar is hidden.
		/// </summary>
		public void ServerSearchComplete()
		{
			this.logger.LogMessage("", "ServerSearchComplete", new object[0]);
			try
			{
				this.FindServerOn = false;
				this.ServerSearchCnt++;
				if (this.ServerSearchCnt == 1)
				{
					this.RefreshUITimer.Tick += new EventHandler(this.RefreshUITimer_Tick);
					this.RefreshUITimer.Interval = new TimeSpan(0, 0, 1);
				}
				else if (this.IsServerAggregationCompleted && (this.createLibraryXmlRunner == null || !this.createLibraryXmlRunner.IsAlive))
				{
					this.logger.LogMessage("ZPN==", "[ServerSearchComplete_Start]", new object[] { "" });
					this.serverCount = 0;
					this.IsContentOverLapChecked = true;
					this.b_createLibraryXmlRunnerAbort = false;
					ThreadStart threadStart = new ThreadStart(this.CreateLibraryXML);
					this.createLibraryXmlRunner = new Thread(threadStart)
					{
						IsBackground = true
					};
					this.createLibraryXmlRunner.Start();
				}
				// The list is saved as three parallel arrays: index i holds the device name,
				// display name and address of the same server.
				string[] uniqueDeviceNames = new string[this.Servers.Count];
				string[] names = new string[this.Servers.Count];
				string[] ipAddresses = new string[this.Servers.Count];
				lock (this.Servers)
				{
					int num = 0;
					foreach (Server _server in this._servers)
					{
						uniqueDeviceNames[num] = _server.UniqueDeviceName;
						names[num] = _server.Name;
						ipAddresses[num] = _server.IPAddress.ToString();
						num++;
					}
				}
				UserSettings.Instance.saveDMSLIST(uniqueDeviceNames, names, ipAddresses);
			}
			catch
			{
			}
			finally
			{
				if (this.Servers.Count.Equals(0))
				{
					this.ServerRefresh = false;
					this.cvm.Progressbar.Visibility = Visibility.Hidden;
				}
			}
		}

		/// <summary>
		/// Sets the abort flag, aborts the runner thread and sets the event so nothing stays
		/// blocked on it. CreateLibraryXML calls this as its last step, so the runner then aborts
		/// itself: the abort exception is logged in this catch and raised again, ending the thread.
		/// </summary>
		public void CreateLibraryXmlRunnerAbort()
		{
			try
			{
				if (this.createLibraryXmlRunner != null && this.createLibraryXmlRunner.IsAlive)
				{
					this.b_createLibraryXmlRunnerAbort = true;
					this.createLibraryXmlRunner.Abort();
					this.isAggregationCompletedEvent.Set();
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("CreateLibraryXmlRunnerAbort", exception));
			}
		}

		/// <summary>
		/// Called when one server's aggregation finishes. The UI part is queued. It marks the
		/// server done, counts aggregated servers, and keeps the refresh state until all are done.
		/// It refreshes the view when the filter shows this server, and on the local server flags
		/// an empty library. Then it sweeps stale items, releases the runner and finishes the
		/// first-search bookkeeping.
		/// </summary>
		public void AggregationCompleted_Callback(Server server)
		{
			try
			{
				this.cvm.ContentViewWin.Dispatcher.BeginInvoke(new Action(() => {
					FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("AggregationCompleted_Callback : ", server.UniqueDeviceName));
					FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat("AggregationCompleted_Callback : ", server.Name));
					foreach (Server _server in this.Servers)
					{
						if (!(_server.UniqueDeviceName == server.UniqueDeviceName))
						{
							continue;
						}
						_server.IsAggregationCompleted = true;
						_server.IsAggregation = true;
						this.cvm.SetRefreshState();
						break;
					}
					int num = 0;
					foreach (Server _server1 in this.Servers)
					{
						if (!_server1.IsAggregation)
						{
							continue;
						}
						num++;
					}
					FileLogger.Instance.Log(LogLevel.VERBOSE, string.Concat(new object[] { "AggregationCompleted_Callback : ServerCount :  ", this.Servers.Count, "  CompletedCount : ", num.ToString() }));
					if (num == this.Servers.Count)
					{
						this.ServerRefresh = false;
					}
					else
					{
						this.ServerRefresh = true;
					}
					if ((this.cvm.ContentViewWin.cb_serverlists.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString().ToUpperInvariant() == "ALLCONTENT")
					{
						this.cvm.RefreshContentCollectionView();
					}
					else if ((this.cvm.ContentViewWin.cb_serverlists.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString().Contains(server.UniqueDeviceName))
					{
						this.cvm.RefreshContentCollectionView();
						if (server.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
						{
							if ((this.cvm.ContentCollectionView.Source as ObservableCollection<LibraryContainer>).Count == 0)
							{
								this.cvm.ContentViewWin.IsMyServerContentErrorMsg = true;
							}
							else
							{
								this.cvm.ContentViewWin.IsMyServerContentErrorMsg = false;
							}
						}
					}
				}), new object[0]);
				// Only on searches after the first: this server's items still marked invalid were
				// not reported again and are removed, and the rest are reset to invalid for the
				// next round. Example: 10 items, 8 re-reported; 2 are removed and 8 are reset.
				if (this.ServerSearchCnt > 1)
				{
					try
					{
						List<LibraryContainer> libraryContainers = new List<LibraryContainer>();
						foreach (LibraryContainer item in 
							from item in this.Items
							where item.UniqueDeviceName.Equals(server.UniqueDeviceName)
							select item)
						{
							if (!item.Valid)
							{
								libraryContainers.Add(item);
							}
							else
							{
								item.Valid = false;
							}
						}
						foreach (LibraryContainer libraryContainer in libraryContainers)
						{
							try
							{
								FileLogger.Instance.Log(LogLevel.ERROR, "ZRW==[Content Valid == False(Item Remove)]->" + libraryContainer.Title);
								this.Items.Remove(libraryContainer);
								this.RemoveItems(libraryContainer);
							}
							catch
							{
								// A removal that fails on this thread is retried on the UI thread,
								// where Items and the bound lists belong.
								this.cvm.ContentViewWin.Dispatcher.BeginInvoke(new Action(() => {
									this.Items.Remove(libraryContainer);
									this.RemoveItems(libraryContainer);
								}), new object[0]);
							}
						}
						this.RefreshUITimer.Start();
					}
					catch (Exception exception1)
					{
						Exception exception = exception1;
						FileLogger.Instance.Log(LogLevel.ERROR, "AggregationCompleted_Callback Exception : " + exception.ToString());
					}
				}
				// Only the first-search path, which has no runner, counts completions here; the
				// runner advances serverCount itself.
				if (this.createLibraryXmlRunner == null)
				{
					this.serverCount++;
				}
				FileLogger.Instance.Log(LogLevel.ERROR, "ZPN==DMS->" + server.Name);
				FileLogger.Instance.Log(LogLevel.ERROR, "ZPN==[item count after aggregation]->" + this.Items.Count.ToString());
				FileLogger.Instance.Log(LogLevel.ERROR, "ZPN==[movie item count after aggregation]->" + this.ContentMovieItems.Count.ToString());
				FileLogger.Instance.Log(LogLevel.ERROR, "ZPN==[photo item count after aggregation]->" + this.ContentPhotoItems.Count.ToString());
				FileLogger.Instance.Log(LogLevel.ERROR, "ZPN==[music item count after aggregation]->" + this.ContentMusicItems.Count.ToString());
				// Releases CreateLibraryXML's WaitOne so it moves on to the next server.
				this.isAggregationCompletedEvent.Set();
				// When the first search has seen every server complete, the refresh ends. Items
				// are reset to invalid, ready for the next search. The "no content" message is
				// shown if the view holds no files and the loading canvas is not visible.
				if (this.serverCount >= this.Servers.Count && this.createLibraryXmlRunner == null)
				{
					this.IsServerAggregationCompleted = true;
					this.ProgressBarShowControl(false);
					this.serverCount = 0;
					this.IsContentOverLapChecked = true;
					if (this.createLibraryXmlRunner != null && this.createLibraryXmlRunner.IsAlive)
					{
						this.CreateLibraryXmlRunnerAbort();
					}
					foreach (LibraryContainer libraryContainer1 in this.Items)
					{
						libraryContainer1.Valid = false;
					}
					this.ServerRefresh = false;
					this.cvm.ContentViewWin.Dispatcher.BeginInvoke(new Action(() => {
						if (this.cvm.ContentInfo.NumberOfCount_Files == 0 && this.cvm.ContentViewWin.ContentsLoadCanvas.Visibility != Visibility.Visible)
						{
							this.cvm.ContentViewWin.IsShowContentCountErrorMsg = true;
							return;
						}
						this.cvm.ContentViewWin.IsShowContentCountErrorMsg = false;
					}), new object[0]);
				}
			}
			catch (Exception exception3)
			{
				this.logger.LogMessage("ZRW", "AggregationCompleted_Callback Exception =", new object[] { exception3 });
			}
		}

		/// <summary>
		/// Runs on the runner thread. It takes a snapshot of Servers and aggregates the valid ones
		/// one at a time, clearing each server's cache first and waiting on the event until
		/// AggregationCompleted_Callback sets it. Servers failing IsValid are skipped. It then
		/// removes invalid servers with their content, rechecks counts, hides the progress bar,
		/// ends the refresh and aborts itself.
		/// </summary>
		private void CreateLibraryXML()
		{
			try
			{
				Server[] serverArr = new Server[this.Servers.Count];
				if (this.serverCount == 0)
				{
					lock (this.Servers)
					{
						for (short i = 0; i < this.Servers.Count; i = (short)(i + 1))
						{
							serverArr[i] = this.Servers[i];
						}
					}
				}
				int num = -1;
				while (this.serverCount < serverArr.Length)
				{
					// An abort request returns at once and skips the clean-up below; going offline
					// breaks out and still runs it.
					if (this.b_createLibraryXmlRunnerAbort)
					{
						this.isAggregationCompletedEvent.Set();
						return;
					}
					if (!this.IsOnline)
					{
						this.isAggregationCompletedEvent.Set();
						break;
					}
					else if (num != this.serverCount)
					{
						try
						{
							num = this.serverCount;
							if (this.serverCount >= serverArr.Length)
							{
								this.isAggregationCompletedEvent.Set();
								break;
							}
							else
							{
								Server item = serverArr[this.serverCount];
								try
								{
									if (!item.IsValid())
									{
										this.serverCount++;
									}
									else
									{
										this.aggregation.ClearServer(item, true);
										this.logger.LogMessage("ZPN==", "[ServerAggregationName]==", new object[] { item.Name });
										this.logger.LogMessage("ZPN==", "[ServerAggregationCnt]==", new object[] { this.serverCount.ToString() });
										// The event is reset before starting, so a completion
										// signal left over from an earlier server does not release
										// the wait early.
										this.isAggregationCompletedEvent.Reset();
										this.aggregation.StartAggregation(item);
										this.isAggregationCompletedEvent.WaitOne();
										this.serverCount++;
									}
								}
								catch (Exception exception1)
								{
									Exception exception = exception1;
									// A server whose aggregation throws is counted as done so the
									// loop moves on.
									this.serverCount++;
									FileLogger.Instance.Log(LogLevel.VERBOSE, "DMC CreateLiblraryXML:: StartThread : ", exception);
								}
							}
						}
						catch (Exception exception3)
						{
							Exception exception2 = exception3;
							FileLogger.Instance.Log(LogLevel.VERBOSE, "DMC CreateLiblraryXML:: StartThread : ", exception2);
						}
					}
				}
				this.IsContentOverLapChecked = true;
				this.serverCount = 0;
				List<Server> servers = new List<Server>();
				lock (this.Servers)
				{
					foreach (Server _server in this.Servers)
					{
						if (_server.IsValid())
						{
							continue;
						}
						servers.Add(_server);
					}
				}
				foreach (Server server in servers)
				{
					try
					{
						if (this.Items.First<LibraryContainer>((LibraryContainer r) => r.UniqueDeviceName.Equals(server.UniqueDeviceName)) != null)
						{
							MainViewModel.DelegateRemoveServerContentItems delegateRemoveServerContentItem = null;
							delegateRemoveServerContentItem = (MainViewModel.DelegateRemoveServerContentItems)Delegate.Combine(delegateRemoveServerContentItem, new MainViewModel.DelegateRemoveServerContentItems(this.RemoveServerContentItems));
							// Removal of a server's content is run synchronously on the UI thread,
							// because it changes Items and the bound per-type lists.
							this._mainView.Dispatcher.Invoke(DispatcherPriority.Normal, delegateRemoveServerContentItem, server);
						}
						FileLogger.Instance.Log(LogLevel.DBG, "CreateLibraryXml RemoveServer : {0}", new object[] { server.UniqueDeviceName });
						server.ServerManager.ServerRemove(server.UniqueDeviceName);
					}
					catch
					{
					}
				}
				this.ContentCheck = null;
				this.ContentCheck = (MainViewModel.DelegateZeroCountParameter)Delegate.Combine(this.ContentCheck, new MainViewModel.DelegateZeroCountParameter(this.ContentItemsCountChecked));
				this._mainView.Dispatcher.Invoke(DispatcherPriority.Normal, this.ContentCheck);
				this.delegateProgressbarHidden = null;
				this.delegateProgressbarHidden = (MainViewModel.DelegateZeroCountParameter)Delegate.Combine(this.delegateProgressbarHidden, new MainViewModel.DelegateZeroCountParameter(this.ProgressbarHidden));
				this._mainView.Dispatcher.Invoke(DispatcherPriority.Normal, this.delegateProgressbarHidden);
				this.RefreshUITimer.Start();
				this.RefreshUITimer.Start();
				this.StartFindServerCompleted = true;
				this.ServerRefresh = false;
				this.logger.LogMessage("ZPN==", "[ServerSearchComplete_End]", new object[] { "" });
				Debug.Write("<<<<<<<<<<<<<<<<<<<ServerSearchComplete_End>>>>>>>>>>>>>>>>>>>>>>>>");
				this.CreateLibraryXmlRunnerAbort();
			}
			catch (Exception exception5)
			{
				Exception exception4 = exception5;
				FileLogger.Instance.Log(LogLevel.VERBOSE, "DMC CreateLiblraryXML : ", exception4);
			}
		}

		private void ProgressbarHidden()
		{
			Control control = new Control()
			{
				MinWidth = 0
			};
			this.cvm.Progressbar.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Passes straight through to the content model's current item list.
		/// </summary>
		public ObservableCollection<LibraryContainer> ContentCollectionView
		{
			get
			{
				return this.cvm.CurrentViewItems;
			}
			set
			{
				this.cvm.CurrentViewItems = value;
			}
		}

		/// <summary>
		/// When the per-type list for the current type and the list view disagree in count, the
		/// view is rebound first to an empty collection and then back to the list, forcing a full
		/// rebuild. On the UI thread this runs at once; from any other thread it is queued.
		/// </summary>
		public void ContentItemsCountChecked()
		{
			if (Thread.CurrentThread == this.cvm.ContentViewWin.Dispatcher.Thread)
			{
				if (this.CurrentContentType == ContentType.Movie && this.ContentMovieItems.Count != this.cvm.ContentViewWin.lvContentsArea.Items.Count)
				{
					this.cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
					this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
					this.cvm.ChangeContentCollectionView(this.ContentMovieItems);
					this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
				}
				if (this.CurrentContentType == ContentType.Photo && this.ContentPhotoItems.Count != this.cvm.ContentViewWin.lvContentsArea.Items.Count)
				{
					this.cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
					this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
					this.cvm.ChangeContentCollectionView(this.ContentPhotoItems);
					this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
				}
				if (this.CurrentContentType == ContentType.Music && this.ContentMusicItems.Count != this.cvm.ContentViewWin.lvContentsArea.Items.Count)
				{
					this.cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
					this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
					this.cvm.ChangeContentCollectionView(this.ContentMusicItems);
					this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
					return;
				}
			}
			else
			{
				this.cvm.ContentViewWin.Dispatcher.BeginInvoke(new Action(() => {
					if (this.CurrentContentType == ContentType.Movie && this.ContentMovieItems.Count != this.cvm.ContentViewWin.lvContentsArea.Items.Count)
					{
						this.cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
						this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
						this.cvm.ChangeContentCollectionView(this.ContentMovieItems);
						this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
					}
					if (this.CurrentContentType == ContentType.Photo && this.ContentPhotoItems.Count != this.cvm.ContentViewWin.lvContentsArea.Items.Count)
					{
						this.cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
						this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
						this.cvm.ChangeContentCollectionView(this.ContentPhotoItems);
						this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
					}
					if (this.CurrentContentType == ContentType.Music && this.ContentMusicItems.Count != this.cvm.ContentViewWin.lvContentsArea.Items.Count)
					{
						this.cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
						this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
						this.cvm.ChangeContentCollectionView(this.ContentMusicItems);
						this.cvm.ContentViewWin.lvContentsArea.Items.Refresh();
					}
				}), new object[0]);
			}
		}

		/// <summary>
		/// Hides the progress bar, stops the timer and re-applies the combo selection so the list
		/// shows newly added items. Offline, nothing happens and the timer keeps running. Errors
		/// are swallowed.
		/// </summary>
		private void RefreshUITimer_Tick(object sender, EventArgs e)
		{
			try
			{
				if (this.IsOnline)
				{
					this.ProgressBarShowControl(false);
					this.RefreshUITimer.Stop();
					if (this.cvm.ComboboxSelectedItem != null)
					{
						this.cvm.ComboboxSelectedItem = this.cvm.ComboboxSelectedItem;
						this.cvm.ComboboxSelectedItem.UpdateLayout();
						System.Windows.Forms.Application.DoEvents();
						this.cvm.ComboboxSelectedItem = this.cvm.ComboboxSelectedItem;
						this.cvm.ComboboxSelectedItem.UpdateLayout();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Handles each item the aggregation produces; removal events carry no NewItem and are
		/// ignored. An item that matches an existing one (same Id, device name containing the new
		/// one's) refreshes its thumbnail, resources and Valid mark and is not added again. Items
		/// without a match are added to Items and to their per-type list on the UI thread.
		/// </summary>
		private void collection_ItemChanged(object sender, LibraryAggregationEventArgs e)
		{
			if (e.NewItem != null)
			{
				if (this.IsContentOverLapChecked)
				{
					try
					{
						LibraryContainer libraryContainer = null;
						foreach (LibraryContainer item in 
							from item in this.Items
							where item.UniqueDeviceName.Contains(e.NewItem.UniqueDeviceName) && item.Id.Equals(e.NewItem.Id)
							select item)
						{
							try
							{
								Thumbnail.DownloadThumbnail(item, true);
							}
							catch (Exception exception1)
							{
								FileLogger.Instance.Log(LogLevel.VERBOSE, exception1);
							}
							// The resource list is replaced only when the counts differ, so an
							// unchanged item keeps its existing resources.
							if (e.NewItem.ResourceItems.Count != item.ResourceItems.Count)
							{
								item.ResourceItems = e.NewItem.ResourceItems;
							}
							libraryContainer = item;
							item.Valid = true;
							libraryContainer.Valid = true;
						}
						if (libraryContainer != null && libraryContainer.Valid)
						{
							// Local-server items also take the new item's properties and are
							// flagged not loaded, so they are loaded again.
							if (DMSSQLControl.Instance.GetUUID() != "" && e.NewItem.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
							{
								libraryContainer.PropertyRefresh(e.NewItem);
								libraryContainer.Valid = true;
								libraryContainer.Loaded = false;
							}
							return;
						}
					}
					catch
					{
					}
				}
				else if (DMSSQLControl.Instance.GetUUID() != "" && e.NewItem.UniqueDeviceName.Contains(DMSSQLControl.Instance.GetUUID()))
				{
					try
					{
						LibraryContainer libraryContainer1 = null;
						foreach (LibraryContainer libraryContainer2 in 
							from item in this.Items
							where item.UniqueDeviceName.Contains(e.NewItem.UniqueDeviceName) && item.Id.Equals(e.NewItem.Id)
							select item)
						{
							try
							{
								Thumbnail.DownloadThumbnail(libraryContainer2, true);
							}
							catch (Exception exception3)
							{
								FileLogger.Instance.Log(LogLevel.VERBOSE, exception3);
							}
							if (e.NewItem.ResourceItems.Count != libraryContainer2.ResourceItems.Count)
							{
								libraryContainer2.ResourceItems = e.NewItem.ResourceItems;
							}
							libraryContainer1 = libraryContainer2;
							libraryContainer2.Valid = true;
							libraryContainer1.Valid = true;
						}
						if (libraryContainer1 != null && libraryContainer1.Valid)
						{
							if (libraryContainer1.Date == "")
							{
								libraryContainer1.PropertyRefresh(e.NewItem);
								libraryContainer1.Valid = true;
								libraryContainer1.Loaded = false;
							}
							return;
						}
					}
					catch
					{
					}
				}
				System.Windows.Forms.Application.DoEvents();
				LibraryContainer newItem = e.NewItem;
				// The item is marked valid before adding, so the sweep in
				// AggregationCompleted_Callback keeps it.
				newItem.Valid = true;
				// Invoke is synchronous, so the item has been added by the time this handler
				// returns. The adding runs on the UI thread, where the Items.CollectionChanged
				// handler touches the view.
				Application.Current.Dispatcher.Invoke(new Action(() => {
					// On the first search the item is added if it is not yet present. On later
					// searches it is first looked up by exact Id and device name, and only an item
					// not found there gets its thumbnail and is added.
					if (this.ServerSearchCnt <= 1)
					{
						try
						{
							Thumbnail.DownloadThumbnail(newItem, false);
						}
						catch (Exception exception1)
						{
							FileLogger.Instance.Log(LogLevel.VERBOSE, exception1);
						}
						lock (this.Items)
						{
							// The presence check is repeated under the lock, because another event
							// may have added the same item since the earlier lookup.
							if (this.Items.Where((LibraryContainer item) => item.UniqueDeviceName.Contains(e.NewItem.UniqueDeviceName) && item.Id.Equals(e.NewItem.Id)).Count<LibraryContainer>() == 0)
							{
								this.Items.Add(newItem);
								this.DistributeItems(newItem);
							}
						}
						this.ProgressBarShowControl(false);
					}
					else
					{
						LibraryContainer libraryContainer2 = null;
						try
						{
							lock (this.Items)
							{
								libraryContainer2 = 
									(from r in this.Items
									where (r.Id.Equals(newItem.Id) && r.UniqueDeviceName.Equals(newItem.UniqueDeviceName))
									select r).First<LibraryContainer>();
							}
						}
						catch
						{
						}
						if (libraryContainer2 == null)
						{
							try
							{
								Thumbnail.DownloadThumbnail(newItem, true);
							}
							catch (Exception exception3)
							{
								FileLogger.Instance.Log(LogLevel.VERBOSE, exception3);
							}
							lock (this.Items)
							{
								if (this.Items.Where((LibraryContainer item) => item.UniqueDeviceName.Contains(e.NewItem.UniqueDeviceName) && item.Id.Equals(e.NewItem.Id)).Count<LibraryContainer>() == 0)
								{
									this.Items.Add(newItem);
									this.DistributeItems(newItem);
								}
							}
							this.ProgressBarShowControl(false);
						}
					}
					if (this.cvm.ContentViewWin.lvContentsArea.Items.Count == 0)
					{
						this.cvm.ContentViewWin.ContentNotfoundMsg();
					}
				}), new object[0]);
			}
		}

		/// <summary>
		/// Sets the loading canvas visibility on the canvas's own dispatcher. Calls from other
		/// threads are queued and return before the change is applied.
		/// </summary>
		private void ProgressBarShowControl(bool visible)
		{
			if (Thread.CurrentThread != this.cvm.Progressbar.Dispatcher.Thread)
			{
				this.cvm.Progressbar.Dispatcher.BeginInvoke(new Action(() => {
					if (!visible)
					{
						this.cvm.Progressbar.Visibility = Visibility.Hidden;
						return;
					}
					this.cvm.Progressbar.Visibility = Visibility.Visible;
				}), new object[0]);
			}
			else if (!visible)
			{
				this.cvm.Progressbar.Visibility = Visibility.Hidden;
			}
			else
			{
				this.cvm.Progressbar.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Adds an item to exactly one per-type list, tested in the order video, photo, music; an
		/// item with none of these flags is not added. Photos get a Duration equal to the
		/// slide-show timeout, for example 5 seconds giving "0:00:05", so photo rows show how long
		/// each slide stays up.
		/// </summary>
		private void DistributeItems(LibraryContainer libraryContainer)
		{
			try
			{
				if (libraryContainer.IsVideoItem)
				{
					ObservableCollection<LibraryContainer> contentMovieItems = this.ContentMovieItems;
					bool flag = false;
					try
					{
						Monitor.Enter(contentMovieItems, ref flag);
						this.ContentMovieItems.Add(libraryContainer);
					}
					finally
					{
						if (flag)
						{
							Monitor.Exit(contentMovieItems);
						}
					}
				}
				else if (libraryContainer.IsPhotoItem)
				{
					libraryContainer.Duration = TimeSpan.FromSeconds(UserSettings.Instance.SlideShowTimeout).ToString("h\\:mm\\:ss");
					ObservableCollection<LibraryContainer> contentPhotoItems = this.ContentPhotoItems;
					bool flag1 = false;
					try
					{
						Monitor.Enter(contentPhotoItems, ref flag1);
						this.ContentPhotoItems.Add(libraryContainer);
					}
					finally
					{
						if (flag1)
						{
							Monitor.Exit(contentPhotoItems);
						}
					}
				}
				else if (libraryContainer.IsMusicItem)
				{
					ObservableCollection<LibraryContainer> contentMusicItems = this.ContentMusicItems;
					bool flag2 = false;
					try
					{
						Monitor.Enter(contentMusicItems, ref flag2);
						this.ContentMusicItems.Add(libraryContainer);
					}
					finally
					{
						if (flag2)
						{
							Monitor.Exit(contentMusicItems);
						}
					}
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				FileLogger.Instance.Log(LogLevel.VERBOSE, "DistributeItems Exception : " + exception.ToString());
			}
		}

		/// <summary>
		/// Removes an item from the per-type list it was added to, testing the flags in the same
		/// order as DistributeItems. Off the UI thread the removal is run synchronously through the
		/// window's dispatcher. Failures are logged with the item's title.
		/// </summary>
		public void RemoveItems(LibraryContainer libraryContainer)
		{
			try
			{
				this.ItemRemove = null;
				if (libraryContainer.IsVideoItem)
				{
					if (this._mainView.Dispatcher.Thread != Thread.CurrentThread)
					{
						this.ItemRemove = (MainViewModel.ContentItemsRemove)Delegate.Combine(this.ItemRemove, new MainViewModel.ContentItemsRemove(this.ContentMovieItemsRemove));
						this._mainView.Dispatcher.Invoke(DispatcherPriority.Normal, this.ItemRemove, libraryContainer);
					}
					else
					{
						this.ContentMovieItemsRemove(libraryContainer);
					}
				}
				else if (libraryContainer.IsPhotoItem)
				{
					if (this._mainView.Dispatcher.Thread != Thread.CurrentThread)
					{
						this.ItemRemove = (MainViewModel.ContentItemsRemove)Delegate.Combine(this.ItemRemove, new MainViewModel.ContentItemsRemove(this.ContentPhotoItemsRemove));
						this._mainView.Dispatcher.Invoke(DispatcherPriority.Normal, this.ItemRemove, libraryContainer);
					}
					else
					{
						this.ContentPhotoItemsRemove(libraryContainer);
					}
				}
				else if (libraryContainer.IsMusicItem)
				{
					if (this._mainView.Dispatcher.Thread != Thread.CurrentThread)
					{
						this.ItemRemove = (MainViewModel.ContentItemsRemove)Delegate.Combine(this.ItemRemove, new MainViewModel.ContentItemsRemove(this.ContentMusicItemsRemove));
						this._mainView.Dispatcher.Invoke(DispatcherPriority.Normal, this.ItemRemove, libraryContainer);
					}
					else
					{
						this.ContentMusicItemsRemove(libraryContainer);
					}
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				this.logger.LogMessage("ZPN==", "RemoveItems failed =", new object[] { libraryContainer.Title });
				this.logger.LogMessage("ZPN==", "RemoveItems failed ex =", new object[] { exception.Message });
			}
		}

		/// <summary>
		/// These three helpers remove under a lock on their list and ignore a null item.
		/// </summary>
		private void ContentMovieItemsRemove(LibraryContainer lib)
		{
			if (lib != null)
			{
				lock (this.ContentMovieItems)
				{
					this.ContentMovieItems.Remove(lib);
				}
			}
		}

		private void ContentPhotoItemsRemove(LibraryContainer lib)
		{
			if (lib != null)
			{
				lock (this.ContentPhotoItems)
				{
					this.ContentPhotoItems.Remove(lib);
				}
			}
		}

		private void ContentMusicItemsRemove(LibraryContainer lib)
		{
			if (lib != null)
			{
				lock (this.ContentMusicItems)
				{
					this.ContentMusicItems.Remove(lib);
				}
			}
		}

		/// <summary>
		/// Rebinds the content view to the list for the given type. The view first gets an empty
		/// collection, then the type's view style, then the real list, so the style change is not
		/// applied against the old items. Count notifications are held back during the swap and
		/// recounted once at the end. Removing the handler before adding it prevents it being
		/// attached twice.
		/// </summary>
		public void AttachToCollectionView(ContentType currentContentType)
		{
			ObservableCollection<LibraryContainer> objs;
			bool flag;
			this.isContentCountChangedEvent = false;
			lock (this.cvm.ContentCollectionView)
			{
				// If another attach is flagged in progress, the flag is cleared and this call
				// waits one second before taking over.
				if (this.isRefreshContetList)
				{
					this.isRefreshContetList = false;
					Thread.Sleep(1000);
				}
				this.isRefreshContetList = true;
				if (currentContentType == ContentType.Movie)
				{
					objs = this.ContentMovieItems;
					flag = false;
					try
					{
						Monitor.Enter(objs, ref flag);
						this.cvm.DefaultContentCountChange(this.ContentMovieItems);
						this.cvm.DefaultContentServerChange(this.ContentMovieItems);
						this.cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
						this.cvm.ChangeView(this.GetViewType(currentContentType), false);
						this.cvm.ChangeContentCollectionView(this.ContentMovieItems);
					}
					finally
					{
						if (flag)
						{
							Monitor.Exit(objs);
						}
					}
					Debug.WriteLine(string.Concat("MovieItemsCount = ", this.ContentMovieItems.Count.ToString()));
					FileLogger.Instance.Log(LogLevel.ERROR, string.Concat("ZRW TEST LOG ::: MovieItemsCount = ", this.ContentMovieItems.Count.ToString()));
				}
				else if (currentContentType == ContentType.Photo)
				{
					objs = this.ContentPhotoItems;
					flag = false;
					try
					{
						Monitor.Enter(objs, ref flag);
						this.cvm.DefaultContentCountChange(this.ContentPhotoItems);
						this.cvm.DefaultContentServerChange(this.ContentPhotoItems);
						this.cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
						this.cvm.ChangeView(this.GetViewType(currentContentType), false);
						this.cvm.ChangeContentCollectionView(this.ContentPhotoItems);
					}
					finally
					{
						if (flag)
						{
							Monitor.Exit(objs);
						}
					}
					Debug.WriteLine(string.Concat("PhotoItemsCount = ", this.ContentPhotoItems.Count.ToString()));
					FileLogger.Instance.Log(LogLevel.ERROR, string.Concat("ZRW TEST LOG ::: PhotoItemsCount = ", this.ContentPhotoItems.Count.ToString()));
				}
				else if (currentContentType == ContentType.Music)
				{
					objs = this.ContentMusicItems;
					flag = false;
					try
					{
						Monitor.Enter(objs, ref flag);
						this.cvm.DefaultContentCountChange(this.ContentMusicItems);
						this.cvm.DefaultContentServerChange(this.ContentMusicItems);
						this.cvm.ChangeContentCollectionView(new ObservableCollection<LibraryContainer>());
						this.cvm.ChangeView(this.GetViewType(currentContentType), false);
						this.cvm.ChangeContentCollectionView(this.ContentMusicItems);
					}
					finally
					{
						if (flag)
						{
							Monitor.Exit(objs);
						}
					}
					Debug.WriteLine(string.Concat("MusicItemsCount = ", this.ContentMusicItems.Count.ToString()));
					FileLogger.Instance.Log(LogLevel.ERROR, string.Concat("ZRW TEST LOG ::: MusicItemsCount = ", this.ContentMusicItems.Count.ToString()));
				}
				this.cvm.ContentCollectionView.View.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.View_CollectionChanged);
				this.cvm.ContentCollectionView.View.CollectionChanged += new NotifyCollectionChangedEventHandler(this.View_CollectionChanged);
				this.isContentCountChangedEvent = true;
				this.isRefreshContetList = false;
				this.cvm.ServerItemChange();
				this.cvm.ContentCountChange();
				this.cvm.ServerCountChange();
			}
		}

		/// <summary>
		/// A lighter version of AttachToCollectionView, used while the content view is first set
		/// up. It binds the type's list without switching the view style or recounting. Whatever
		/// happens, the finally block resets the default server and count displays from an empty
		/// collection.
		/// </summary>
		public void AttachToCollectionView2(ContentType currentContentType)
		{
			ObservableCollection<LibraryContainer> observableCollection = new ObservableCollection<LibraryContainer>();
			ObservableCollection<LibraryContainer> contentMovieItems;
			bool flag;
			try
			{
				if (this.isRefreshContetList)
				{
					this.isRefreshContetList = false;
					Thread.Sleep(1000);
				}
				this.isRefreshContetList = true;
				this.isContentCountChangedEvent = false;
				if (currentContentType == ContentType.Movie)
				{
					contentMovieItems = this.ContentMovieItems;
					flag = false;
					try
					{
						Monitor.Enter(contentMovieItems, ref flag);
						this.cvm.ChangeContentCollectionView(this.ContentMovieItems);
					}
					finally
					{
						if (flag)
						{
							Monitor.Exit(contentMovieItems);
						}
					}
					Debug.WriteLine(string.Concat("MovieItemsCount = ", this.ContentMovieItems.Count.ToString()));
					FileLogger.Instance.Log(LogLevel.ERROR, string.Concat("ZRW TEST LOG ::: MovieItemsCount = ", this.ContentMovieItems.Count.ToString()));
				}
				else if (currentContentType == ContentType.Photo)
				{
					contentMovieItems = this.ContentPhotoItems;
					flag = false;
					try
					{
						Monitor.Enter(contentMovieItems, ref flag);
						this.cvm.ChangeContentCollectionView(this.ContentPhotoItems);
					}
					finally
					{
						if (flag)
						{
							Monitor.Exit(contentMovieItems);
						}
					}
					Debug.WriteLine(string.Concat("PhotoItemsCount = ", this.ContentPhotoItems.Count.ToString()));
					FileLogger.Instance.Log(LogLevel.ERROR, string.Concat("ZRW TEST LOG ::: PhotoItemsCount = ", this.ContentPhotoItems.Count.ToString()));
				}
				else if (currentContentType == ContentType.Music)
				{
					contentMovieItems = this.ContentMusicItems;
					flag = false;
					try
					{
						Monitor.Enter(contentMovieItems, ref flag);
						if (this.cvm.CurrentViewType != ViewType.Album)
						{
							this.cvm.ChangeContentCollectionView(this.ContentMusicItems);
						}
						else
						{
							this.cvm.ChangeContentCollectionView(this.ContentMusicItems);
						}
					}
					finally
					{
						if (flag)
						{
							Monitor.Exit(contentMovieItems);
						}
					}
					Debug.WriteLine(string.Concat("MusicItemsCount = ", this.ContentMusicItems.Count.ToString()));
					FileLogger.Instance.Log(LogLevel.ERROR, string.Concat("ZRW TEST LOG ::: MusicItemsCount = ", this.ContentMusicItems.Count.ToString()));
				}
				this.cvm.ContentCollectionView.View.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.View_CollectionChanged);
				this.cvm.ContentCollectionView.View.CollectionChanged += new NotifyCollectionChangedEventHandler(this.View_CollectionChanged);
				this.isContentCountChangedEvent = true;
				this.isRefreshContetList = false;
			}
			catch
			{
			}
			finally
			{
				this.cvm.DefaultContentServerChange(observableCollection);
				this.cvm.DefaultContentCountChange(observableCollection);
			}
		}

		/// <summary>
		/// True when the server filter is "ALLCONTENT" (compared case-insensitively), or when the
		/// filter's tag equals the item's server device name exactly. This is stricter than the
		/// substring matches used elsewhere.
		/// </summary>
		private bool SelectServerItem(LibraryContainer item)
		{
			if ((this.cvm.ContentViewWin.cb_serverlists.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString().ToUpperInvariant() != "ALLCONTENT")
			{
				if ((this.cvm.ContentViewWin.cb_serverlists.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString() == item.Server.UniqueDeviceName)
				{
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Recounts items and servers for the view while count notifications are enabled;
		/// AttachToCollectionView turns them off during a swap.
		/// </summary>
		private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (this.isContentCountChangedEvent)
			{
				this.cvm.ServerItemChange();
				this.cvm.ContentCountChange();
				this.cvm.ServerCountChange();
			}
		}

		public void SetError(Exception e)
		{
			FileLogger.Instance.Log(LogLevel.VERBOSE, e);
		}

		/// <summary>
		/// Shows an error for a playback error code by replacing InformationErrorViewModel with a
		/// new instance, which raises the change notification. Each known code picks its own
		/// resource text; any other code keeps the generic text.
		/// </summary>
		public void SetError(StandardError eCode)
		{
			string errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Generic"];
			switch (eCode)
			{
				case StandardError.SE_PLAY:
				{
					errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Play"];
					break;
				}
				case StandardError.SE_PAUSE:
				{
					errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Pause"];
					break;
				}
				case StandardError.SE_STOP:
				{
					errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Stop"];
					break;
				}
				case StandardError.SE_SEEK:
				{
					errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Seek"];
					break;
				}
				case StandardError.SE_SETVOLUME:
				{
					errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Volume"];
					break;
				}
				case StandardError.SE_INVALID_FORMAT:
				{
					errorMessage = (string)ResourceDictionaryUtil.Resources["ErrorText_Format"];
					break;
				}
			}
			this.InformationErrorViewModel = new InformationErrorViewModel(errorMessage);
		}

		public void PlaySound(Stream path)
		{
			try
			{
			}
			catch
			{
			}
		}

		public void PlaySound(string path)
		{
			try
			{
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns the view style remembered for a content type; types other than Movie, Photo and
		/// Music get Tile.
		/// </summary>
		private ViewType GetViewType(ContentType type)
		{
			Evravel.ViewUtils.OptionProperties instance = Evravel.ViewUtils.OptionProperties.Instance;
			if (type == ContentType.Movie)
			{
				return this.MovieViewType;
			}
			if (type == ContentType.Photo)
			{
				return this.PhotoViewType;
			}
			if (type == ContentType.Music)
			{
				return this.MusicViewType;
			}
			return ViewType.Tile;
		}

		/// <summary>
		/// Records the content model's current view style for the active type, in memory only.
		/// SaveConditionProperties writes the three styles to the options, so it must run after
		/// this for the latest style to be saved.
		/// </summary>
		public void SaveViewType()
		{
			Evravel.ViewUtils.OptionProperties instance = Evravel.ViewUtils.OptionProperties.Instance;
			if (this.CurrentContentType == ContentType.Movie)
			{
				this.MovieViewType = this.cvm.CurrentViewType;
				return;
			}
			if (this.CurrentContentType == ContentType.Photo)
			{
				this.PhotoViewType = this.cvm.CurrentViewType;
				return;
			}
			if (this.CurrentContentType == ContentType.Music)
			{
				this.MusicViewType = this.cvm.CurrentViewType;
			}
		}

		public void SaveConditionProperties()
		{
			Evravel.ViewUtils.OptionProperties.Instance.MovieViewType = this.MovieViewType;
			Evravel.ViewUtils.OptionProperties.Instance.PhotoViewType = this.PhotoViewType;
			Evravel.ViewUtils.OptionProperties.Instance.MusicViewType = this.MusicViewType;
		}

		/// <summary>
		/// Asks each renderer's play control to stop. An exception from one item ends the loop for
		/// the rest; it is swallowed.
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

		public MainView mainView
		{
			get
			{
				return this._mainView;
			}
		}

		public void DragShadowEnable()
		{
			try
			{
				DropShadowEffect dropShadowEffect = new DropShadowEffect();
				System.Windows.Media.Color color = default(System.Windows.Media.Color);
				if (this.CurrentContentType == ContentType.Movie)
				{
					color = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF7AC524");
				}
				else if (this.CurrentContentType == ContentType.Music)
				{
					color = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFEE7F80");
				}
				else if (this.CurrentContentType == ContentType.Photo)
				{
					color = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFFA9E02");
				}
				dropShadowEffect.Color = color;
				dropShadowEffect.BlurRadius = 15;
				dropShadowEffect.Direction = 315;
				dropShadowEffect.Opacity = 1;
				dropShadowEffect.ShadowDepth = -1;
			}
			catch
			{
			}
		}

		public void DragShadowDisable()
		{
			try
			{
			}
			catch
			{
			}
		}

		public void DmrPlayListItemSelectAll()
		{
			try
			{
				this.dmrvm._dmrView.PlayListItemSelectAll();
			}
			catch
			{
			}
		}

		public void PlayListItemSelectAllCh()
		{
			try
			{
				this.dmrvm._dmrView.PlayListItemSelectAllCh();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Queues the content view's selected items on the mini controller for the given renderer.
		/// The hit result is cleared first and the selection after. Errors are swallowed.
		/// </summary>
		public void SetMiniControllerStart(DMRItem dmrItem)
		{
			try
			{
				this.cvm.ContentViewWin.HitResult2 = null;
				MiniControllerPlayLists.Instance.AddToMiniController(dmrItem.Renderer.UniqueDeviceName, this.cvm.ContentViewWin.GetSelectedItems());
				this.cvm.ContentViewWin.ListViewSelectedItemClear();
			}
			catch (Exception)
			{
			}
		}

		public void ContentListSelectedItemClear()
		{
			this.cvm.ContentViewWin.ListViewSelectedItemClear();
		}

		/// <summary>
		/// Writes Items, the three per-type lists and the displayed source to separate XML files in
		/// the user application directory, for inspection.
		/// </summary>
		public void CreateTestXmlFile()
		{
			this.SaveToCacheFile("AllContentItems.xml", this.Items);
			this.SaveToCacheFile("ContentMovieItems.xml", this.ContentMovieItems);
			this.SaveToCacheFile("ContentPhotoItems.xml", this.ContentPhotoItems);
			this.SaveToCacheFile("ContentMusicItems.xml", this.ContentMusicItems);
			this.SaveToCacheFile("ContentCollectionView.xml", this.cvm.ContentCollectionView.Source as ObservableCollection<LibraryContainer>);
		}

		/// <summary>
		/// Copies the list into a LibraryCollection and serializes it as indented UTF-8 XML.
		/// Without a byte-order mark, because of the default UTF8Encoding constructor. An existing
		/// file of the same name is overwritten. Any failure, such as a null list or an unwritable
		/// path, is swallowed and leaves no file.
		/// </summary>
		private void SaveToCacheFile(string fileName, ObservableCollection<LibraryContainer> lc)
		{
			try
			{
				LibraryCollection libraryCollection = new LibraryCollection();
				foreach (LibraryContainer libraryContainer in lc)
				{
					libraryCollection.AddItem(libraryContainer);
				}
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(LibraryCollection));
				XmlWriterSettings xmlWriterSetting = new XmlWriterSettings()
				{
					Indent = true,
					ConformanceLevel = ConformanceLevel.Auto,
					Encoding = new UTF8Encoding()
				};
				XmlWriter xmlWriter = XmlWriter.Create(Path.Combine(UserSettings.Instance.UserApplicationDirectory, fileName), xmlWriterSetting);
				lock (xmlWriter)
				{
					xmlSerializer.Serialize(xmlWriter, libraryCollection);
				}
				xmlWriter.Close();
			}
			catch (Exception)
			{
			}
		}

		private delegate void CannotNetworkWindowDlelgate();

		private delegate void ContentItemsRemove(LibraryContainer lib);

		private delegate void DelegateRemoveServerContentItems(Server server);

		/// <summary>
		/// Parameterless delegate used to run ContentItemsCountChecked and ProgressbarHidden
		/// through Dispatcher.Invoke.
		/// </summary>
		private delegate void DelegateZeroCountParameter();

		private delegate void RefreshRendererDelegate(bool b);

		private delegate void RemoveDMRDelegate();
	}
}
