/*
 * Keeps one media renderer device's play queue and current item, mirrors the device's transport
 * state into bindable properties, and decides when to advance to the next item. Device
 * notifications arrive through Renderer.StateChanged, are re-posted to the WPF dispatcher, and
 * Renderer_StateChanged maps them onto CurrentState, volume, mute and the NO_MEDIA_OVERLAP gate. A
 * one-shot threading timer runs TrackUpdatePosition, which reads the track position (or the
 * slideshow clock for photos), feeds NextTrackTimeCheck and rearms itself; MoveToNextTrack and
 * NextTrackPlay then advance, repeat or drop back to Ready through PlayControlModel.
 * ContentTypeText and BindingType combine into DmrViewTypeText, a brush and icons looked up in
 * RendererListManager, and a 500 ms timer blinks the play-to indicator. PlayControlModel and
 * DmrModel are dereferenced without checks by many members, so they must be assigned before those
 * run.
 */
using DMCStack.Common;
using DMCStack.MediaRenderer;
using DMCStack.Utils;
using Evravel.Presentation.UserControls;
using Evravel.ViewModels;
using Evravel.ViewUtils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Evravel.Models
{
    /// <summary>
    /// DMR Item
    /// renderer issues command to the physical device
    /// by this model
    /// </summary>
    public class DMRItem : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// Poll interval in milliseconds for audio and video position, and also how long
        /// TrackUpdatePosition blocks after a slideshow photo expires.
        /// </summary>
        private const int POSITION_TIMEOUT = 1000;
        /// <summary>
        /// Shorter poll interval used while the current item is a photo, so the slideshow clock is
        /// checked roughly three times as often.
        /// </summary>
        private const int PICTURE_POSITION_TIMEOUT = 300;

        /// <summary>
        /// Static, so every DMRItem instance serializes its position polling on this one lock.
        /// </summary>
        private static object _SyncLock = new object();

        // Fields
        private readonly SolidColorBrush _movieBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0x7A, 0xC5, 0x24));
        /// <summary>
        /// With _movieBrush above, these fixed opaque brushes are picked by the ContentTypeText
        /// setter: Photo, Music, and _explorerBrush for any other text including null.
        /// </summary>
        private readonly SolidColorBrush _photoBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xFA, 0x9E, 0x02));
        private readonly SolidColorBrush _musicBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xEE, 0x7F, 0x80));
        private readonly SolidColorBrush _explorerBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xAD, 0x94, 0xEE));

        /// <summary>
        /// Created on first read of Playlist and reused afterwards.
        /// </summary>
        private Evravel.ViewUtils.DelegateCommand<string> _playlist;

        /// <summary>
        /// Backing list for QueueList; CurrentPlayItemIndex and CurrentPlayItem index into it.
        /// </summary>
        private ObservableCollection<PlayListItem> queueList = new ObservableCollection<PlayListItem>();

        /// <summary>
        /// Starts with no media; changed through CurrentState so the Can* and play/pause
        /// notifications fire.
        /// </summary>
        private PlayState currentState = PlayState.NO_MEDIA_PRESENT;

        /// <summary>
        /// -1 means no current item; CurrentPlayItem returns null for any value outside 0..Count-1.
        /// </summary>
        int currentPlayItemIndex = -1;
        int _selectedIndex = -1;

        /// <summary>
        /// Written by CurrentPlayItem's setter; that getter does not read it, but the photo checks
        /// in Renderer_StateChanged and NextTrackPlay do.
        /// </summary>
        PlayListItem currentPlayItem;

        private string nickname;
        private string iconName;
        private string defaultIcon;
        private string activeIcon;
        private string defaultIconOver;
        private string activeIconOver;

        private Renderer renderer;

        /// <summary>
        /// Multicast delegate behind TransportInfoEvent, swapped lock-free by the event accessors
        /// and invoked for TransportInfo notifications.
        /// </summary>
        private StringEventArgs bi;

        private DmrViewModel _dmrModel;
        private MainViewModel mainViewModel;
        private PlayControlViewModel _playControlModel;
        private SolidColorBrush _contentBrush;
        private DmrViewType _currentDmrViewType;
        private string _contentTypeText;
        private string _bindingType;
        private string _dmrViewTypeText;

        /// <summary>
        /// Set through DmrViewState, whose setter also updates BindingType and the theme.
        /// </summary>
        private DmrViewState dmrViewState;

        /// <summary>
        /// When true TrackUpdatePosition skips its work; set through DisableTrackPositionUpdates,
        /// for example while a photo transitions.
        /// </summary>
        private bool _pauseTrackPositionUpdate;

        private RepeatPlayState _repeatState;
        /// <summary>
        /// One-shot threading timer for position polling: created with an infinite period and
        /// rearmed at the end of each TrackUpdatePosition pass.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Ten-second timer started when the state becomes TRANSITIONING and stopped by any other
        /// state or by its own first tick.
        /// </summary>
        private DispatcherTimer _playbackStartTimer;

        private bool _isOnHold;
        /// <summary>
        /// Starts as muted until a Mute notification or a refresh from PlayControlModel overwrites
        /// it.
        /// </summary>
        private bool _mute = true;
        private double _volume;
        private SlideshowHelper _slideshowHelper;
        /// <summary>
        /// Last value read from or written to the device by the Volume property.
        /// </summary>
        private double volume;
        private string icon;

        private string uID;

        /// <summary>
        /// 500 ms blink timer for the play-to indicator, left disabled until PlayToName is
        /// assigned.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        public string playToName = string.Empty;

        /// <summary>
        /// Opacities of the two alternating play-to images; 1 and 0 is the resting pair
        /// DispatcherTimer_Tick returns to.
        /// </summary>
        public double playToOpacity1 = 1;
        public double playToOpacity2 = 0;

        /// <summary>
        /// Replaced with a new wrapper whenever a non-null CurrentPlayItem is assigned.
        /// </summary>
        private PlayListItemPositionViewModel _currentPosition;

        private string _dmrPlayItemServerName = string.Empty;

        /// <summary>
        /// Used as a concurrent set of playlist entries whose files are unavailable; every add in
        /// this class stores true and no code here reads the value.
        /// </summary>
        public ConcurrentDictionary<PlayListItem, bool> PlayListFileStatus = new ConcurrentDictionary<PlayListItem, bool>();

        /// <summary>
        /// Exposed through IsNoFile; starts true.
        /// </summary>
        private bool _noFile = true;

        // Media Overlap
        private bool NO_MEDIA_OVERLAP = false;

        // Tv Volume Control
        private bool _getTvVolume = false;

        /// <summary>
        /// How the current track is ending: READY after an advance, PLAY while more than two
        /// seconds remain at the last poll, STOP once within two seconds of the end.
        /// </summary>
        private enum NextPlayState
        {
            READY,
            PLAY,
            STOP
        }

        /// <summary>
        /// Signature used to re-post TrackUpdatePosition onto the dispatcher.
        /// </summary>
        private delegate void TrackUpdatePositionDelegate(object state);

        /// <summary>
        /// Read and written only through NextContentPlay by NextTrackTimeCheck and MoveToNextTrack.
        /// </summary>
        private NextPlayState nextContentPlay;

        #endregion //Variables

        #region ICommand _playlist

        /// <summary>
        /// Cached so every binding shares one command instance; executing it runs OnPlaylist, whose
        /// string argument is ignored.
        /// </summary>
        public ICommand Playlist
        {
            get
            {
                if (_playlist == null)
                {
                    _playlist = new DelegateCommand<string>(OnPlaylist);
                }
                return _playlist;
            }
        }

        #endregion // End of ICommand _playlist

        /// <summary>
        /// Add and remove use compare-and-swap loops: each pass combines or removes against a
        /// snapshot of bi and retries if another thread replaced bi meanwhile, so concurrent
        /// subscriptions are not lost and no lock is taken.
        /// </summary>
        public event StringEventArgs TransportInfoEvent
        {
            add
            {
                StringEventArgs _Old;
                StringEventArgs _Check;

                do
                {
                    _Old = bi;
                    StringEventArgs _New = (StringEventArgs)Delegate.Combine(_Old, value);
                    // CompareExchange stores _New only if bi still equals _Old and returns what bi
                    // held; a mismatch means a race, so the loop rebuilds from the fresh value.
                    _Check = Interlocked.CompareExchange(ref bi, _New, _Old);
                } while (_Check != _Old);
            }
            remove
            {
                StringEventArgs _Old;
                StringEventArgs _Check;

                do
                {
                    _Old = bi;
                    // Same retry loop as add; removing a handler that is not subscribed leaves bi
                    // unchanged.
                    StringEventArgs _New = (StringEventArgs)Delegate.Remove(_Old, value);
                    _Check = Interlocked.CompareExchange(ref bi, _New, _Old);
                } while (_Check != _Old);
            }
        }

        public DmrViewModel DmrModel
        {
            get { return _dmrModel; }
            set { _dmrModel = value; }
        }

        public MainViewModel MainViewModel
        {
            get { return mainViewModel; }
            set
            {
                mainViewModel = value;
                // PlayControlModel must be assigned before this setter runs, because it is
                // dereferenced here to hand on the main view model.
                _playControlModel.mainViewModel = mainViewModel;
            }
        }

        public PlayControlViewModel PlayControlModel
        {
            get { return _playControlModel; }
            set { _playControlModel = value; }
        }

        public SolidColorBrush ContentBrush
        {
            get { return _contentBrush; }
            set
            {
                _contentBrush = value;
                OnPropertyChanged("ContentBrush");
            }
        }

        public DmrViewType CurrentDmrViewType
        {
            get { return _currentDmrViewType; }
            set
            {
                _currentDmrViewType = value;
                // Pushed to DmrModel as well, so DmrModel must be set before this is assigned.
                DmrModel.CurrentDmrViewType = _currentDmrViewType;
            }
        }

        public string ContentTypeText
        {
            get { return _contentTypeText; }
            set
            {
                _contentTypeText = value;
                // Combined display key built with the BindingType current at this moment, for
                // example "Movie" and "Playing" give "MoviePlaying".
                DmrViewTypeText = ContentTypeText + BindingType;

                // Literal on the left so a null ContentTypeText falls through to the explorer
                // brush instead of throwing.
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

                // Icons depend on content type, so after each change the renderer's stored entry
                // is looked up by MAC address and unique device name and reapplied through
                // SetProperties.
                RendererItem item = RendererListManager.Instance.GetRendererItem(Helper.GetMacAddress(renderer.IPAddress.ToString()), renderer.UniqueDeviceName);
                // A miss shows up as an entry without DeviceName; a temporary entry built from the
                // renderer is used in that case.
                if (item.DeviceName == null)
                {
                    item = RendererListManager.Instance.GetTempRendererItem(renderer);
                }

                SetProperties(item);
            }
        }

        public string BindingType
        {
            get { return _bindingType; }
            set
            {
                _bindingType = value;

                OnPropertyChanged("BindingType");
            }
        }

        public string DmrViewTypeText
        {
            get { return _dmrViewTypeText; }
            set
            {
                _dmrViewTypeText = value;
                OnPropertyChanged("DmrViewTypeText");
            }
        }
        public DmrViewState DmrViewState
        {
            get { return dmrViewState; }
            set
            {
                dmrViewState = value;

                // Only Ready, Playing and Active set a BindingType and re-theme; ChangeTheme
                // reassigns ContentTypeText from DmrModel, recomputing text, brush and icons with
                // the new BindingType. Any other state just stores and notifies.
                if (dmrViewState == DmrViewState.Ready)
                {
                    BindingType = "Ready";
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

        public ObservableCollection<PlayListItem> QueueList
        {
            get { return queueList; }
            set
            {
                queueList = value;
                OnPropertyChanged("QueueList");
            }
        }

        public bool PauseTrackPositionUpdate
        {
            get { return this._pauseTrackPositionUpdate; }
            set { this._pauseTrackPositionUpdate = value; }
        }

        public string CurrentItemSubtitle { get; set; }

        public RepeatPlayState RepeatState
        {
            get { return _repeatState; }
            set { _repeatState = value; }
        }

        public PlayState CurrentState
        {
            get { return currentState; }
            set
            {
                // Assigning the current state again is a no-op, which is why Renderer_StateChanged
                // raises the Can* notifications itself after each transport change.
                if (currentState != value)
                {
                    currentState = value;
                    OnPropertyChanged("CurrentState");

                    OnPropertyChanged("CanPlay");
                    OnPropertyChanged("CanStop");
                    OnPropertyChanged("CanPause");

                    // TRANSITIONING counts as playing for the button, so Pause is offered while
                    // the device is loading.
                    if (currentState == PlayState.PLAYING || currentState == PlayState.TRANSITIONING)
                    {
                        PlayControlModel.PlayPauseState = PlayPauseState.Pause;
                    }
                    else
                    {
                        PlayControlModel.PlayPauseState = PlayPauseState.Play;
                    }

                    // Logs the new state together with the resulting play/pause button state.
                    logger.LogMessage("Robin", "SetState: ", this.currentState.ToString(), this.PlayControlModel.PlayPauseState.ToString());

                    // The ten-second timer runs only while transitioning; PAUSED_PLAYBACK and
                    // every other state stop it.
                    if (value == PlayState.TRANSITIONING)
                    {
                        _playbackStartTimer.Start();
                    }
                    else if (value == PlayState.PAUSED_PLAYBACK)
                    {
                        _playbackStartTimer.Stop();
                    }
                    else
                    {
                        _playbackStartTimer.Stop();
                    }
                }
            }
        }



        public bool IsOnHold
        {
            set
            {
                // Playback is stopped before the flag is stored; while true, every Can* property
                // reports false.
                if (value)
                {
                    this.PlayControlModel.StopAction();
                }
                _isOnHold = value;
            }
            get
            {
                return this._isOnHold;
            }
        }

        public SlideshowHelper SlideshowHelper
        {
            get { return _slideshowHelper; }
            set { _slideshowHelper = value; }
        }

        public bool Mute
        {
            get
            {
                return _mute;
            }
            set
            {
                _mute = value;
                OnPropertyChanged("Mute");
            }
        }

        public int CurrentPlayItemIndex
        {
            set
            {
                currentPlayItemIndex = value;

                // A non-negative index must be below queueList.Count, otherwise the indexer throws
                // before any notification is raised.
                if (currentPlayItemIndex >= 0)
                {
                    CurrentPlayItem = queueList[currentPlayItemIndex];
                }
                else
                {
                    // A negative index clears both the list selection and the current item.
                    SelectedIndex = -1;
                    CurrentPlayItem = null;
                }
                OnPropertyChanged("CurrentPlayItemIndex");
                OnPropertyChanged("CurrentPlayListItem");
            }

            get { return currentPlayItemIndex; }
        }

        public PlayListItem CurrentPlayItem
        {
            get
            {
                // Derived from the index on every read, so it follows the queue's present contents
                // rather than the currentPlayItem field.
                if ((currentPlayItemIndex >= 0) && (currentPlayItemIndex < queueList.Count))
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
                currentPlayItem = value;

                // Assigning null keeps the previous _currentPosition.
                if (currentPlayItem != null)
                {
                    _currentPosition = new PlayListItemPositionViewModel(currentPlayItem.CurrentPosition);
                }
            }
        }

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


        public string Nickname
        {
            get
            {
                return nickname;
            }
            set
            {
                nickname = value;

                OnPropertyChanged("Nickname");
            }
        }

        public string IconName
        {
            get
            {
                return iconName;
            }
            set
            {
                iconName = value;

                OnPropertyChanged("IconName");
            }
        }

        public string DefaultIcon
        {
            get
            {
                return defaultIcon;
            }
            set
            {
                defaultIcon = value;

                OnPropertyChanged("DefaultIcon");
            }
        }

        public string ActiveIcon
        {
            get
            {
                return activeIcon;
            }
            set
            {
                activeIcon = value;

                OnPropertyChanged("ActiveIcon");
            }
        }

        public string DefaultIconOver
        {
            get
            {
                return defaultIconOver;
            }
            set
            {
                defaultIconOver = value;

                OnPropertyChanged("DefaultIconOver");
            }
        }

        public string ActiveIconOver
        {
            get
            {
                return activeIconOver;
            }
            set
            {
                activeIconOver = value;

                OnPropertyChanged("ActiveIconOver");
            }
        }

        public Renderer Renderer
        {
            get { return renderer; }
            set { renderer = value; }
        }

        public double Volume
        {
            get
            {
                // Each read queries the device, so every binding read goes to the renderer.
                volume = this.renderer.GetVolume();
                return volume;
            }
            set
            {
                this.volume = value;
                // The new level is sent to the device before the change is announced.
                this.renderer.SetVolume(this.volume);

                OnPropertyChanged("Volume");
            }
        }

        public string Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                this.icon = value;

                OnPropertyChanged("Icon");
            }
        }

        public string UID
        {
            get
            {
                return this.uID;
            }
            private set
            {
                this.uID = value;

                OnPropertyChanged("UID");
            }
        }

        protected void OnPlaylist(string type)
        {
            // Switches the panel to its playlist view and refreshes DmrModel's list, fonts and
            // scroll position in this order.
            this.CurrentDmrViewType = DmrViewType.PlayList;
            DmrModel.PlayItemFontWeights();
            DmrModel.FileListDisable();
            DmrModel.DmrMouseLeftButtonDown = false;
            PlayControlModel.SetScrollViewerPosition();
            DmrModel.listItems();
        }

        /// <summary>
        /// Shared message logger used by the CurrentState setter and the StandardErrorException
        /// path of TrackUpdatePosition.
        /// </summary>
        private Evravel.ViewUtils.LoggingMessageControl logger = LoggingMessageControl.Instance;

        public PlayListItemPositionViewModel CurrentPosition
        {
            get { return _currentPosition; }
            set { _currentPosition = value; }
        }


        #region Logging

        ILog Logger = FileLogger.Instance;

        #endregion

        #region DMR

        /// <summary>
        /// Leaves renderer and all three timers null; members that touch them, such as CurrentState
        /// changes or Volume, need the Renderer constructor.
        /// </summary>
        public DMRItem() { }
        /// <summary>
        /// With Renderer model constructor
        /// </summary>
        /// <param name="renderer">Renderer that used in DMR</param>
        public DMRItem(Renderer renderer)
        {
            this.renderer = renderer;

            // The first poll fires after GetTimerUpdateTime(); with an empty queue that is
            // POSITION_TIMEOUT (1000 ms). The infinite period makes each firing one-shot until
            // rearmed.
            _timer = new Timer(new TimerCallback(TrackUpdatePosition), null, GetTimerUpdateTime(), Timeout.Infinite);
            _playbackStartTimer = new DispatcherTimer(DispatcherPriority.Normal);
            _playbackStartTimer.Interval = TimeSpan.FromSeconds(10);
            _playbackStartTimer.Tick += new EventHandler(_playbackStartTimer_Tick);
            // Setting IsEnabled starts the ten-second timer right away; its tick handler only
            // stops it again.
            _playbackStartTimer.IsEnabled = true;


            renderer.StateChanged += Renderer_StateChanged;

            string macAddressFromDevice = Helper.GetMacAddress(renderer.IPAddress.ToString());
            RendererItem item = RendererListManager.Instance.GetRendererItem(macAddressFromDevice, renderer.UniqueDeviceName);

            // The manager raises this for changes to any renderer; only entries whose MAC address
            // matches the one derived from this device's IP address are applied.
            RendererListManager.Instance.DmrItemPropertiesChanged += (s, e) =>
            {
                RendererItem deviceitem = s as RendererItem;
                if (deviceitem.MacAddress == Helper.GetMacAddress(this.renderer.IPAddress.ToString()))
                {
                    SetProperties(s as RendererItem);
                }
            };
            // Initial nickname and icons from the stored entry.
            SetProperties(item);

            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
            dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            // The play-to blink timer stays off until PlayToName is assigned.
            dispatcherTimer.IsEnabled = false;
        }

        public void SetProperties(RendererItem item)
        {
            // An empty nickname means the renderer is not registered yet; it is added and the
            // entry looked up again so its defaults are used.
            if (string.IsNullOrEmpty(item.NickName))
            {
                RendererListManager.Instance.AddRendererItem(renderer);
                item = RendererListManager.Instance.GetRendererItem(Helper.GetMacAddress(renderer.IPAddress.ToString()), renderer.UniqueDeviceName);
            }

            Nickname = item.NickName;

            // Resolves the item's active icon name for the current content type.
            RendererListManager.IconData data = RendererListManager.Instance.GetIconToName(item.ActiveIconName, ContentTypeText);

            Icon = data.IconName;

            // Built-in icons are taken as resolved; custom icons are used only if the file exists,
            // otherwise the item's default icon name is resolved instead.
            if (RendererListManager.Instance.DefaultIconList(data.IconName))
            {
                ActiveIcon = data.IconFullPath;
                ActiveIconOver = data.OverIconFullPath;
            }
            else
            {
                if (File.Exists(data.IconFullPath))
                {
                    ActiveIcon = data.IconFullPath;
                    ActiveIconOver = data.OverIconFullPath;
                }
                else
                {
                    data = RendererListManager.Instance.GetIconToName(item.DefaultIconName, ContentTypeText);

                    ActiveIcon = data.IconFullPath;
                    ActiveIconOver = data.OverIconFullPath;
                }
            }
        }

        /// <summary>
        /// Applies the content type to this item (text, brush, icons) and then writes the combined
        /// text onto dmr, which callers may pass as this item.
        /// </summary>
        public void ChangeTheme(DMRItem dmr, string contentTypeText)
        {
            ContentTypeText = contentTypeText;
            ChangeDmrViewTypeNumber(dmr);
        }

        public void ChangeDmrViewTypeNumber(DMRItem dmr)
        {
            // Uses this item's content type with dmr's binding type.
            dmr.DmrViewTypeText = this.ContentTypeText + dmr.BindingType;
        }


        /// <summary>
        /// Handles device notifications, which may arrive on a non-UI thread; when
        /// Application.Current is null the notification is dropped.
        /// </summary>
        private void Renderer_StateChanged(string message, string value)
        {
            if (Application.Current != null)
            {
                Debug.WriteLine("□□□□□□□□□□□□□□□□□□□□□□□□□□□□□□");
                Debug.WriteLine(string.Format("□□□{0}□□□{1}□□□", message, value));
                Debug.WriteLine("□□□□□□□□□□□□□□□□□□□□□□□□□□□□□□");

                FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "XYZ TEST LOG ::: □□□□□□□□□□□□□□□□□□□□□□□□□□□□□□");
                FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "XYZ TEST LOG ::: " + string.Format("□□□{0}□□□{1}□□□", message, value));
                FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "XYZ TEST LOG ::: □□□□□□□□□□□□□□□□□□□□□□□□□□□□□□");

                // Off the dispatcher thread the call is re-posted with the same arguments, so the
                // body runs only on the UI thread.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    // For renderers whose description contains either marker, STOPPED and
                    // TRANSITIONING transport states are ignored entirely while a photo is
                    // current.
                    if (renderer.Description.Contains("SmartShare") || renderer.Description.Contains("SELSALIO Smart Share"))
                    {
                        if (currentPlayItem != null && currentPlayItem.LibraryContainer.IsPhotoItem)
                        {
                            // && binds tighter than ||, so this reads (TransportState and STOPPED)
                            // or (TransportState and TRANSITIONING).
                            if (message.Equals("TransportState") && value.Equals("STOPPED") || message.Equals("TransportState") && value.Equals("TRANSITIONING"))
                            {
                                return;
                            }
                        }
                    }

                    switch (message)
                    {
                        default:
                            break;

                        case "Volume":
                            double vol;
                            // Unparsable values are ignored; a parsed level goes to _volume and a
                            // Volume change is raised, so bound readers call the getter, which
                            // queries the device.
                            if (double.TryParse(value, out vol))
                            {
                                this._volume = vol;
                                OnPropertyChanged("Volume");
                            }
                            break;

                        case "Mute":

                            // "1" means muted and any other number means not muted. A textual
                            // boolean value is taken as it is.
                            int muteValue;
                            bool muteFlag;
                            if (int.TryParse(value, out muteValue))
                                this.Mute = muteValue == 1;
                            else if (bool.TryParse(value, out muteFlag))
                                this.Mute = muteFlag;
                            break;

                        case "TransportStatus":
                            break;

                        case "TransportState":

                            // Compared upper-cased, so "playing" and "PLAYING" match.
                            switch (value.ToUpperInvariant())
                            {
                                case "PAUSED_PLAYBACK":
                                    this.CurrentState = PlayState.PAUSED_PLAYBACK;
                                    // The slideshow is paused only for photos and only when a
                                    // helper exists.
                                    if (this.currentPlayItem != null && this.currentPlayItem.LibraryContainer.IsPhotoItem && this.SlideshowHelper != null)
                                        this.SlideshowHelper.Pause();

                                    break;

                                case "PLAYING":

                                    // Resuming dereferences SlideshowHelper without a check, so a
                                    // helper must exist whenever the previous state was
                                    // PAUSED_PLAYBACK.
                                    if (this.CurrentState == PlayState.PAUSED_PLAYBACK)
                                    {
                                        this.SlideshowHelper.Resume();
                                    }

                                    // Arms end-of-item handling: the next NO_MEDIA_PRESENT,
                                    // STOPPED or PLAY_ action consumes this flag, and those
                                    // arriving while it is false return early, so each arming lets
                                    // exactly one of them through.
                                    NO_MEDIA_OVERLAP = true;

                                    // Playback confirmed: the start timer is cancelled, the
                                    // slideshow clock restarted (created if needed) and polling
                                    // re-enabled before the state becomes PLAYING.
                                    _playbackStartTimer.Stop();
                                    StartSlideshowHelper();
                                    DisableTrackPositionUpdates(false);
                                    this.CurrentState = PlayState.PLAYING;

                                    // Volume and mute are refreshed from the play control rather
                                    // than from the notification.
                                    _volume = PlayControlModel.Volume;
                                    OnPropertyChanged("Volume");

                                    _mute = PlayControlModel.GetMute();
                                    OnPropertyChanged("Mute");


                                    break;

                                case "TRANSITIONING":
                                    this.CurrentState = PlayState.TRANSITIONING;

                                    // Photos freeze polling during the transition so the slideshow
                                    // clock is not read; other media keep polling.
                                    if (currentPlayItem != null && currentPlayItem.LibraryContainer.IsPhotoItem)
                                    {
                                        DisableTrackPositionUpdates(true);
                                    }
                                    else
                                    {
                                        DisableTrackPositionUpdates(false);
                                    }
                                    break;

                                case "NO_MEDIA_PRESENT":
                                    Debug.WriteLine("■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■");
                                    Debug.WriteLine("■■■NO_MEDIA_PRESENT■■■NO_MEDIA_PRESENT■■■NO_MEDIA_PRESENT■■■");
                                    Debug.WriteLine("■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■");

                                    // Unarmed: returns from the whole handler, so the Can*
                                    // notifications at the end are skipped too.
                                    if (NO_MEDIA_OVERLAP != true)
                                    {
                                        return;
                                    }

                                    NO_MEDIA_OVERLAP = false;

                                    PlayListItemPosition trackPosition = null;

                                    // A failed query counts as zero position and duration.
                                    try
                                    {
                                        trackPosition = this.Renderer.GetCurrentTrackPosition(CurrentPlayItem);
                                    }
                                    catch
                                    {
                                        trackPosition = new PlayListItemPosition(TimeSpan.Zero, TimeSpan.Zero);
                                    }

                                    if (CurrentPlayItem == null)
                                    {
                                        return;
                                    }

                                    // Video and music that were PLAYING go to MoveToNextTrack,
                                    // which chooses between advancing and stopping from
                                    // NextContentPlay and RepeatState.
                                    if (CurrentPlayItem.LibraryContainer.IsVideoItem && CurrentState == PlayState.PLAYING)
                                    {
                                        Debug.WriteLine("Renderer State Change : Stop ==> MoveToNextTrack(Video)");
                                        FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "XYZ TEST LOG ::: Renderer State Change : Stop ==> MoveToNextTrack(Video)");
                                        MoveToNextTrack();
                                    }
                                    else if (CurrentPlayItem.LibraryContainer.IsMusicItem && CurrentState == PlayState.PLAYING)
                                    {
                                        Debug.WriteLine("Renderer State Change : Stop ==> MoveToNextTrack(Music)");
                                        FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "XYZ TEST LOG ::: Renderer State Change : Stop ==> MoveToNextTrack(Music)");
                                        MoveToNextTrack();
                                    }
                                    else if (CurrentPlayItem.LibraryContainer.IsPhotoItem && CurrentState == PlayState.PLAYING)
                                    {
                                        // Photo end: state goes to NO_MEDIA_PRESENT, control and
                                        // device are stopped, and the last known position is
                                        // shown; a five-second duration formats as 0:00:05.
                                        CurrentState = PlayState.NO_MEDIA_PRESENT;
                                        PlayControlModel.StopAction();
                                        renderer.Stop(currentPlayItem);

                                        CurrentPlayItem.CurrentPosition.Duration = trackPosition.Duration;
                                        CurrentPlayItem.CurrentPosition.Position = trackPosition.Position;

                                        PlayControlModel.Position = trackPosition.Position;
                                        PlayControlModel.CurrentContentDurationTime = trackPosition.Duration.ToString("h\\:mm\\:ss");
                                    }
                                    break;

                                case "STOPPED":

                                    // Volume and mute refresh before the armed check, so ignored
                                    // STOPPED notifications still update them.
                                    this._volume = PlayControlModel.Volume;
                                    OnPropertyChanged("Volume");

                                    this._mute = PlayControlModel.GetMute();
                                    OnPropertyChanged("Mute");

                                    // Captured before any change, so the decision below sees the
                                    // state the stop interrupted.
                                    var prestate = this.CurrentState;

                                    if (NO_MEDIA_OVERLAP != true)
                                    {
                                        return;
                                    }

                                    NO_MEDIA_OVERLAP = false;

                                    if (CurrentPlayItem == null)
                                    {
                                        return;
                                    }

                                    // Only non-photo items that were playing or transitioning
                                    // advance; stopped photos and stops from pause change nothing
                                    // here. The play time label is reset to 0:00:00 first.
                                    if ((prestate == PlayState.PLAYING || prestate == PlayState.TRANSITIONING) &&
                                                    !CurrentPlayItem.LibraryContainer.IsPhotoItem)
                                    {
                                        Debug.WriteLine("Renderer_StateChanged CurrentTransportActions MoveToNextTrack VideoItem");
                                        FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "XYZ TEST LOG ::: Renderer_StateChanged CurrentTransportActions MoveToNextTrack VideoItem");
                                        PlayControlModel.CurrentContentPlayTime = TimeSpan.Zero.ToString("h\\:mm\\:ss");
                                        this.CurrentState = PlayState.NO_MEDIA_PRESENT;
                                        MoveToNextTrack();
                                    }
                                    break;

                                default:
                                    // Any other transport state string is treated as no media.
                                    this.CurrentState = PlayState.NO_MEDIA_PRESENT;
                                    break;
                            }

                            // Whatever the transport state, NO_MEDIA_PRESENT rewinds the current
                            // item's stored position to zero.
                            if (CurrentPlayItem != null)
                            {
                                if (CurrentState == PlayState.NO_MEDIA_PRESENT)
                                {
                                    CurrentPlayItem.CurrentPosition.Position = new TimeSpan(0);
                                }
                            }

                            // Raised every time because CurrentState's setter notifies only on an
                            // actual change.
                            OnPropertyChanged("CanPlay");
                            OnPropertyChanged("CanStop");
                            OnPropertyChanged("CanPause");
                            break;

                        case "CurrentTransportActions":

                            switch (value.ToUpperInvariant())
                            {
                                // Same armed-flag gate as above, but video and music advance only
                                // when Position equals Duration exactly: 0:03:00 of 0:03:00
                                // advances, 0:02:59 of 0:03:00 does not.
                                case "PLAY_":
                                    Debug.WriteLine("Renderer_StateChanged CurrentTransportActions PLAY");

                                    GetTvVolume = false;

                                    if (NO_MEDIA_OVERLAP != true)
                                    {
                                        return;
                                    }

                                    NO_MEDIA_OVERLAP = false;

                                    PlayListItemPosition trackPosition = null;

                                    try
                                    {
                                        trackPosition = this.Renderer.GetCurrentTrackPosition(CurrentPlayItem);
                                    }
                                    catch
                                    {
                                        trackPosition = new PlayListItemPosition(TimeSpan.Zero, TimeSpan.Zero);
                                    }

                                    if (CurrentPlayItem == null)
                                    {
                                        return;
                                    }

                                    if (CurrentPlayItem.LibraryContainer.IsVideoItem && CurrentState == PlayState.PLAYING)
                                    {
                                        if (trackPosition.Duration == trackPosition.Position)
                                        {
                                            Debug.WriteLine("Renderer_StateChanged CurrentTransportActions MoveToNextTrack VideoItem");
                                            MoveToNextTrack();
                                        }
                                    }
                                    else if (CurrentPlayItem.LibraryContainer.IsMusicItem && CurrentState == PlayState.PLAYING)
                                    {
                                        // check here for music tracks.
                                        if (trackPosition.Duration == trackPosition.Position)
                                        {
                                            Debug.WriteLine("Renderer_StateChanged CurrentTransportActions MoveToNextTrack MusicItem");
                                            //Music minuts error fix
                                            CurrentPlayItem.CurrentPosition.Position = CurrentPlayItem.CurrentPosition.Duration;

                                            MoveToNextTrack();
                                        }

                                    }
                                    break;

                                case "STOP___":
                                    // Handled like a PLAYING notification: arms the flag, restarts
                                    // slideshow and polling, and marks PLAYING; GetTvVolume is set
                                    // true here and false by PLAY_.
                                    GetTvVolume = true;
                                    NO_MEDIA_OVERLAP = true;

                                    _playbackStartTimer.Stop();
                                    StartSlideshowHelper();
                                    DisableTrackPositionUpdates(false);

                                    this.CurrentState = PlayState.PLAYING;

                                    this._volume = PlayControlModel.Volume;
                                    OnPropertyChanged("Volume");

                                    this._mute = PlayControlModel.GetMute();
                                    OnPropertyChanged("Mute");
                                    break;
                            }
                            // Same rewind-to-zero rule as for transport states.
                            if (CurrentPlayItem != null)
                            {
                                if (CurrentState == PlayState.NO_MEDIA_PRESENT)
                                {
                                    CurrentPlayItem.CurrentPosition.Position = new TimeSpan(0);
                                }
                            }

                            OnPropertyChanged("CanPlay");
                            OnPropertyChanged("CanStop");
                            OnPropertyChanged("CanPause");
                            break;

                        case "TransportInfo":
                            switch (value.ToUpperInvariant())
                            {
                                case "PLAYING":
                                case "PAUSED_PLAYBACK":
                                    // Only these two values reach TransportInfoEvent subscribers,
                                    // passed upper-cased.
                                    if (bi != null)
                                    {
                                        bi(value.ToUpperInvariant());
                                    }
                                    break;

                                default:
                                    break;
                            }
                            break;
                    }

                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new StateChangedDelegate(Renderer_StateChanged), DispatcherPriority.Normal, new object[] { message, value });
                }
            }
        }

        /// <summary>
        /// Get Tv volume
        /// </summary>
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
        /// Reuses the existing helper if there is one; Start restarts its clock.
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
        /// Timer callback: runs first on a pool thread and re-posts itself to the dispatcher; when
        /// Application.Current is null it returns without rearming, so polling ends.
        /// </summary>
        private void TrackUpdatePosition(object state)
        {
            if (Application.Current != null)
            {
                try
                {
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        // enter critical section
                        lock (_SyncLock)
                        {
                            if (_timer != null)
                            {
                                // The timer is halted while the pass runs so callbacks cannot pile
                                // up; the finally block rearms it.
                                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                            }

                            try
                            {
                                // Works only when an item exists, updates are not paused and the
                                // state is exactly PLAYING; otherwise the pass just rearms.
                                if (CurrentPlayItem != null && _pauseTrackPositionUpdate != true && CurrentState == PlayState.PLAYING)
                                {
                                    if (CurrentPlayItem != null && CurrentPlayItem.LibraryContainer.IsPhotoItem)
                                    {
                                        try
                                        {
                                            // check slideshow
                                            if (_slideshowHelper == null)
                                            {
                                                this._slideshowHelper = new SlideshowHelper();
                                            }

                                            // Expired photo: position is copied,
                                            // NextTrackTimeCheck runs (which calls NextTrackPlay
                                            // for photos), and the dispatcher thread then blocks
                                            // for POSITION_TIMEOUT ms.
                                            if (_slideshowHelper.HasExpired() == true)
                                            {
                                                CurrentPlayItem.CurrentPosition.Duration = _slideshowHelper.Duration;
                                                CurrentPlayItem.CurrentPosition.Position = _slideshowHelper.Position;

                                                PlayControlModel.Position = CurrentPlayItem.CurrentPosition.Position;
                                                PlayControlModel.CurrentContentDurationTime = CurrentPlayItem.CurrentPosition.Duration.ToString("h\\:mm\\:ss");

                                                NextTrackTimeCheck();
                                                Thread.Sleep(POSITION_TIMEOUT);
                                            }
                                            else
                                            {
                                                // Unexpired photo: only the displayed position and
                                                // duration move forward.
                                                CurrentPlayItem.CurrentPosition.Duration = _slideshowHelper.Duration;
                                                CurrentPlayItem.CurrentPosition.Position = _slideshowHelper.Position;

                                                PlayControlModel.Position = CurrentPlayItem.CurrentPosition.Position;
                                                PlayControlModel.CurrentContentDurationTime = CurrentPlayItem.CurrentPosition.Duration.ToString("h\\:mm\\:ss");
                                            }
                                        }
                                        catch { }
                                    }
                                    else
                                    {
                                        if (CurrentPlayItem != null)
                                        {
                                            try
                                            {
                                                PlayListItemPosition info = Renderer.GetCurrentTrackPosition(CurrentPlayItem);

                                                // if duration is zero we got a bad return value.
                                                if (info.Duration != TimeSpan.Zero)
                                                {
                                                    // Only a nonzero duration is copied to the item and
                                                    // the play control.
                                                    CurrentPlayItem.CurrentPosition.Duration = info.Duration;
                                                    CurrentPlayItem.CurrentPosition.Position = info.Position;

                                                    PlayControlModel.Position = info.Position;
                                                    PlayControlModel.CurrentContentDurationTime = info.Duration.ToString("h\\:mm\\:ss");
                                                }


                                                FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR,
                                                                        "XYZ TEST LOG ::: **********************************************  in TrackUpdatePosition" + info.Position.ToString() + ", " + info.Duration.ToString());
                                                Debug.WriteLine("**********************************************  in TrackUpdatePosition" + info.Position.ToString() + ", " + info.Duration.ToString());

                                                // The end check runs only for a valid duration, so a
                                                // zero reply cannot mark the track as ending.
                                                if (info.Duration != TimeSpan.Zero)
                                                {
                                                    NextTrackTimeCheck();
                                                }
                                            }
                                            catch (StandardErrorException sequenceex)
                                            {
                                                Debug.WriteLine("********************************************** error in TrackUpdatePosition");
                                                FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR,
                                                                        "XYZ TEST LOG ::: ********************************************** error in TrackUpdatePosition");

                                                // Logged only when RendererManager.CheckAccess
                                                // reports false for this device; otherwise the error
                                                // is dropped.
                                                if (renderer.RendererManager.CheckAccess(renderer.UniqueDeviceName) == false)
                                                {
                                                    // the following error ordinarily means that SequenceID
                                                    // for some reason has gotten out of sync causing this later or early errors.
                                                    logger.LogMessage("XYZ", "StandardErrorException", sequenceex.Error);
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                            finally
                            {
                                if (_timer != null)
                                {
                                    // Rearmed with the interval for the current item type; this
                                    // runs even when the pass skipped its work or threw.
                                    _timer.Change(GetTimerUpdateTime(), Timeout.Infinite);
                                }
                            }
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new TrackUpdatePositionDelegate(TrackUpdatePosition), DispatcherPriority.Normal, new object[] { state });
                    }
                }
                catch (InvalidOperationException)
                {
                    // An InvalidOperationException from the access check or the pass re-posts the
                    // same pass to the dispatcher.
                    Application.Current.Dispatcher.BeginInvoke(new TrackUpdatePositionDelegate(TrackUpdatePosition), DispatcherPriority.Normal, new object[] { state });
                }
            }
        }

        /// <summary>
        /// 300 ms while the current item is a photo, 1000 ms otherwise, including when there is no
        /// current item.
        /// </summary>
        private int GetTimerUpdateTime()
        {
            if (CurrentPlayItem != null && CurrentPlayItem.LibraryContainer.IsPhotoItem)
            {
                return PICTURE_POSITION_TIMEOUT;
            }

            return POSITION_TIMEOUT;
        }

        private void _playbackStartTimer_Tick(object sender, EventArgs e)
        {
            // Its only effect is ending its own run.
            _playbackStartTimer.Stop();
        }

        /// <summary>
        /// Called when the device reports an item ended: NextContentPlay STOP (within two seconds
        /// of the end at the last poll) or repeat All advances; otherwise the end is treated as a
        /// stop without advancing.
        /// </summary>
        private void MoveToNextTrack()
        {
            // Any exception, including one from a null CurrentPlayItem, is swallowed and leaves
            // state as it was.
            try
            {
                if (this.NextContentPlay == NextPlayState.STOP || RepeatState == RepeatPlayState.All)
                {
                    Debug.WriteLine("Renderer MoveToNextTrack : NextTrack True ==> NextTrackPlay");
                    FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "XYZ TEST LOG ::: Renderer MoveToNextTrack : NextTrack True ==> NextTrackPlay");
                    PlayListItemPosition item = GetTrackPositionOrZero();
                    CurrentPlayItem.CurrentPosition.Duration = item.Duration;
                    CurrentPlayItem.CurrentPosition.Position = item.Position;

                    PlayControlModel.Position = item.Position;

                    // Reset so the next item starts its end tracking from READY.
                    this.NextContentPlay = NextPlayState.READY;

                    NextTrackPlay();
                }
                else
                {
                    Debug.WriteLine("Renderer MoveToNextTrack : NextTrack False ==> Position Reset");
                    FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "XYZ TEST LOG ::: Renderer MoveToNextTrack : NextTrack False ==> Position Reset");
                    PlayListItemPosition item = GetTrackPositionOrZero();
                    CurrentPlayItem.CurrentPosition.Duration = item.Duration;
                    CurrentPlayItem.CurrentPosition.Position = item.Position;

                    PlayControlModel.Position = item.Position;

                    // No advance: the device is left and the state moves to no media.
                    CurrentState = PlayState.NO_MEDIA_PRESENT;
                }

            }
            catch
            {
            }

        }

        /// <summary>
        /// Device position for the current item, or zero position and duration if the query throws.
        /// </summary>
        private PlayListItemPosition GetTrackPositionOrZero()
        {
            try
            {
                return this.Renderer.GetCurrentTrackPosition(CurrentPlayItem);
            }
            catch
            {
                return new PlayListItemPosition(TimeSpan.Zero, TimeSpan.Zero);
            }
        }

        private NextPlayState NextContentPlay
        {
            get { return nextContentPlay; }
            set { nextContentPlay = value; }
        }

        /// <summary>
        /// Example: Duration 0:04:00 and Position 0:03:59 leave 1 s, at most 2 s, so STOP; Position
        /// 0:03:00 leaves 60 s and READY becomes PLAY. STOP persists until MoveToNextTrack resets
        /// it to READY.
        /// </summary>
        private void NextTrackTimeCheck()
        {
            TimeSpan trackplay = CurrentPlayItem.CurrentPosition.Duration.Subtract(CurrentPlayItem.CurrentPosition.Position);

            Debug.WriteLine(trackplay.ToString() + ", " + CurrentPlayItem.CurrentPosition.Duration + ", " + CurrentPlayItem.CurrentPosition.Position);
            FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "XYZ TEST LOG ::: " + trackplay.ToString() + ", " + CurrentPlayItem.CurrentPosition.Duration + ", " + CurrentPlayItem.CurrentPosition.Position);

            if (trackplay <= new TimeSpan(0, 0, 2))
            {
                NextContentPlay = NextPlayState.STOP;
            }
            else
            {
                if (NextContentPlay == NextPlayState.READY)
                {
                    NextContentPlay = NextPlayState.PLAY;
                }
            }
            // For photos NextTrackPlay is called directly from here on every check.
            if (CurrentPlayItem != null)
            {
                if (CurrentPlayItem.LibraryContainer.IsPhotoItem)
                {
                    NextTrackPlay();
                }
            }
        }

        /// <summary>
        /// Chooses what follows the current item, acting through PlayControlModel.
        /// </summary>
        private void NextTrackPlay()
        {
            // Single-photo queue: any repeat mode loops by stopping and moving next; with Normal
            // the device is stopped and a Playing panel drops to Ready.
            if (QueueList.Count == 1 && QueueList[0] == CurrentPlayItem && CurrentPlayItem.LibraryContainer.IsPhotoItem)
            {
                FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "Renderer NextTrackPlay : (QueueList.Count == 1 && QueueList[0] == CurrentPlayItem && CurrentPlayItem.LibraryContainer.IsPhotoItem)");
                if (RepeatState != RepeatPlayState.Normal)
                {
                    FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "Renderer NextTrackPlay : (RepeatState != RepeatPlayState.Normal)");

                    PlayControlModel.StopAction();
                    PlayControlModel.MoveNextContent();
                }
                else
                {
                    PlayControlModel.StopAction();
                    this.renderer.Stop(currentPlayItem);
                    if (DmrViewState == DmrViewState.Playing)
                    {
                        FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "Renderer NextTrackPlay : (DmrViewState == DmrViewState.Playing)");
                        DmrViewState = DmrViewState.Ready;
                    }
                }
            }
            else if (CanMoveNext == true)
            {
                FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "Renderer NextTrackPlay : CanMoveNext True");
                // Last item, or a single non-photo item: playback ends unless a repeat mode is
                // set, in which case it moves on.
                if (QueueList.Count == 1 || CurrentPlayItemIndex == QueueList.Count - 1)
                {
                    FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "Renderer NextTrackPlay : (QueueList.Count == 1 || CurrentPlayItemIndex == QueueList.Count - 1)");
                    Debug.WriteLine("******************************************* StopCondition == >" + QueueList.Count + " " + CurrentPlayItemIndex);
                    if (RepeatState != RepeatPlayState.Normal)
                    {
                        FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "Renderer NextTrackPlay : (RepeatState != RepeatPlayState.Normal)");
                        PlayControlModel.StopAction();
                        PlayControlModel.MoveNextContent();
                    }
                    else
                    {
                        PlayControlModel.StopAction();

                        if (DmrViewState == DmrViewState.Playing)
                        {
                            FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "Renderer NextTrackPlay : (DmrViewState == DmrViewState.Playing)");
                            DmrViewState = DmrViewState.Ready;
                        }

                    }
                }
                else
                {
                    Debug.WriteLine("******************************************* ContinueCondition == >");
                    FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "XYZ TEST LOG ::: ******************************************* ContinueCondition == >");

                    // In the middle of the queue photos skip StopAction so the next photo follows
                    // without a stop; other media are stopped first.
                    if (currentPlayItem.LibraryContainer.IsPhotoItem != true)
                        PlayControlModel.StopAction();
                    PlayControlModel.MoveNextContent();
                }
            }
            else
            {
                // CanMoveNext is false when on hold, with an empty queue or while transitioning;
                // then only a repeat mode moves on and Normal does nothing.
                FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "Renderer NextTrackPlay : CanMoveNext False");
                if (RepeatState != RepeatPlayState.Normal)
                {
                    FileLogger.Instance.Log(LogLevel.CRITICAL_ERROR, "Renderer NextTrackPlay : (RepeatState != RepeatPlayState.Normal)");
                    PlayControlModel.StopAction();
                    PlayControlModel.MoveNextContent();
                }
            }
        }

        /// <summary>
        /// true pauses TrackUpdatePosition's work, false resumes it; the timer keeps firing either
        /// way.
        /// </summary>
        public void DisableTrackPositionUpdates(bool status)
        {
            _pauseTrackPositionUpdate = status;
        }

        public bool CanMovePrevious
        {
            get
            {
                // Same rule as CanMoveNext: not on hold, a non-empty queue and not transitioning.
                return !IsOnHold && QueueList.Count > 0 && !(this.currentState == PlayState.TRANSITIONING);
            }
        }

        public bool CanMoveNext
        {
            get
            {
                return !IsOnHold && QueueList.Count > 0 && !(this.currentState == PlayState.TRANSITIONING);
            }
        }

        public bool CanPlay
        {
            get
            {
                // Does not require a stopped state; only hold, no current item or TRANSITIONING
                // block it.
                return !IsOnHold && (CurrentPlayItem != null && !(this.currentState == PlayState.TRANSITIONING));
            }
        }

        public bool CanPause
        {
            get
            {
                return !IsOnHold && CurrentPlayItem != null && CurrentState == PlayState.PLAYING;
            }
        }

        public bool CanStop
        {
            get
            {
                // Stop is possible only from playing or paused with a current item.
                return !IsOnHold && (CurrentPlayItem != null && (CurrentState == PlayState.PLAYING || CurrentState == PlayState.PAUSED_PLAYBACK));
            }
        }

        /// <summary>
        /// For audio and video position is a percent of the duration; for photos it is ignored and
        /// the slideshow restarts with a fresh helper.
        /// </summary>
        public void SeekToPosition(double position)
        {
            if (CurrentPlayItem != null && CurrentPlayItem.LibraryContainer.IsPhotoItem)
            {
                _slideshowHelper = new SlideshowHelper();

                CurrentPlayItem.CurrentPosition.Duration = _slideshowHelper.Duration;
                CurrentPlayItem.CurrentPosition.Position = _slideshowHelper.Position;
            }
            else
            {
                TimeSpan timeSpan = GetPositionFromDouble(position);

                if (!Renderer.Seek(CurrentPlayItem, timeSpan))
                {
                    // A failed seek to 0 or below is silent; others raise STD_ERR_701 through the
                    // main view model.
                    if (position > 0.0)
                    {
                        this.SetError(StandardError.STD_ERR_701);
                    }
                }
            }
        }

        private TimeSpan GetPositionFromDouble(double position)
        {
            // Example: a 200 s duration gives 2 s per percent, so position 25 seeks to 50 s; a
            // zero duration always yields zero.
            double secondsPerPercent = this.CurrentPlayItem.CurrentPosition.Duration.TotalSeconds / 100.00;

            TimeSpan newPosition = TimeSpan.FromSeconds(secondsPerPercent * position);

            return newPosition;
        }


        /// <summary>
        /// Dropped silently when no main view model is set.
        /// </summary>
        public void SetError(StandardError eCode)
        {
            if (this.mainViewModel != null)
                this.mainViewModel.SetError(eCode);

        }
        #endregion//DMR

        #region Playto Timer
        /// <summary>
        /// Blink tick: disables itself first and re-enables only while the panel is Ready and
        /// DmrModel.PlayToName equals Nickname, swapping the opacities every 500 ms; otherwise it
        /// restores 1 and 0 and stays off. Exceptions are swallowed.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                dispatcherTimer.IsEnabled = false;

                if (dmrViewState != DmrViewState.Ready)
                {
                    PlayToOpacity1 = 1;
                    PlayToOpacity2 = 0;

                    return;
                }



                if (DmrModel.PlayToName == Nickname)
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

        public string PlayToName
        {
            get
            {
                return playToName;
            }

            set
            {
                playToName = value;
                // Enabling the timer starts the blink check; no change notification is raised for
                // PlayToName.
                dispatcherTimer.IsEnabled = true;

            }
        }

        public double PlayToOpacity1
        {
            get
            {
                return playToOpacity1;
            }

            set
            {
                playToOpacity1 = value;

                OnPropertyChanged("PlayToOpacity1");
            }
        }
        public double PlayToOpacity2
        {
            get
            {
                return playToOpacity2;
            }

            set
            {
                playToOpacity2 = value;

                OnPropertyChanged("PlayToOpacity2");
            }
        }
        #endregion

        public void PlayListItemSelectAllCh()
        {
            // Pure forward; MainViewModel must be set.
            mainViewModel.PlayListItemSelectAllCh();
        }

        /// <summary>
        /// Records listItem as unavailable only when DmrModel.FileDisable reports true for
        /// itemIndex; exceptions are swallowed.
        /// </summary>
        public void PlayListFileError(DMRItem dmr, PlayListItem listItem, int itemIndex)
        {
            try
            {
                if (DmrModel.FileDisable(dmr, itemIndex))
                {
                    PlayListFileAdd(listItem);
                }
            }
            catch { }
        }

        public string DmrPlayItemServerName
        {
            get
            {
                return _dmrPlayItemServerName;
            }
            set
            {
                _dmrPlayItemServerName = value;
            }
        }

        public void PlayPhoToTimer(double playTimer)
        {
            try
            {
                // Forwards the photo interval to DmrModel; exceptions are swallowed.
                DmrModel.PlayPhoToTimer(playTimer);
            }
            catch { }
        }

        public void ServerFileDelete(string serverName)
        {
            // Forwards to DmrModel without local bookkeeping.
            DmrModel.ServerFileDelete(serverName);
        }

        /// <summary>
        /// Items DmrModel disables for the server are added if not already present; a failure part
        /// way keeps the earlier adds.
        /// </summary>
        public void ServerFileDisable(string serverName)
        {
            try
            {
                IEnumerable<PlayListItem> listItems = DmrModel.PlayListItemDisable(serverName);

                foreach (var item in listItems)
                {
                    if (!PlayListFileStatus.ContainsKey(item))
                    {
                        PlayListFileAdd(item);
                    }
                }

            }
            catch { }
        }

        /// <summary>
        /// Null or unknown items return false.
        /// </summary>
        public bool IsPlayListFile(PlayListItem pItem)
        {
            try
            {
                if (pItem != null)
                {
                    if (PlayListFileStatus.ContainsKey(pItem))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public int PlayListFileCount()
        {
            try
            {
                // Number of entries currently marked unavailable.
                return PlayListFileStatus.Count;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Null is ignored and TryAdd ignores duplicates.
        /// </summary>
        public void PlayListFileAdd(PlayListItem pItem)
        {
            if (pItem != null)
            {
                PlayListFileStatus.TryAdd(pItem, true);
            }
        }

        /// <summary>
        /// Removes the entry if present and discards the stored value; null is ignored and
        /// exceptions are swallowed.
        /// </summary>
        public void PlayListFileRemoved(PlayListItem pItem)
        {
            try
            {
                if (pItem != null)
                {
                    if (PlayListFileStatus.ContainsKey(pItem))
                    {
                        bool b;
                        PlayListFileStatus.TryRemove(pItem, out b);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Plain flag with no change notification.
        /// </summary>
        public bool IsNoFile
        {
            get { return _noFile; }
            set { _noFile = value; }
        }

        /// <summary>
        /// Subtitle flags: start defaults to true and enabled to false; both are plain fields
        /// without notifications.
        /// </summary>
        private bool _videoSubtitlesStart = true;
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
