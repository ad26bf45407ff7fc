/*
 * Wraps one media renderer as a bindable view model that tracks its transport state, volume, mute
 * and position, and advances the play queue when an item ends. Renderer notifications and the
 * one-shot position poll are both re-posted to the WPF dispatcher thread before they touch any
 * state. The poll marks items near their end through NextTrackTimeCheck. Later end-of-item reports
 * call MoveToNextTrack and NextTrackPlay, which ask PlayControlModel to stop or move on. Nickname,
 * icons and theme text come from RendererListManager and refresh when the content type changes or
 * the manager's entry for this MAC address changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using DMCStack.Common;
using DMCStack.MediaRenderer;
using DMCStack.Utils;

using Evravel.ViewModels;
using Evravel.ViewUtils;
using System.IO;
using System.Threading;
using System.Linq;
using System.Collections.Concurrent;

namespace Evravel.Models
{
    /// <summary>
    /// The constructor that takes a Renderer sets up the poll timer, the playback-start timer, the
    /// event subscriptions and the display properties. The parameterless constructor does none of
    /// this, so members that touch the renderer or the timers need the other constructor.
    /// </summary>
    public class DMRItem : ViewModelBase
    {
        private ILog Logger = FileLogger.Instance;
        /// <summary>
        /// Message logger used for the state-change trace in CurrentState and for
        /// StandardErrorException reports from the position poll.
        /// </summary>
        private LoggingMessageControl logger = LoggingMessageControl.Instance;

        private DelegateCommand<string> _playlist;

        /// <summary>
        /// The command is created on first read and cached, so every binding gets the same
        /// instance; executing it runs OnPlaylist.
        /// </summary>
        public ICommand Playlist
        {
            get
            {
                if (_playlist == null)
                    _playlist = new DelegateCommand<string>(this.OnPlaylist);
                return _playlist;
            }
        }

        /// <summary>
        /// Raised from Renderer_StateChanged only for TransportInfo notifications whose value is
        /// PLAYING or PAUSED_PLAYBACK, and it passes the upper-cased value; other values are not
        /// forwarded.
        /// </summary>
        public event StringEventArgs TransportInfoEvent;

        private DmrViewModel _dmrModel;
        /// <summary>
        /// Shared panel view model. CurrentDmrViewType, DmrViewState, OnPlaylist and the blink
        /// timer all dereference it, so it must be set before any of them run.
        /// </summary>
        public DmrViewModel DmrModel { get { return _dmrModel; } set { _dmrModel = value; } }

        private MainViewModel mainViewModel;
        /// <summary>
        /// The setter also pushes the value into PlayControlModel, so PlayControlModel must be
        /// assigned first or this throws NullReferenceException.
        /// </summary>
        public MainViewModel MainViewModel { get { return mainViewModel; } set { mainViewModel = value; this._playControlModel.mainViewModel = mainViewModel; } }

        private PlayControlViewModel _playControlModel;
        /// <summary>
        /// Receives the play/pause button state, the position and the duration text. It also
        /// performs the stop and move-next actions that NextTrackPlay requests.
        /// </summary>
        public PlayControlViewModel PlayControlModel { get { return _playControlModel; } set { _playControlModel = value; } }

        /// <summary>
        /// Fixed opaque brushes, one for each recognized content type. ContentTypeText picks among
        /// them, and any unrecognized type falls back to _explorerBrush.
        /// </summary>
        private SolidColorBrush _movieBrush = new SolidColorBrush(Color.FromArgb(255, 122, 197, 36));
        private SolidColorBrush _photoBrush = new SolidColorBrush(Color.FromArgb(255, 250, 158, 02));
        private SolidColorBrush _musicBrush = new SolidColorBrush(Color.FromArgb(255, 238, 127, 128));
        private SolidColorBrush _explorerBrush = new SolidColorBrush(Color.FromArgb(255, 173, 148, 238));

        private SolidColorBrush _contentBrush;
        public SolidColorBrush ContentBrush
        {
            // Raises change notification on every set, even when the same brush is assigned again.
            get { return _contentBrush; }
            set { _contentBrush = value; OnPropertyChanged("ContentBrush"); }
        }

        private DmrViewType _currentDmrViewType;
        /// <summary>
        /// Writes through to DmrModel so the shared panel shows the same view type; the local field
        /// only mirrors the value.
        /// </summary>
        public DmrViewType CurrentDmrViewType { get { return _currentDmrViewType; } set { _currentDmrViewType = value; DmrModel.CurrentDmrViewType = this._currentDmrViewType; } }

        private string _contentTypeText;
        /// <summary>
        /// Setting this rebuilds DmrViewTypeText, picks the brush and re-resolves the icons,
        /// because GetIconToName depends on the content type. It needs a renderer with an IP
        /// address.
        /// </summary>
        public string ContentTypeText
        {
            get { return _contentTypeText; }
            set
            {
                _contentTypeText = value;
                // Concatenates the content type with the current binding state. For example,
                // "Movie" and "Playing" give "MoviePlaying"; a null BindingType adds nothing and
                // gives "Movie".
                DmrViewTypeText = ContentTypeText + BindingType;

                // Matching is exact and case-sensitive, so "movie" or null selects the explorer
                // brush.
                if ("Movie".Equals(ContentTypeText))
                {
                    ContentBrush = _movieBrush;
                }
                else if ("Photo".Equals(ContentTypeText))
                {
                    ContentBrush = _photoBrush;
                }
                else if ("Music".Equals(ContentTypeText))
                {
                    ContentBrush = _musicBrush;
                }
                else
                {
                    ContentBrush = _explorerBrush;
                }
                OnPropertyChanged("ContentTypeText");
				
				// Looks the renderer up by the MAC address derived from its IP plus its unique
				// device name. A result whose DeviceName is null is treated as not found, and a
				// temporary entry is used instead.
				RendererItem comparingItem = RendererListManager.Instance.GetRendererItem(Helper.GetMacAddress(this.renderer.IPAddress.ToString()), this.renderer.UniqueDeviceName);
                if (comparingItem.DeviceName == null)
                {
                    comparingItem = RendererListManager.Instance.GetTempRendererItem(this.renderer);
                }
                SetProperties(comparingItem);
            }
        }

        private string _bindingType;
        /// <summary>
        /// Holds the state word that is appended to the content type. In this class it is set only
        /// by the DmrViewState setter.
        /// </summary>
        public string BindingType
        {
            get { return _bindingType; }
            set { _bindingType = value; OnPropertyChanged("BindingType"); }
        }

        private string _dmrViewTypeText;
        public string DmrViewTypeText
        {
            get { return _dmrViewTypeText; }
            set { _dmrViewTypeText = value; OnPropertyChanged("DmrViewTypeText"); }
        }

        private DmrViewState dmrViewState;
        /// <summary>
        /// Only Ready, Playing and Active update BindingType and re-apply the theme from
        /// DmrModel.ContentTypeText, which also reruns the icon lookup. Any other state only raises
        /// the notification and keeps the previous BindingType.
        /// </summary>
        public DmrViewState DmrViewState
        {
            get { return dmrViewState; }
            set
            {
                dmrViewState = value;
                if (dmrViewState == DmrViewState.Ready)
                {
                    BindingType = "Ready";
                    // ChangeTheme runs after BindingType is set, so the rebuilt view-type text
                    // already carries the new state word.
                    ChangeTheme(this, DmrModel.ContentTypeText);
                }
                else if (dmrViewState == DmrViewState.Playing)
                {
                    BindingType = "Playing";
                    ChangeTheme(this, DmrModel.ContentTypeText);
                }
                else if (dmrViewState == DmrViewState.Active)
                {
                    BindingType = "Active";
                    ChangeTheme(this, DmrModel.ContentTypeText);
                }

                OnPropertyChanged("DmrViewState");
            }
        }

        private ObservableCollection<PlayListItem> queueList = new ObservableCollection<PlayListItem>();
        /// <summary>
        /// Ordered play queue that CurrentPlayItemIndex indexes into. Replacing the collection does
        /// not adjust that index, so an index that was valid for the old list may be out of range
        /// for the new one.
        /// </summary>
        public ObservableCollection<PlayListItem> QueueList
        {
            get { return queueList; }
            set
            {
                queueList = value;
                OnPropertyChanged("QueueList");
            }
        }

        private bool _pauseTrackPositionUpdate = false;
        /// <summary>
        /// When true, the position poll skips its work but still re-arms its timer. It is set
        /// through DisableTrackPositionUpdates during photo transitions.
        /// </summary>
        public bool PauseTrackPositionUpdate
        {
            get
            {
                return _pauseTrackPositionUpdate;
            }

            set
            {
                _pauseTrackPositionUpdate = value;
            }
        }

        public string CurrentItemSubtitle
        {
            get;
            set;
        }

        private RepeatPlayState _repeatState;
        /// <summary>
        /// MoveToNextTrack checks only for All, while NextTrackPlay treats every value other than
        /// Normal as repeat.
        /// </summary>
        public RepeatPlayState RepeatState { get { return _repeatState; } set { _repeatState = value; } }

        private PlayState currentState = PlayState.STOPPED;
        public PlayState CurrentState
        {
            get
            {
                return currentState;
            }

            // The body runs only on an actual change, so repeated identical reports raise no
            // notifications and do not restart the playback-start timer.
            set
            {
                if (currentState != value)
                {
                    currentState = value;
                    OnPropertyChanged("CurrentState");
                    OnPropertyChanged("CanPlay");
                    OnPropertyChanged("CanStop");
                    OnPropertyChanged("CanPause");

                    // The play/pause button shows Pause while playing or transitioning, and Play
                    // in every other state.
                    if (currentState == PlayState.PLAYING || currentState == PlayState.TRANSITIONING)
                    { PlayControlModel.PlayPauseState = PlayPauseState.Pause; }
                    else
                    { PlayControlModel.PlayPauseState = PlayPauseState.Play; }

                    logger.LogMessage("Robin", "SetState: ", currentState.ToString(), PlayControlModel.PlayPauseState.ToString());

                    // The 10 s playback-start timer runs only while TRANSITIONING. Entering any
                    // other state stops it, and its own Tick handler also only stops it.
                    if (value == PlayState.TRANSITIONING)
                        _playbackStartTimer.Start();
                    else if (value == PlayState.PAUSED)
                        _playbackStartTimer.Stop();
                    else
                        _playbackStartTimer.Stop();
                }
            }
        }

        /// <summary>
        /// One-shot position poll timer, created with period -1 so it fires once.
        /// TrackUpdatePosition disarms and re-arms it around each poll.
        /// </summary>
        private Timer _timer = null;
        /// <summary>
        /// Dispatcher timer started on TRANSITIONING and stopped by any other state change, or by
        /// its own tick after 10 s.
        /// </summary>
        private DispatcherTimer _playbackStartTimer = null;

        /// <summary>
        /// Starts as true until the renderer or the play control reports otherwise.
        /// </summary>
        private bool _mute = true;

        public bool Mute
        {
            get { return _mute; }
            set { _mute = value; OnPropertyChanged("Mute"); }
        }

        /// <summary>
        /// Poll interval in milliseconds for items that are not photos. It is also the pause after
        /// an expired slideshow step.
        /// </summary>
        private const int POSITION_TIMEOUT = 1000;
        /// <summary>
        /// Shorter poll interval for photo items, so slideshow expiry is noticed within about 300
        /// ms.
        /// </summary>
        private const int PICTURE_POSITION_TIMEOUT = 300;

        /// <summary>
        /// -1 means no current item; CurrentPlayItem then returns null.
        /// </summary>
        private int currentPlayItemIndex = -1;
        public int CurrentPlayItemIndex
        {
            get
            {
                return currentPlayItemIndex;
            }

            // A non-negative value must be below QueueList.Count, because the collection indexer
            // throws ArgumentOutOfRangeException otherwise. Any negative value clears both
            // SelectedIndex and the current item.
            set
            {
                currentPlayItemIndex = value;
                if (currentPlayItemIndex >= 0)
                {
                    CurrentPlayItem = queueList[currentPlayItemIndex];
                }
                else
                {
                    SelectedIndex = -1;
                    CurrentPlayItem = null;
                }
                OnPropertyChanged("CurrentPlayItemIndex");
                OnPropertyChanged("CurrentPlayListItem");
            }
        }

        private PlayListItem currentPlayItem = null;
        /// <summary>
        /// The getter reads the queue at CurrentPlayItemIndex and ignores the currentPlayItem field
        /// that the setter fills. Renderer_StateChanged and NextTrackPlay read that field directly,
        /// so the two can differ if the queue changes after the index was set.
        /// </summary>
        public PlayListItem CurrentPlayItem
        {
            get
            {
                // Range check: a stale index left after items were removed yields null instead of
                // throwing.
                if (currentPlayItemIndex >= 0 && currentPlayItemIndex < queueList.Count)
                {
                    return queueList[currentPlayItemIndex];
                }
                else
                {
                    return null;
                }
            }

            set
            {
                this.currentPlayItem = value;

                if (this.currentPlayItem != null)
                {
                    // Each newly assigned item gets a fresh position view model built from that
                    // item's own stored position, and it replaces CurrentPosition.
                    this._currentPosition = new PlayListItemPositionViewModel(this.currentPlayItem.CurrentPosition);
                }
            }
        }

        private bool _isOnHold = false;

        /// <summary>
        /// Going on hold stops playback first through PlayControlModel; clearing the hold does
        /// nothing else. While on hold, every Can* property is false.
        /// </summary>
        public bool IsOnHold
        {
            get
            {
                return _isOnHold;
            }

            set
            {
                if (value)
                {
                    PlayControlModel.StopAction();
                }
                _isOnHold = value;
            }
        }

        private int _selectedIndex = -1;
        /// <summary>
        /// UI selection in the queue. It is separate from CurrentPlayItemIndex, which only resets
        /// it to -1 when the current index becomes negative.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }

            set
            {
                _selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// 500 ms blink timer for the play-to highlight. It stays disabled until PlayToName is set,
        /// and DispatcherTimer_Tick re-enables it only while the blinking continues.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        public string playToName = string.Empty;
        /// <summary>
        /// Opacities for two overlaid visuals. DispatcherTimer_Tick always sets them to
        /// complementary values, either 1 and 0 or 0 and 1.
        /// </summary>
        public double playToOpacity1 = 1;
        public double playToOpacity2 = 0;

        /// <summary>
        /// Receives volume values reported by the renderer or copied from PlayControlModel. The
        /// Volume getter does not read this field and queries the renderer instead.
        /// </summary>
        private double _volume;
        private SlideshowHelper _slideshowHelper;

        /// <summary>
        /// Timing source for photo items. It is created on demand by StartSlideshowHelper,
        /// TrackUpdatePosition or SeekToPosition, and paused or resumed as the renderer pauses and
        /// plays.
        /// </summary>
        public SlideshowHelper SlideshowHelper
        {
            get { return _slideshowHelper; }
            set { _slideshowHelper = value; }
        }

        public DMRItem() { }

        /// <summary>
        /// Binds the instance to one renderer. It starts the position poll and the playback-start
        /// timer, subscribes to renderer state changes and manager property changes, and loads the
        /// display properties.
        /// </summary>
        public DMRItem(Renderer renderer)
        {
            this.renderer = renderer;
            // No item is current yet (index -1), so GetTimerUpdateTime gives 1000 ms for the first
            // poll. Period -1 makes the timer fire once, and each poll re-arms it.
            this._timer = new Timer(new TimerCallback(TrackUpdatePosition), null, GetTimerUpdateTime(), -1);

            this._playbackStartTimer = new DispatcherTimer(DispatcherPriority.Normal);
            this._playbackStartTimer.Interval = TimeSpan.FromSeconds(10);
            this._playbackStartTimer.Tick += _playbackStartTimer_Tick;
            // Enabling starts the 10 s timer right away, and its first tick stops it.
            this._playbackStartTimer.IsEnabled = true;

            // State notifications may arrive on any thread; the handler re-posts itself to the
            // dispatcher.
            renderer.StateChanged += new StateChangedDelegate(Renderer_StateChanged);

            string macAddress = Helper.GetMacAddress(renderer.IPAddress.ToString());
            RendererItem comparingItem = RendererListManager.Instance.GetRendererItem(macAddress, this.renderer.UniqueDeviceName);

            // This is a manager-wide event. Each instance compares the sender's MAC with the one
            // recomputed from its own renderer's IP, so only changes for this renderer refresh its
            // display.
            RendererListManager.Instance.DmrItemPropertiesChanged += delegate(object s, EventArgs e)
            {
                if ((s as RendererItem).MacAddress == Helper.GetMacAddress(this.renderer.IPAddress.ToString()))
                {
                    SetProperties(s as RendererItem);
                }
            };

            // ContentTypeText is still null here, so the icon lookup runs without a content type.
            // Setting ContentTypeText later repeats the lookup.
            SetProperties(comparingItem);

            // The blink timer is configured but left disabled; setting PlayToName starts it.
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
            dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            dispatcherTimer.IsEnabled = false;
        }

        private string nickname;
        public string Nickname
        {
            get { return nickname; }
            set { nickname = value; OnPropertyChanged("Nickname"); }
        }

        private string iconName;
        public string IconName
        {
            get { return iconName; }
            set { iconName = value; OnPropertyChanged("IconName"); }
        }

        private string defaultIcon;
        public string DefaultIcon
        {
            get { return defaultIcon; }
            set { defaultIcon = value; OnPropertyChanged("DefaultIcon"); }
        }

        private string activeIcon;
        public string ActiveIcon
        {
            get { return activeIcon; }
            // Set by SetProperties to the resolved icon path; ActiveIconOver holds the matching
            // hover image.
            set { activeIcon = value; OnPropertyChanged("ActiveIcon"); }
        }

        private string defaultIconOver;
        public string DefaultIconOver
        {
            get { return defaultIconOver; }
            set { defaultIconOver = value; OnPropertyChanged("DefaultIconOver"); }
        }

        private string activeIconOver;
        public string ActiveIconOver
        {
            get { return activeIconOver; }
            set { activeIconOver = value; OnPropertyChanged("ActiveIconOver"); }
        }


        /// <summary>
        /// Device this item controls. The constructor subscribes to its events, and the Renderer
        /// setter replaces the reference without moving those subscriptions.
        /// </summary>
        private Renderer renderer;

        public Renderer Renderer
        {
            get
            {
                return renderer;
            }

            set
            {
                renderer = value;
            }
        }

        private double volume = 0.0;
        /// <summary>
        /// Every read queries the renderer, so a binding refreshed by OnPropertyChanged("Volume")
        /// fetches the live level. Every write sends the level to the renderer before notifying.
        /// </summary>
        public double Volume
        {
            get
            {
                volume = renderer.GetVolume();
                return volume;
            }

            set
            {
                volume = value;
                renderer.SetVolume(volume);
                OnPropertyChanged("Volume");
            }
        }

        /// <summary>
        /// Switches the panel to the play list view. It sets the view type, which is written
        /// through to DmrModel, refreshes item font weights, disables the file list, clears the
        /// mouse-down flag, restores the scroll position and relists the items.
        /// </summary>
        protected void OnPlaylist(string type)
        {
            CurrentDmrViewType = DmrViewType.PlayList;
            DmrModel.PlayItemFontWeights();
            DmrModel.FileListDisable();
            DmrModel.DmrMouseLeftButtonDown = false;
            PlayControlModel.SetScrollViewerPosition();
            DmrModel.listItems();
        }

        #region Post event to model

        /// <summary>
        /// Copies the manager's stored nickname and resolves the active icon for the current
        /// content type. An item with an empty nickname is treated as unregistered: the renderer is
        /// added to the manager and its entry is fetched again, replacing the caller's item.
        /// </summary>
        public void SetProperties(RendererItem item)
        {
            if (string.IsNullOrEmpty(item.NickName))
            {
                RendererListManager.Instance.AddRendererItem(this.renderer);
                item = RendererListManager.Instance.GetRendererItem(Helper.GetMacAddress(this.renderer.IPAddress.ToString()), this.renderer.UniqueDeviceName);
            }

            this.Nickname = item.NickName;

            RendererListManager.IconData data = RendererListManager.Instance.GetIconToName(item.ActiveIconName, this.ContentTypeText);
            // Icon keeps the active icon's name even when the paths below fall back to the default
            // icon.
            this.Icon = data.IconName;

            // Built-in icons are used without a disk check. Custom icons are used only if their
            // file exists; otherwise the item's default icon name is resolved with the same
            // content type.
            if (RendererListManager.Instance.DefaultIconList(data.IconName))
            {
                this.ActiveIcon = data.IconFullPath;
                this.ActiveIconOver = data.OverIconFullPath;
            }
            else
            {
                 if (File.Exists(data.IconFullPath))
                 {
                     this.ActiveIcon = data.IconFullPath;
                     this.ActiveIconOver = data.OverIconFullPath;
                 }
                 else
                 {
                     data = RendererListManager.Instance.GetIconToName(item.DefaultIconName, this.ContentTypeText);
                     this.ActiveIcon = data.IconFullPath;
                     this.ActiveIconOver = data.OverIconFullPath;
                 }
            }
        }

        #endregion

        #region Theme Change
        /// <summary>
        /// Setting ContentTypeText on this instance already rebuilds DmrViewTypeText and reloads
        /// the icons. The second call recomputes the text on dmr, combining this instance's content
        /// type with dmr's BindingType. Every caller in this class passes this.
        /// </summary>
        public void ChangeTheme(DMRItem dmr, string contentTypeText)
        {
            this.ContentTypeText = contentTypeText;
            ChangeDmrViewTypeNumber(dmr);
        }

        public void ChangeDmrViewTypeNumber(DMRItem dmr)
        {
            dmr.DmrViewTypeText = ContentTypeText + dmr.BindingType;
        }
        #endregion

        private string uID;
        public string UID
        {
            get { return uID; }
            private set { uID = value; OnPropertyChanged("UID"); }
        }

        private string icon;
        public string Icon
        {
            get { return icon; }
            set { icon = value; OnPropertyChanged("Icon"); }
        }

        /// <summary>
        /// Replaced, not updated, whenever a non-null CurrentPlayItem is assigned.
        /// </summary>
        private PlayListItemPositionViewModel _currentPosition;

        public PlayListItemPositionViewModel CurrentPosition
        {
            get
            {
                return this._currentPosition;
            }

            set
            {
                this._currentPosition = value;
            }
        }

        /// <summary>
        /// Central handler for renderer notifications, which arrive as a variable name and a value.
        /// It does nothing when no WPF application exists. Off the dispatcher thread, it re-posts
        /// itself with BeginInvoke at Normal priority and returns, so all state changes below run
        /// on the UI thread in arrival order.
        /// </summary>
        private void Renderer_StateChanged(string message, string value)
        {
            if (Application.Current != null)
            {
                Debug.WriteLine("□□□□□□□□□□□□□□□□□□□□□□□□□□□□□□");
                Debug.WriteLine(string.Format("□□□{0}□□□{1}□□□", message, value));
                Debug.WriteLine("□□□□□□□□□□□□□□□□□□□□□□□□□□□□□□");

                FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: □□□□□□□□□□□□□□□□□□□□□□□□□□□□□□");
                FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: " + string.Format("□□□{0}□□□{1}□□□", message, value));
                FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: □□□□□□□□□□□□□□□□□□□□□□□□□□□□□□");

                if (Application.Current.Dispatcher.CheckAccess())
                {
                    // For renderers whose description contains either marker, STOPPED and
                    // TRANSITIONING transport states are dropped while a photo is current, so they
                    // neither change CurrentState nor trigger end-of-item handling. Because &&
                    // binds tighter than ||, the test reads as (TransportState and STOPPED) or
                    // (TransportState and TRANSITIONING).
                    if (renderer.Description.Contains("SmartShare") || renderer.Description.Contains("LG Smart Share"))
                    {
                        if (currentPlayItem != null && currentPlayItem.LibraryContainer.IsPhotoItem)
                        {
                            if (message.Equals("TransportState") && value.Equals("STOPPED") || message.Equals("TransportState") && value.Equals("TRANSITIONING"))
                            {
                                return;
                            }
                        }
                    }

                    double newVolumeLevel = 0;

                    switch (message)
                    {
                        case "Volume":

                            // An unparsable volume is ignored; nothing is stored or notified.
                            if (!double.TryParse(value, out newVolumeLevel))
                                break;

                            this._volume = newVolumeLevel;

                            OnPropertyChanged("Volume");
                            break;
                        case "Mute":
                            // "1" or "true" means muted; any other integer or word means unmuted.
                            int muteLevel;
                            Mute = int.TryParse(value, out muteLevel) ? (muteLevel == 1) : string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
                            break;
                        // Accepted and ignored.
                        case "TransportStatus":
                            break;

                        case "TransportState":
                            // Values are compared upper-cased, so the letter case sent by the
                            // renderer does not matter.
                            switch (value.ToUpperInvariant())
                            {
                                case "PAUSED_PLAYBACK":
                                    CurrentState = PlayState.PAUSED;
                                    // The slideshow timer is paused along with a photo, so its
                                    // elapsed time stops advancing.
                                    if (currentPlayItem != null && currentPlayItem.LibraryContainer.IsPhotoItem && SlideshowHelper != null)
                                    {
                                        SlideshowHelper.Pause();
                                    }
                                    break;

                                case "PLAYING":
                                    // Coming back from PAUSED resumes the slideshow. This check
                                    // must run before CurrentState is set to PLAYING below, or the
                                    // previous state would already be overwritten.
                                    if (CurrentState == PlayState.PAUSED && SlideshowHelper != null)
                                    {
                                        SlideshowHelper.Resume();
                                    }

                                    // Arms the end-of-item guard. The next NO_MEDIA_PRESENT,
                                    // STOPPED or PLAY_ report is handled once and clears it, so a
                                    // burst of stop reports advances the queue at most once per
                                    // playback.
                                    NO_MEDIA_OVERLAP = true;
                                    _playbackStartTimer.Stop();
                                    StartSlideshowHelper();

                                    // Position polling resumes on play, undoing the pause set
                                    // during a photo transition.
                                    this.DisableTrackPositionUpdates(false);

                                    CurrentState = PlayState.PLAYING;

                                    // Volume and mute are copied from PlayControlModel into the
                                    // fields and notified, without the renderer call that a Volume
                                    // write would make. Bound readers of Volume still query the
                                    // renderer.
                                    this._volume = this.PlayControlModel.Volume;
                                    OnPropertyChanged("Volume");

                                    this._mute = this.PlayControlModel.GetMute();
                                    OnPropertyChanged("Mute");
                                    break;

                                case "TRANSITIONING":

                                    CurrentState = PlayState.TRANSITIONING;

                                    // Photos stop position polling during a transition, while
                                    // other items keep polling.
                                    if (currentPlayItem != null && currentPlayItem.LibraryContainer.IsPhotoItem)
                                    {
                                        this.DisableTrackPositionUpdates(true);
                                    }
                                    else
                                    {
                                        this.DisableTrackPositionUpdates(false);
                                    }

                                    break;

                                case "NO_MEDIA_PRESENT":
                                    Debug.WriteLine("■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■");
                                    Debug.WriteLine("■■■NO_MEDIA_PRESENT■■■NO_MEDIA_PRESENT■■■NO_MEDIA_PRESENT■■■");
                                    Debug.WriteLine("■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■");

                                    // Handled only if PLAYING or STOP___ armed the guard.
                                    // Otherwise the report returns early and skips the
                                    // stopped-position reset and the Can* notifications at the
                                    // end.
                                    if (!NO_MEDIA_OVERLAP)
                                        return;

                                    NO_MEDIA_OVERLAP = false;
                                    // The position is read before the null check so the photo
                                    // branch can show the final duration; a failed query gives
                                    // zero.
                                    PlayListItemPosition position = GetTrackPositionOrZero();

                                    if (this.CurrentPlayItem == null)
                                    {
                                        return;
                                    }

                                    // Video and music advance only if they are still marked
                                    // PLAYING. MoveToNextTrack then decides between advancing and
                                    // a final stop.
                                    if (this.CurrentPlayItem.LibraryContainer.IsVideoItem && this.CurrentState == PlayState.PLAYING)
                                    {
                                        Debug.WriteLine("Renderer State Change : Stop ==> MoveToNextTrack(Video)");
                                        FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: Renderer State Change : Stop ==> MoveToNextTrack(Video)");
                                        this.MoveToNextTrack();
                                    }
                                    else if (this.CurrentPlayItem.LibraryContainer.IsMusicItem && this.CurrentState == PlayState.PLAYING)
                                    {
                                        Debug.WriteLine("Renderer State Change : Stop ==> MoveToNextTrack(Music)");
                                        FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: Renderer State Change : Stop ==> MoveToNextTrack(Music)");
                                        this.MoveToNextTrack();
                                    }
                                    else if (this.CurrentPlayItem.LibraryContainer.IsPhotoItem)
                                    {
                                        // A photo that loses its media while playing is stopped on
                                        // both the control and the renderer, and its last position
                                        // and duration are copied into the item and the control.
                                        // The duration text uses h:mm:ss, so 95 s shows as
                                        // 0:01:35.
                                        if (this.CurrentState == PlayState.PLAYING)
                                        {
                                            this.CurrentState = PlayState.STOPPED;
                                            PlayControlModel.StopAction();

                                            renderer.Stop(currentPlayItem);

                                            this.CurrentPlayItem.CurrentPosition.Duration = position.Duration;
                                            this.CurrentPlayItem.CurrentPosition.Position = position.Position;
                                            PlayControlModel.Position = position.Position;
                                            PlayControlModel.CurrentContentDurationTime = position.Duration.ToString("h\\:mm\\:ss");
                                        }
                                    }

                                    break;
                                case "STOPPED":

                                    // Volume and mute are refreshed before the guard check, so
                                    // they update even for a repeated STOPPED report.
                                    this._volume = this.PlayControlModel.Volume;
                                    OnPropertyChanged("Volume");

                                    this._mute = this.PlayControlModel.GetMute();
                                    OnPropertyChanged("Mute");

                                    // Captured before anything below sets STOPPED, because the
                                    // decision to advance depends on what was playing.
                                    PlayState previousState = this.CurrentState;

                                    if (!NO_MEDIA_OVERLAP)
                                        return;

                                    NO_MEDIA_OVERLAP = false;

                                    if (this.CurrentPlayItem == null)
                                        return;

                                    // Only a non-photo item that was playing or transitioning
                                    // advances. A photo, or a stop that follows PAUSED or STOPPED,
                                    // leaves the queue as it is.
                                    if ((previousState == PlayState.PLAYING || previousState == PlayState.TRANSITIONING) && !this.CurrentPlayItem.LibraryContainer.IsPhotoItem)
                                    {
                                        Debug.WriteLine("Renderer_StateChanged CurrentTransportActions MoveToNextTrack VideoItem");
                                        FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: Renderer_StateChanged CurrentTransportActions MoveToNextTrack VideoItem");

                                        // The play-time text is reset to 0:00:00 and the state set
                                        // to STOPPED before advancing, so MoveToNextTrack starts
                                        // from a stopped state.
                                        this.PlayControlModel.CurrentContentPlayTime = TimeSpan.Zero.ToString("h\\:mm\\:ss");
                                        this.CurrentState = PlayState.STOPPED;

                                        this.MoveToNextTrack();
                                    }

                                    break;
                                // Any transport state not listed above is treated as stopped.
                                default:
                                    CurrentState = PlayState.STOPPED;
                                    break;
                            }


                            // A stopped item restarts from zero next time. This runs only when no
                            // case returned early.
                            if (this.CurrentPlayItem != null && this.CurrentState == PlayState.STOPPED)
                            {
                                this.CurrentPlayItem.CurrentPosition.Position = new TimeSpan(0);
                            }

                            OnPropertyChanged("CanPlay");
                            OnPropertyChanged("CanStop");
                            OnPropertyChanged("CanPause");
                            break;

                        case "CurrentTransportActions":

                            // "PLAY_" is handled as an end-of-item check and "STOP___" as a start
                            // of playback; any other value only reaches the shared tail below.
                            switch (value.ToUpperInvariant())
                            {
                                case "PLAY_":
                                    System.Diagnostics.Debug.WriteLine("Renderer_StateChanged CurrentTransportActions PLAY");
                                    GetTvVolume = false;

                                    // Consumes the same end-of-item guard as NO_MEDIA_PRESENT and
                                    // STOPPED.
                                    if (!NO_MEDIA_OVERLAP)
                                        return;
                                    NO_MEDIA_OVERLAP = false;

                                    PlayListItemPosition position2 = null;
                                    try
                                    {
                                        // A failed position query counts as zero duration and zero
                                        // position. These compare equal, so they satisfy the end
                                        // check below for a playing video or music item.
                                        position2 = Renderer.GetCurrentTrackPosition(CurrentPlayItem);
                                    }
                                    catch
                                    {
                                        position2 = new PlayListItemPosition(TimeSpan.Zero, TimeSpan.Zero);
                                    }

                                    if (this.CurrentPlayItem == null)
                                    {
                                        return;
                                    }

                                    if (this.CurrentPlayItem.LibraryContainer.IsVideoItem && this.CurrentState == PlayState.PLAYING)
                                    {
                                        // Only an exact match of position and duration counts as
                                        // ended. For example, 3:00 of 3:00 advances, but 2:59 of
                                        // 3:00 does not.
                                        if (position2.Duration == position2.Position)
                                        {
                                            System.Diagnostics.Debug.WriteLine("Renderer_StateChanged CurrentTransportActions MoveToNextTrack VideoItem");
                                            this.MoveToNextTrack();
                                        }
                                    }
                                    else if (this.CurrentPlayItem.LibraryContainer.IsMusicItem && this.CurrentState == PlayState.PLAYING)
                                    {
                                        if (position2.Duration == position2.Position)
                                        {
                                            System.Diagnostics.Debug.WriteLine("Renderer_StateChanged CurrentTransportActions MoveToNextTrack MusicItem");
                                            // The music position is pinned to its stored duration
                                            // before advancing, so the finished item shows as
                                            // complete.
                                            this.CurrentPlayItem.CurrentPosition.Position = this.CurrentPlayItem.CurrentPosition.Duration;
                                            this.MoveToNextTrack();
                                        }
                                    }

                                    break;

                                case "STOP___":
                                    // Mirrors the TransportState PLAYING case, except that it does
                                    // not resume a paused slideshow. It arms the guard, restarts
                                    // slideshow timing, resumes polling and marks the state
                                    // PLAYING.
                                    GetTvVolume = true;

                                    this.NO_MEDIA_OVERLAP = true;
                                    _playbackStartTimer.Stop();
                                    StartSlideshowHelper();
                                    this.DisableTrackPositionUpdates(false);
                                    CurrentState = PlayState.PLAYING;

                                    this._volume = this.PlayControlModel.Volume;
                                    OnPropertyChanged("Volume");

                                    this._mute = this.PlayControlModel.GetMute();
                                    OnPropertyChanged("Mute");
                                    break;
                            }

                            if (this.CurrentPlayItem != null && this.CurrentState == PlayState.STOPPED)
                            {
                                this.CurrentPlayItem.CurrentPosition.Position = new TimeSpan(0);
                            }

                            OnPropertyChanged("CanPlay");
                            OnPropertyChanged("CanStop");
                            OnPropertyChanged("CanPause");
                            break;

                        case "TransportInfo":
                            // Values other than PLAYING and PAUSED_PLAYBACK are dropped without
                            // raising the event.
                            switch (value.ToUpperInvariant())
                            {
                                case "PLAYING":
                                case "PAUSED_PLAYBACK":
                                    if (TransportInfoEvent != null)
                                    {
                                        TransportInfoEvent(value.ToUpperInvariant());
                                    }
                                    break;
                            }
                            break;
                    }
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new StateChangedDelegate(Renderer_StateChanged), DispatcherPriority.Normal, message, value);
                }
            }
        }

        /// <summary>
        /// Static field, so the position polls of all DMRItem instances are serialized against each
        /// other, not only within one item.
        /// </summary>
        private static Object _SyncLock = new Object();
        /// <summary>
        /// End-of-item guard. Playback start sets it true, and the first end report handled clears
        /// it, so later duplicate reports return early.
        /// </summary>
        private bool NO_MEDIA_OVERLAP;
        private bool _getTvVolume = false;

        private bool GetTvVolume
        {
            get
            {
                return _getTvVolume;
            }
            set
            {
                _getTvVolume = value;
            }
        }

        /// <summary>
        /// Creates the helper on first use and calls Start. The same helper instance is reused
        /// across items unless SeekToPosition replaces it.
        /// </summary>
        private void StartSlideshowHelper()
        {
            if (this._slideshowHelper == null)
            {
                this._slideshowHelper = new SlideshowHelper();
            }
            this._slideshowHelper.Start();
        }

        /// <summary>
        /// Matches TrackUpdatePosition so the poll can be re-posted through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void TrackUpdatePositionDelegate(object state);

        /// <summary>
        /// Position poll, first entered on a thread-pool thread from _timer. Off the dispatcher
        /// thread it re-posts itself. On the dispatcher thread it disarms the timer, updates the
        /// current item's position and duration, and re-arms the timer in finally, so polls never
        /// overlap and an exception inside still leaves the chain running.
        /// </summary>
        private void TrackUpdatePosition(object state)
        {
            if (Application.Current != null)
            {
                try
                {
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        lock (_SyncLock)
                        {
                            if (_timer != null)
                            {
                                _timer.Change(-1, -1);
                            }

                            try
                            {
                                // Polls only while an item is current, polling is not paused and
                                // the state is PLAYING; otherwise it just re-arms.
                                if (this.CurrentPlayItem != null && !this._pauseTrackPositionUpdate && (CurrentState == PlayState.PLAYING))
                                {
                                    if (this.CurrentPlayItem != null && this.CurrentPlayItem.LibraryContainer.IsPhotoItem)
                                    {
                                        // Photos are timed locally by the slideshow helper instead
                                        // of asking the renderer. Any error in this step is
                                        // swallowed, and the poll re-arms as usual.
                                        try
                                        {
                                            if (this._slideshowHelper == null)
                                            {
                                                this._slideshowHelper = new SlideshowHelper();
                                            }

                                            // Both branches copy the helper's elapsed and total
                                            // time. Only an expired step also runs
                                            // NextTrackTimeCheck, which calls NextTrackPlay for
                                            // photos, and then blocks the dispatcher thread for
                                            // POSITION_TIMEOUT (1000 ms) before the timer is
                                            // re-armed.
                                            if (this._slideshowHelper.HasExpired())
                                            {
                                                this.CurrentPlayItem.CurrentPosition.Duration = this._slideshowHelper.Duration;
                                                this.CurrentPlayItem.CurrentPosition.Position = this._slideshowHelper.Position;
                                                this.PlayControlModel.Position = this.CurrentPlayItem.CurrentPosition.Position;
                                                this.PlayControlModel.CurrentContentDurationTime = this.CurrentPlayItem.CurrentPosition.Duration.ToString("h\\:mm\\:ss");

                                                this.NextTrackTimeCheck();

                                                System.Threading.Thread.Sleep(POSITION_TIMEOUT);
                                            }
                                            else
                                            {
                                                this.CurrentPlayItem.CurrentPosition.Duration = this._slideshowHelper.Duration;
                                                this.CurrentPlayItem.CurrentPosition.Position = this._slideshowHelper.Position;
                                                this.PlayControlModel.Position = this.CurrentPlayItem.CurrentPosition.Position;
                                                this.PlayControlModel.CurrentContentDurationTime = this.CurrentPlayItem.CurrentPosition.Duration.ToString("h\\:mm\\:ss");
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else if (this.CurrentPlayItem != null)
                                    {
                                        try
                                        {
                                            // A zero duration means the renderer has reported no
                                            // length. The stored position is then left unchanged,
                                            // and no end check is made.
                                            PlayListItemPosition itemPosition = Renderer.GetCurrentTrackPosition(CurrentPlayItem);

                                            if (itemPosition.Duration != TimeSpan.Zero)
                                            {
                                                this.CurrentPlayItem.CurrentPosition.Duration = itemPosition.Duration;
                                                this.CurrentPlayItem.CurrentPosition.Position = itemPosition.Position;
                                                this.PlayControlModel.Position = itemPosition.Position;
                                                PlayControlModel.CurrentContentDurationTime = itemPosition.Duration.ToString("h\\:mm\\:ss");
                                            }

                                            FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: **********************************************  in TrackUpdatePosition" + itemPosition.Position.ToString() + ", " + itemPosition.Duration.ToString());
                                            System.Diagnostics.Debug.WriteLine("**********************************************  in TrackUpdatePosition" + itemPosition.Position.ToString() + ", " + itemPosition.Duration.ToString());

                                            if (itemPosition.Duration != TimeSpan.Zero)
                                            {
                                                // The near-end check runs after each non-zero
                                                // reading, so MoveToNextTrack later knows whether
                                                // the item reached its last 2 s.
                                                this.NextTrackTimeCheck();
                                            }
                                        }
                                        catch (StandardErrorException error)
                                        {
                                            System.Diagnostics.Debug.WriteLine("********************************************** error in TrackUpdatePosition");
                                            FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: ********************************************** error in TrackUpdatePosition");
                                            // A StandardErrorException is reported through the
                                            // message logger only when the renderer manager's
                                            // CheckAccess returns false for this device. Other
                                            // exception types are not caught at this level.
                                            if (!this.renderer.RendererManager.CheckAccess(this.renderer.UniqueDeviceName))
                                            {
                                                logger.LogMessage("QRS", "StandardErrorException", error.Error);
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // Re-arms even when the poll skipped or failed. The interval is
                                // chosen again from the current item, so switching between photos
                                // and other items changes the rate on the next poll.
                                if (_timer != null)
                                {
                                    _timer.Change(GetTimerUpdateTime(), -1);
                                }
                            }
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new TrackUpdatePositionDelegate(TrackUpdatePosition), DispatcherPriority.Normal, state);
                    }

                }
                catch (System.InvalidOperationException)
                {
                    // An InvalidOperationException from anywhere in the poll re-posts it to the
                    // dispatcher instead of ending the chain.
                    Application.Current.Dispatcher.BeginInvoke(new TrackUpdatePositionDelegate(TrackUpdatePosition), DispatcherPriority.Normal, state);
                }
            }
        }

        /// <summary>
        /// Returns 300 ms while the current item is a photo, and 1000 ms otherwise, including when
        /// there is no current item.
        /// </summary>
        private int GetTimerUpdateTime()
        {
            if (this.CurrentPlayItem != null && this.CurrentPlayItem.LibraryContainer.IsPhotoItem)
            {
                return PICTURE_POSITION_TIMEOUT;
            }
            else
            {
                return POSITION_TIMEOUT;
            }
        }

        private void _playbackStartTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer is its only effect, so it runs for at most one 10 s interval
            // after each start.
            this._playbackStartTimer.Stop();
        }

        /// <summary>
        /// Called when the renderer reports that a video or music item ended. It advances only when
        /// a poll saw the item within 2 s of its end (NextContentPlay STOP) or repeat-all is on.
        /// Otherwise the stop is treated as final: the position is refreshed and the state set to
        /// STOPPED. A failed position query counts as zero position and duration; any other
        /// exception is swallowed and leaves the queue where it is.
        /// </summary>
        private void MoveToNextTrack()
        {
            try
            {
                if (this.NextContentPlay == NextPlayState.STOP || this.RepeatState == RepeatPlayState.All)
                {
                    Debug.WriteLine("Renderer MoveToNextTrack : NextTrack True ==> NextTrackPlay");
                    FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: Renderer MoveToNextTrack : NextTrack True ==> NextTrackPlay");
                    PlayListItemPosition itemPosition = GetTrackPositionOrZero();
                    this.CurrentPlayItem.CurrentPosition.Duration = itemPosition.Duration;
                    this.CurrentPlayItem.CurrentPosition.Position = itemPosition.Position;
                    PlayControlModel.Position = itemPosition.Position;
                    // Reset so the next item must again be seen near its end before a later stop
                    // advances it.
                    this.NextContentPlay = NextPlayState.READY;
                    this.NextTrackPlay();
                }
                else
                {
                    Debug.WriteLine("Renderer MoveToNextTrack : NextTrack False ==> Position Reset");
                    FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: Renderer MoveToNextTrack : NextTrack False ==> Position Reset");
                    PlayListItemPosition itemPosition = GetTrackPositionOrZero();
                    this.CurrentPlayItem.CurrentPosition.Duration = itemPosition.Duration;
                    this.CurrentPlayItem.CurrentPosition.Position = itemPosition.Position;
                    PlayControlModel.Position = itemPosition.Position;
                    // Setting STOPPED here leaves CurrentPlayItemIndex unchanged, so the item
                    // stays current for a replay.
                    this.CurrentState = PlayState.STOPPED;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Any exception from the renderer's position query becomes zero position and zero
        /// duration.
        /// </summary>
        private PlayListItemPosition GetTrackPositionOrZero()
        {
            try
            {
                return Renderer.GetCurrentTrackPosition(CurrentPlayItem);
            }
            catch
            {
                return new PlayListItemPosition(TimeSpan.Zero, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// READY until a poll sees the item, PLAY once it is seen more than 2 s from its end, and
        /// STOP once it is within 2 s. MoveToNextTrack resets it to READY when it advances.
        /// </summary>
        private NextPlayState nextContentPlay = NextPlayState.READY;
        private NextPlayState NextContentPlay { get { return this.nextContentPlay; } set { this.nextContentPlay = value; } }

        enum NextPlayState
        {
            READY,
            PLAY,
            STOP
        }

        /// <summary>
        /// Remaining time is Duration minus Position. A 3:00 item at 2:58.5 leaves 1.5 s, which is
        /// within 2 s and gives STOP; at 1:00 it leaves 2:00, and READY becomes PLAY. A later
        /// reading does not clear STOP, and a position past the duration gives a negative
        /// remainder, which also counts as STOP.
        /// </summary>
        private void NextTrackTimeCheck()
        {
            TimeSpan NextTime = CurrentPlayItem.CurrentPosition.Duration.Subtract(CurrentPlayItem.CurrentPosition.Position);
            Debug.WriteLine(NextTime.ToString() + ", " + CurrentPlayItem.CurrentPosition.Duration + ", " + CurrentPlayItem.CurrentPosition.Position);
            FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: " + NextTime.ToString() + ", " + CurrentPlayItem.CurrentPosition.Duration + ", " + CurrentPlayItem.CurrentPosition.Position);

            if (NextTime <= new TimeSpan(0, 0, 2))
            {
                this.NextContentPlay = NextPlayState.STOP;
            }
            else if (this.nextContentPlay == NextPlayState.READY)
            {
                this.NextContentPlay = NextPlayState.PLAY;
            }

            // For photos the check itself advances the queue; for other items it only sets the
            // flag that MoveToNextTrack reads later.
            if (CurrentPlayItem.LibraryContainer.IsPhotoItem)
                NextTrackPlay();
        }

        /// <summary>
        /// Chooses between repeating, stopping and advancing. A queue holding only the current
        /// photo either restarts it when repeating or also stops the renderer. Otherwise, when
        /// moving is allowed, the last item repeats or stops and any earlier item moves on; when
        /// moving is blocked, only repeat moves on.
        /// </summary>
        private void NextTrackPlay()
        {
            if (QueueList.Count == 1 && QueueList[0] == CurrentPlayItem && CurrentPlayItem.LibraryContainer.IsPhotoItem)
            {
                FileLogger.Instance.Log(LogLevel.Debug, "Renderer NextTrackPlay : (QueueList.Count == 1 && QueueList[0] == CurrentPlayItem && CurrentPlayItem.LibraryContainer.IsPhotoItem)");
                if (RepeatState != RepeatPlayState.Normal)
                {
                    FileLogger.Instance.Log(LogLevel.Debug, "Renderer NextTrackPlay : (RepeatState != RepeatPlayState.Normal)");
                    // StopAction always comes before MoveNextContent, so the control leaves the
                    // current item before the next one starts.
                    PlayControlModel.StopAction();
                    PlayControlModel.MoveNextContent();
                }
                else
                {
                    PlayControlModel.StopAction();
                    renderer.Stop(currentPlayItem);

                    // The panel falls back from Playing to Ready when playback ends for good;
                    // other view states are kept.
                    if (DmrViewState == DmrViewState.Playing)
                    {
                        FileLogger.Instance.Log(LogLevel.Debug, "Renderer NextTrackPlay : (DmrViewState == DmrViewState.Playing)");
                        DmrViewState = DmrViewState.Ready;
                    }
                }
            }
            else if (CanMoveNext)
            {
                FileLogger.Instance.Log(LogLevel.Debug, "Renderer NextTrackPlay : CanMoveNext True");
                // Last-item test: with 5 items, index 4 is last. The Count == 1 check also catches
                // a single-item queue whose index is not 0.
                if (QueueList.Count == 1 || CurrentPlayItemIndex == QueueList.Count - 1)
                {
                    FileLogger.Instance.Log(LogLevel.Debug, "Renderer NextTrackPlay : (QueueList.Count == 1 || CurrentPlayItemIndex == QueueList.Count - 1)");
                    Debug.WriteLine("******************************************* StopCondition == >" + QueueList.Count + " " + CurrentPlayItemIndex);
                    if (RepeatState != RepeatPlayState.Normal)
                    {
                        FileLogger.Instance.Log(LogLevel.Debug, "Renderer NextTrackPlay : (RepeatState != RepeatPlayState.Normal)");
                        PlayControlModel.StopAction();
                        PlayControlModel.MoveNextContent();
                    }
                    else
                    {
                        PlayControlModel.StopAction();

                        if (DmrViewState == DmrViewState.Playing)
                        {
                            FileLogger.Instance.Log(LogLevel.Debug, "Renderer NextTrackPlay : (DmrViewState == DmrViewState.Playing)");
                            DmrViewState = DmrViewState.Ready;
                        }
                    }
                }
                else
                {
                    Debug.WriteLine("******************************************* ContinueCondition == >");
                    FileLogger.Instance.Log(LogLevel.Debug, "QRS TEST LOG ::: ******************************************* ContinueCondition == >");
                    // Photos move on without StopAction; other items are stopped first.
                    if (!currentPlayItem.LibraryContainer.IsPhotoItem)
                    {
                        PlayControlModel.StopAction();
                    }
                    PlayControlModel.MoveNextContent();
                }
            }
            else
            {
                FileLogger.Instance.Log(LogLevel.Debug, "Renderer NextTrackPlay : CanMoveNext False");
                // CanMoveNext is false when on hold, when the queue is empty, or while
                // transitioning. In that case only a repeat setting moves on, and otherwise
                // nothing happens.
                if (RepeatState != RepeatPlayState.Normal)
                {
                    FileLogger.Instance.Log(LogLevel.Debug, "Renderer NextTrackPlay : (RepeatState != RepeatPlayState.Normal)");
                    PlayControlModel.StopAction();
                    PlayControlModel.MoveNextContent();
                }
            }
        }

        /// <summary>
        /// Passing true skips the poll body until the method is called with false; the timer keeps
        /// running either way.
        /// </summary>
        public void DisableTrackPositionUpdates(bool status)
        {
            this._pauseTrackPositionUpdate = status;
        }

        /// <summary>
        /// CanMovePrevious and CanMoveNext share one rule: not on hold, a non-empty queue, and not
        /// transitioning.
        /// </summary>
        public bool CanMovePrevious
        {
            get
            {
                return !IsOnHold && QueueList.Count > 0 && currentState != PlayState.TRANSITIONING;
            }
        }

        public bool CanMoveNext
        {
            get
            {
                return !IsOnHold && QueueList.Count > 0 && currentState != PlayState.TRANSITIONING;
            }
        }

        /// <summary>
        /// CanPlay is false while transitioning, CanPause needs PLAYING, and CanStop needs PLAYING
        /// or PAUSED. All three need a current item and no hold, and are re-notified on every
        /// CurrentState change.
        /// </summary>
        public bool CanPlay
        {
            get { return !IsOnHold && CurrentPlayItem != null && currentState != PlayState.TRANSITIONING; }
        }

        public bool CanPause
        {
            get { return !IsOnHold && CurrentPlayItem != null && (CurrentState == PlayState.PLAYING); }
        }

        public bool CanStop
        {
            get { return !IsOnHold && CurrentPlayItem != null && (CurrentState == PlayState.PLAYING || CurrentState == PlayState.PAUSED); }
        }

        /// <summary>
        /// The position argument is a percentage of the current item's duration. Photos ignore it:
        /// a new slideshow helper replaces the old one, and the item's position and duration are
        /// reset from it.
        /// </summary>
        public void SeekToPosition(double position)
        {
            if (CurrentPlayItem != null && CurrentPlayItem.LibraryContainer.IsPhotoItem)
            {
                this._slideshowHelper = new SlideshowHelper();

                // Fix Slide Show Seek so that Duration time is reset and start again
                this.CurrentPlayItem.CurrentPosition.Duration = this._slideshowHelper.Duration;
                this.CurrentPlayItem.CurrentPosition.Position = this._slideshowHelper.Position;
            }
            else
            {
                TimeSpan time = GetPositionFromDouble(position);

                bool success = Renderer.Seek(CurrentPlayItem, time);
                // A failed seek is reported only for positions above zero, so a failed seek to the
                // start is silent.
                if (!success && position > 0) SetError(StandardError.SeekError);
            }
        }

        /// <summary>
        /// For example, a 200 s duration and position 25 give 50 s; values above 100 map past the
        /// end.
        /// </summary>
        private TimeSpan GetPositionFromDouble(double position)
        {
            return TimeSpan.FromSeconds(CurrentPlayItem.CurrentPosition.Duration.TotalSeconds / 100 * position);
        }

        /// <summary>
        /// The error is dropped when no MainViewModel is attached.
        /// </summary>
        public void SetError(StandardError eCode)
        {
            if (mainViewModel != null)
                mainViewModel.SetError(eCode);
        }

        /// <summary>
        /// Each tick disables the timer first and re-enables it only while blinking should go on.
        /// While the shared DmrModel.PlayToName equals this Nickname in the Ready state, the two
        /// opacities swap every 500 ms; any other outcome sets them back to 1 and 0 and ends the
        /// blinking. Exceptions are swallowed.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                dispatcherTimer.IsEnabled = false;

                if (this.dmrViewState != DmrViewState.Ready)
                {
                    PlayToOpacity1 = 1;
                    PlayToOpacity2 = 0;
                    return;
                }

                if (DmrModel.PlayToName == this.Nickname)
                {
                    if (PlayToOpacity1 == 1)
                    {
                        PlayToOpacity2 = 1;
                        PlayToOpacity1 = 0;
                    }
                    else
                    {
                        PlayToOpacity1 = 1;
                        PlayToOpacity2 = 0;
                    }
                    dispatcherTimer.IsEnabled = true;
                }
                else
                {
                    PlayToOpacity1 = 1;
                    PlayToOpacity2 = 0;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the name and starts the blink timer. The tick compares DmrModel.PlayToName, not
        /// this value, with Nickname.
        /// </summary>
        public string PlayToName
        {
            get { return playToName; }
            set
            {
                playToName = value;
                dispatcherTimer.IsEnabled = true;
            }
        }

        public double PlayToOpacity1
        {
            get { return playToOpacity1; }
            set
            {
                playToOpacity1 = value;
                OnPropertyChanged("PlayToOpacity1");
            }
        }

        public double PlayToOpacity2
        {
            get { return playToOpacity2; }
            set
            {
                playToOpacity2 = value;
                OnPropertyChanged("PlayToOpacity2");
            }
        }

        public void PlayListItemSelectAllCh()
        {
            // Forwards to MainViewModel, which must be set.
            this.mainViewModel.PlayListItemSelectAllCh();
        }

        /// <summary>
        /// Records the item as a failed file only when DmrModel.FileDisable reports that it
        /// disabled the entry at itemIndex; errors are swallowed.
        /// </summary>
        public void PlayListFileError(DMRItem dmr, PlayListItem listItem, int itemIndex)
        {
            try
            {
                if (this.DmrModel.FileDisable(dmr, itemIndex))
                {
                    PlayListFileAdd(listItem);
                }
            }
            catch
            {

            }
        }

        private string _dmrPlayItemServerName = string.Empty;
        public string DmrPlayItemServerName
        {
            get { return _dmrPlayItemServerName; }
            set { _dmrPlayItemServerName = value; }
        }

        /// <summary>
        /// Forwards the photo display time to DmrModel and swallows any exception.
        /// </summary>
        public void PlayPhoToTimer(double playTimer)
        {
            try
            {
                this.DmrModel.PlayPhoToTimer(playTimer);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Forwards directly; unlike the neighbouring methods, exceptions from DmrModel propagate
        /// to the caller.
        /// </summary>
        public void ServerFileDelete(string serverName)
        {
            this.DmrModel.ServerFileDelete(serverName);
        }

        /// <summary>
        /// Records every item that DmrModel disables for the named server. Items already recorded
        /// are skipped, and an error ends the loop silently.
        /// </summary>
        public void ServerFileDisable(string serverName)
        {
            try
            {
                IEnumerable<PlayListItem> fileList = this.DmrModel.PlayListItemDisable(serverName);
                foreach (PlayListItem listItem in fileList)
                {
                    if (!this.PlayListFileStatus.ContainsKey(listItem))
                    {
                        PlayListFileAdd(listItem);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// True only for a non-null item present in PlayListFileStatus; any exception gives false.
        /// </summary>
        public bool IsPlayListFile(PlayListItem pItem)
        {
            try
            {
                if (pItem != null && this.PlayListFileStatus.ContainsKey(pItem))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Number of recorded items, or 0 on any exception.
        /// </summary>
        public int PlayListFileCount()
        {
            try
            {
                return PlayListFileStatus.Count;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// TryAdd ignores duplicates, so adding the same item twice keeps one entry; a null item is
        /// ignored.
        /// </summary>
        public void PlayListFileAdd(PlayListItem pItem)
        {
            if (pItem != null)
            {
                this.PlayListFileStatus.TryAdd(pItem, true);
            }
        }

        /// <summary>
        /// The &amp; operator evaluates both operands, so a null item still reaches ContainsKey,
        /// which throws ArgumentNullException for a null key. The empty catch absorbs it, making
        /// null a no-op.
        /// </summary>
        public void PlayListFileRemoved(PlayListItem pItem)
        {
            try
            {
                if (pItem != null & this.PlayListFileStatus.ContainsKey(pItem))
                {
                    bool isRetVal = false;
                    this.PlayListFileStatus.TryRemove(pItem, out isRetVal);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Works as a thread-safe set of items recorded as failed or disabled. The bool value is
        /// always true, only the keys matter, and keys compare by PlayListItem's own equality.
        /// </summary>
        public ConcurrentDictionary<PlayListItem, bool> PlayListFileStatus = new ConcurrentDictionary<PlayListItem, bool>();

        private bool _noFile = true;
        public bool IsNoFile
        {
            get { return _noFile; }
            set { _noFile = value; }
        }

        private bool _videoSubtitlesStart = true;
        /// <summary>
        /// Starts true, while VideoSubtitlesEnabled starts false; this class only stores both
        /// flags.
        /// </summary>
        public bool VideoSubtitlesStart
        {
            get { return _videoSubtitlesStart; }
            set { _videoSubtitlesStart = value; }
        }

        private bool _videoSubtitlesEnabled = false;
        public bool VideoSubtitlesEnabled
        {
            get { return _videoSubtitlesEnabled; }
            set { _videoSubtitlesEnabled = value; }
        }
    }
}
