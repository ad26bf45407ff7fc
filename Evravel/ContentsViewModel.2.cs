/*
 * Runs the content browser pane. It exposes commands for view switching, search, refresh and
 * select-all, and keeps a CollectionViewSource over LibraryContainer items. That view is narrowed
 * by the server chosen in cb_serverlists, by the search text and, in album mode, by the selected
 * cover. Items enter through ChangeContentCollectionView or RefreshContentCollectionView. These
 * replace the view's Source, after which file and server counts, album covers and the empty-result
 * message are recomputed. View and content-type changes rebuild the sort combo box and store the
 * chosen view in OptionProperties. The play-queue methods copy items into a DMRItem's QueueList.
 * The public control fields are dereferenced without checks, so they must be assigned before any
 * command or setter here runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using CoverFlowLib;
using DMCStack;
using DMCStack.Common;
using DMCStack.MediaServer;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using Evravel.Models;
using Evravel.ViewModels;
using Evravel.ViewUtils;
using Evravel.Views;
using SmartShare.Properties;
using SmartShare.ViewUtils;

namespace Evravel
{
    /// <summary>
    /// Signature of ContentTypeChanged; the CurrentContentType setter raises it with the new type
    /// as its last step, after sort items and album state have been reset.
    /// </summary>
    public delegate void ContentTypeChange(ContentType contentType);

    /// <summary>
    /// Signature of ViewBaseTypeChanged; ChangeView raises it after the new view, radio button and
    /// persisted option are in place.
    /// </summary>
    public delegate void ViewBaseTypeChange(ViewType viewType);

    public class ContentsViewModel : ViewModelBase
    {
        private LoggingMessageControl logger = LoggingMessageControl.Instance;

        /// <summary>
        /// Subscribers run synchronously inside the CurrentContentType setter, so a handler sees
        /// the sort combo already rebuilt for the new type.
        /// </summary>
        public event ContentTypeChange ContentTypeChanged;
        public event ViewBaseTypeChange ViewBaseTypeChanged;
        /// <summary>
        /// Backing fields for the command properties below; each is created on first read and then
        /// reused.
        /// </summary>
        DelegateCommand _searchContents;
        DelegateCommand _searchTextClear;
        DelegateCommand _viewChangeToTile;
        DelegateCommand _viewChangeToAlbum;
        DelegateCommand _viewChangeToList;
        DelegateCommand _viewChangeToGrid;
        DelegateCommand _refresh;
        DelegateCommand<bool> _toggleSelectDeselectAll;

        /// <summary>
        /// Lazily creates the command once, so every binding that reads Refresh shares the same
        /// DelegateCommand instance.
        /// </summary>
        public ICommand Refresh
        {
            get
            {
                if (_refresh == null)
                {
                    _refresh = new DelegateCommand(OnRefresh);
                }
                return _refresh;
            }
        }

        public ICommand SearchContents
        {
            get
            {
                if (_searchContents == null)
                {
                    _searchContents = new DelegateCommand(OnSearchContents);
                }
                return _searchContents;
            }
        }

        public ICommand SearchTextClear
        {
            get
            {
                if (_searchTextClear == null)
                {
                    _searchTextClear = new DelegateCommand(OnSearchTextClear);
                }
                return _searchTextClear;
            }
        }

        public ICommand ViewChangeToTile
        {
            get
            {
                if (_viewChangeToTile == null)
                {
                    _viewChangeToTile = new DelegateCommand(OnViewChangeToTile);
                }
                return _viewChangeToTile;
            }
        }

        public ICommand ViewChangeToAlbum
        {
            get
            {
                if (_viewChangeToAlbum == null)
                {
                    _viewChangeToAlbum = new DelegateCommand(OnViewChangeToAlbum);
                }
                return _viewChangeToAlbum;
            }
        }

        public ICommand ViewChangeToList
        {
            get
            {
                if (_viewChangeToList == null)
                {
                    _viewChangeToList = new DelegateCommand(OnViewChangeToList);
                }
                return _viewChangeToList;
            }
        }

        public ICommand ViewChangeToGrid
        {
            get
            {
                if (_viewChangeToGrid == null)
                {
                    _viewChangeToGrid = new DelegateCommand(OnViewChangeToGrid);
                }
                return _viewChangeToGrid;
            }
        }

        /// <summary>
        /// The bool parameter picks the path in OnToggleSelectDeselectAll: true selects every item,
        /// false clears the selection.
        /// </summary>
        public ICommand ToggleSelectDeselectAll
        {
            get
            {
                if (_toggleSelectDeselectAll == null)
                {
                    _toggleSelectDeselectAll = new DelegateCommand<bool>(OnToggleSelectDeselectAll);
                }
                return _toggleSelectDeselectAll;
            }
        }

        /// <summary>
        /// Goes through the SelectAllButtonContent setter, so the button's bound state is notified
        /// as well as stored.
        /// </summary>
        public void ChangeSelectAllButtonName(bool selectAll)
        {
            SelectAllButtonContent = selectAll;
        }

        /// <summary>
        /// Applies the current search text at once instead of waiting for the two-second debounce
        /// that the StrSearchText setter starts.
        /// </summary>
        protected void OnSearchContents()
        {
            SearchTextChanged();
        }

        /// <summary>
        /// Does nothing when the text is already empty. Otherwise, setting StrSearchText also
        /// restarts the debounce timer, so SearchTextChanged runs here and once more about two
        /// seconds later.
        /// </summary>
        public void OnSearchTextClear()
        {
            if (StrSearchText != "")
            {
                StrSearchText = "";
                SearchTextChanged();
            }
        }

        /// <summary>
        /// Each view-change handler follows the same gate: if ShowNetworkWarining returns false,
        /// nothing else happens. The sound plays only when enabled in options, and only then is the
        /// view switched.
        /// </summary>
        protected void OnViewChangeToTile()
        {
            logger.LogMessage("Robin", "ContentsViewModel=>", new object[] { "OnViewChangeToTile" });
            if (!mainViewModel.ShowNetworkWarining())
            {
                return;
            }
            if (OptionProperties.Instance.SoundStatus)
            {
                mainViewModel.PlaySound(Resources.Windows_Startup);
            }
            // ChangeView does the real work; this handler only adds logging, the network gate and
            // the sound.
            ChangeView(ViewType.Tile, true);
        }

        protected void OnViewChangeToAlbum()
        {
            logger.LogMessage("Robin", "ContentsViewModel=>", new object[] { "OnViewChangeToAlbum" });
            if (!mainViewModel.ShowNetworkWarining())
            {
                return;
            }
            if (OptionProperties.Instance.SoundStatus)
            {
                mainViewModel.PlaySound(Resources.Windows_Startup);
            }
            ChangeView(ViewType.Album, true);
        }

        protected void OnViewChangeToList()
        {
            logger.LogMessage("Robin", "ContentsViewModel=>", new object[] { "OnViewChangeToList" });
            if (!mainViewModel.ShowNetworkWarining())
            {
                return;
            }
            if (OptionProperties.Instance.SoundStatus)
            {
                mainViewModel.PlaySound(Resources.Windows_Startup);
            }
            ChangeView(ViewType.List, true);
        }

        protected void OnViewChangeToGrid()
        {
            logger.LogMessage("Robin", "ContentsViewModel=>", new object[] { "OnViewChangeToGrid" });
            if (!mainViewModel.ShowNetworkWarining())
            {
                return;
            }
            if (OptionProperties.Instance.SoundStatus)
            {
                mainViewModel.PlaySound(Resources.Windows_Startup);
            }
            ChangeView(ViewType.Grid, true);
        }

        /// <summary>
        /// Uses the same network and sound gate as the view handlers, then hands the whole refresh
        /// to the main view model's RefreshRenderer.
        /// </summary>
        public void OnRefresh()
        {
            if (!mainViewModel.ShowNetworkWarining())
            {
                return;
            }
            if (OptionProperties.Instance.SoundStatus)
            {
                mainViewModel.PlaySound(Resources.Windows_Startup);
            }
            Debug.WriteLine("XYZ Start OnRefresh");
            FileLogger.Instance.Log(LogLevel.Info, "XYZ TEST LOG ::: XYZ Start OnRefresh");
            mainViewModel.RefreshRenderer(true);
        }

        /// <summary>
        /// The select path fills HitResultList with every item of the current, filtered and sorted
        /// view. The deselect path empties it. Both refresh the information panel so its counts
        /// follow the selection.
        /// </summary>
        protected void OnToggleSelectDeselectAll(bool selectAll)
        {
            Debug.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            if (!mainViewModel.ShowNetworkWarining())
            {
                return;
            }
            if (OptionProperties.Instance.SoundStatus)
            {
                mainViewModel.PlaySound(Resources.Windows_Startup);
            }
            if (selectAll)
            {
                ContentsView.SelectAll();
                ContentViewWin.ContentInfomationVisibleControl();
                SelectAllButtonContent = true;
                // A null argument makes AddHitResult copy every item in view order instead of
                // matching against a selection.
                AddHitResult(null);
                return;
            }
            ContentsView.UnselectAll();
            ContentViewWin.ContentInfomationVisibleControl();
            SelectAllButtonContent = false;
            // Clearing the list rather than rebuilding it keeps HitResultList in step with the now
            // empty ListView selection.
            HitResultList.Clear();
        }

        /// <summary>
        /// Passed to OnToggleSelectDeselectAll by the CurrentContentType setter; while it is false,
        /// each content type change takes the deselect path.
        /// </summary>
        bool _deselectAll;
        ObservableCollection<DMRItem> _dmrItems;
        CollectionViewSource _contentCollectionView;
        /// <summary>
        /// Full unfiltered list from the last ChangeContentCollectionView call.
        /// RefreshContentCollectionView re-filters this by the selected server, so it must be set
        /// first.
        /// </summary>
        ObservableCollection<LibraryContainer> tempcontentCollectionView;
        ContentType _currentContentType;
        /// <summary>
        /// Starts as None, so the first ChangeView call always counts as a change of view.
        /// </summary>
        ViewType _currentViewType = ViewType.None;
        ContentInformation _contentInfo;
        /// <summary>
        /// Debounce timer created by the StrSearchText setter; each keystroke restarts it so
        /// filtering runs only after typing pauses.
        /// </summary>
        public DispatcherTimer StrSearchTextTimer;

        public StackPanel StatusMessageBar;
        /// <summary>
        /// Used by the CurrentContentType setter to scroll the list back to the top and by
        /// InitContent to switch a renderer's panel view.
        /// </summary>
        public DmrViewModel dmrViewModel;
        public Evravel.Views.ContentsView ContentViewWin;
        public StackPanel Progressbar;
        public ListView ContentsView;
        public Window MainWindow;
        public Style GridViewItemStyle;
        public Style ListVIewItemStyle;
        public ComboBox SortComboBox;
        public ViewBase TileView;
        public ViewBase ListView;
        public ViewBase GridView;
        public ViewBase AlbumView;
        public ViewBase MovieGridView;
        public ViewBase PhotoGridView;
        public ViewBase MusicGridView;
        public ViewBase MovieListView;
        public ViewBase PhotoListView;
        public ViewBase MusicListView;
        public RadioButton TileRadioButton;
        public RadioButton ListRadioButton;
        public RadioButton GridRadioButton;
        public ElementFlowEx AlbumList;
        public RadioButton AlbumRadioButton;
        public bool isOnline;
        ScrollBarVisibility isListViewScrollBarVisibility;
        /// <summary>
        /// Item count seen on the previous CoverFlowItemTimer tick; a change in it is what triggers
        /// an album refresh.
        /// </summary>
        int ContentItemCount;
        /// <summary>
        /// Set after the first time album view is shown, so SetChangeCoverFlowItem(-1) runs only on
        /// that first entry.
        /// </summary>
        bool ClickAlbumListView;
        /// <summary>
        /// Raised at the start of ChangeView and cleared just before ViewBaseTypeChanged fires, so
        /// the event is raised once per call.
        /// </summary>
        bool changeViewState;
        /// <summary>
        /// While true, SortDescriptionsChange returns at once and the current sort is left
        /// unchanged.
        /// </summary>
        bool HeaderSortChecked;

        ListBoxItem _comboboxSelectedItem;

        /// <summary>
        /// Setting a non-null item notifies the binding and re-sorts by the item's content text. A
        /// null item is stored but changes neither the sort nor the notification. Any exception
        /// from sorting is swallowed.
        /// </summary>
        public ListBoxItem ComboboxSelectedItem
        {
            get
            {
                return _comboboxSelectedItem;
            }
            set
            {
                try
                {
                    _comboboxSelectedItem = value;

                    if (null != _comboboxSelectedItem)
                    {
                        OnPropertyChanged("ComboboxSelectedItem");
                        SortDescriptionsChange(_comboboxSelectedItem.Content.ToString());
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Empty means no search: SetSearchItem accepts every item and SearchTextChanged detaches
        /// the search filter.
        /// </summary>
        string _strSearchText = "";

        /// <summary>
        /// Plain property with no change notification; the counting methods write into the object
        /// it holds and return early while it is null.
        /// </summary>
        public ContentInformation ContentInfo
        {
            get
            {
                return _contentInfo;
            }
            set
            {
                _contentInfo = value;
            }
        }

        /// <summary>
        /// Debounces search. Each set notifies the binding, then stops and restarts a two-second
        /// timer, whose tick stops itself and calls SearchTextChanged. Typing "abc" with
        /// half-second gaps gives a single SearchTextChanged two seconds after the "c".
        /// </summary>
        public string StrSearchText
        {
            get
            {
                return _strSearchText;
            }
            set
            {
                _strSearchText = value;
                OnPropertyChanged("StrSearchText");

                if (_strSearchText.Length >= 0)
                {
                    if (StrSearchTextTimer == null)
                    {
                        // The timer and its Tick handler are created once, on first use, so
                        // repeated sets never stack handlers. DispatcherTimer binds to the current
                        // thread's dispatcher, so the first set should come from the UI thread.
                        StrSearchTextTimer = new DispatcherTimer();
                        StrSearchTextTimer.Interval = new TimeSpan(0, 0, 2);

                        StrSearchTextTimer.Tick += (s, e) =>
                        {
                            StrSearchTextTimer.Stop();
                            SearchTextChanged();
                        };
                    }

                    // Stop followed by Start resets the elapsed time, which is what turns a burst
                    // of sets into one delayed search.
                    StrSearchTextTimer.Stop();
                    StrSearchTextTimer.Start();
                }
            }
        }

        /// <summary>
        /// Counts distinct server names in the given list and stores the result as the server
        /// count. Items from servers A, A and B give 2. Names are compared by equality, whereas
        /// ServerCountChange compares UniqueDeviceName.
        /// </summary>
        public void DefaultContentServerChange(ObservableCollection<LibraryContainer> list)
        {
            if (null == ContentInfo)
            {
                return;
            }

            List<string> serverList = new List<string>();
            bool isAdd;
            foreach (LibraryContainer item in list)
            {
                isAdd = false;
                // Linear scan of names already collected; isAdd marks a name seen before so it is
                // counted once.
                foreach (var ServerName in serverList)
                {
                    if (ServerName == item.Server.Name)
                    {
                        isAdd = true;
                    }
                }
                if (!isAdd)
                {
                    serverList.Add(item.Server.Name);
                }
            }
            ContentInfo.NumberOfCount_Server = serverList.Count;
        }

        /// <summary>
        /// Counts the items in the given list as the file count. It then decides whether the
        /// empty-content message shows, using the same rule as ContentCountChange.
        /// </summary>
        public void DefaultContentCountChange(ObservableCollection<LibraryContainer> list)
        {
            if (null == ContentInfo)
            {
                return;
            }

            int cnt = 0;
            foreach (LibraryContainer item in list)
            {
                ++cnt;
            }
            ContentInfo.NumberOfCount_Files = cnt;

            // The message flag is touched only after at least one server search has run, no server
            // refresh is in progress and aggregation has finished. It is then shown when there are
            // zero files and the loading canvas is not visible, and hidden otherwise.
            if (mainViewModel.ServerSearchCnt != 0 && !mainViewModel.ServerRefresh && mainViewModel.IsServerAggregationCompleted)
            {
                if (ContentInfo.NumberOfCount_Files == 0 && ContentViewWin.ContentsLoadCanvas.Visibility != System.Windows.Visibility.Visible)
                {
                    ContentViewWin.IsShowContentCountErrorMsg = true;
                    return;
                }
                else
                {
                    ContentViewWin.IsShowContentCountErrorMsg = false;
                }
            }
        }

        /// <summary>
        /// Counts distinct servers, by UniqueDeviceName, among the items the view currently
        /// exposes. Because View applies the search and album filters, a search can lower this
        /// count.
        /// </summary>
        public void ServerCountChange()
        {
            if (null == ContentInfo)
            {
                return;
            }

            List<Server> serverList = new List<Server>();
            bool isAdd;
            foreach (LibraryContainer item in ContentCollectionView.View)
            {
                isAdd = false;
                foreach (var uniqueDeviceName in serverList)
                {
                    if (item.Server.UniqueDeviceName == uniqueDeviceName.UniqueDeviceName)
                    {
                        isAdd = true;
                    }
                }
                if (!isAdd)
                {
                    serverList.Add(item.Server);
                }
            }
            ContentInfo.NumberOfCount_Server = serverList.Count;
        }

        /// <summary>
        /// Puts the given server name into the tooltip of the first combo entry whose label equals
        /// the My Computer resource string; entries after it are not examined.
        /// </summary>
        public void SetMyServerName(string serverName)
        {
            foreach (ComboBoxItem item in ContentViewWin.cb_serverlists.Items)
            {
                if (item.Content.ToString() == Resources.resource_str_MyComputer)
                {
                    item.ToolTip = serverName;
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the server combo on the UI thread through BeginInvoke, so the method returns
        /// before the combo changes. The steps are: rename the MYCOMPUTER tag to the local uuid,
        /// seed the two fixed entries when the combo is empty, add missing servers, then drop
        /// entries whose server has gone.
        /// </summary>
        public void ServerItemChange()
        {
            if (null == ContentInfo)
            {
                return;
            }

            ContentViewWin.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Local server id in the form used by Server.UniqueDeviceName. The MYCOMPUTER tag
                // is replaced only when GetUUID returned something beyond this bare prefix.
                string uuid = "uuid:" + DMSSQLControl.Instance.GetUUID();

                foreach (ComboBoxItem item in ContentViewWin.cb_serverlists.Items)
                {
                    if (item.Tag == "MYCOMPUTER" && uuid != "uuid:")
                    {
                        item.Tag = uuid;
                    }
                }

                // An empty combo gets All Content at index 0 and My Computer at index 1. Index 1
                // becomes the selection, so the local library is shown first.
                if (ContentViewWin.cb_serverlists.Items.Count == 0)
                {
                    ComboBoxItem _ContentAll = new ComboBoxItem();
                    _ContentAll.Content = Resources.resource_str_AllContent;
                    _ContentAll.ToolTip = Resources.resource_str_AllContent;
                    _ContentAll.Tag = "ALLCONTENT";
                    ContentViewWin.cb_serverlists.Items.Add(_ContentAll);

                    ComboBoxItem _MyComputer = new ComboBoxItem();
                    _MyComputer.Content = Resources.resource_str_MyComputer;
                    _MyComputer.ToolTip = DMSSetting.GetDMSName();
                    _MyComputer.Tag = "MYCOMPUTER";
                    ContentViewWin.cb_serverlists.Items.Add(_MyComputer);

                    ContentViewWin.cb_serverlists.SelectedIndex = 1;
                }

     
                // add item
                bool isExistItem;
                // A server is skipped when an entry already carries its UniqueDeviceName, or when
                // it is the local server itself, which the My Computer entry already stands for.
                foreach (Server server in mainViewModel.Servers)
                {
                    isExistItem = false;
                    foreach (ComboBoxItem listBoxItem in ContentViewWin.cb_serverlists.Items)
                    {
                        if (server.UniqueDeviceName == listBoxItem.Tag as string || server.UniqueDeviceName == uuid)
                        {
                            isExistItem = true;
                            break;
                        }
                    }
                    if (!isExistItem)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = server.Name;
                        item.ToolTip = server.Name;
                        item.Tag = server.UniqueDeviceName;

                        ContentViewWin.cb_serverlists.Items.Add(item);
                    }
                }


                // remove item
                if (ContentViewWin.cb_serverlists.Items.Count > 2)
                {
                    // Runs only when entries beyond the two fixed ones exist. Removals are
                    // collected first and applied afterwards, because Items cannot change while it
                    // is being enumerated.
                    List<ComboBoxItem> removeItemTempList = new List<ComboBoxItem>();

                    bool isDeviceExist;
                    foreach (ComboBoxItem listBoxItem in ContentViewWin.cb_serverlists.Items)
                    {
                        isDeviceExist = false;
                        foreach (Server server in mainViewModel.Servers)
                        {
                            if (server.UniqueDeviceName == listBoxItem.Tag as string)
                            {
                                isDeviceExist = true;
                                break;
                            }
                        }
                        // An entry is removed when no current server matches its tag, unless it is
                        // All Content, My Computer or the local uuid entry.
                        if (!isDeviceExist && listBoxItem.Tag != "ALLCONTENT" && !(listBoxItem.Tag as string).Contains("MYCOMPUTER") && !(listBoxItem.Tag as string).Contains(uuid))
                        {
                            removeItemTempList.Add(listBoxItem);
                        }
                    }
                    try
                    {
                        foreach (ComboBoxItem removeItem in removeItemTempList)
                        {
                            // If the entry being removed is selected, selection moves to My
                            // Computer first, so the combo never keeps a vanished server selected.
                            if (ContentViewWin.cb_serverlists.SelectedItem != null && (ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag as string == removeItem.Tag as string)
                            {
                                ContentViewWin.cb_serverlists.SelectedIndex = 1;
                                ContentViewWin.cb_serverlists.Items.Remove(removeItem);
                            }
                            else
                            {
                                ContentViewWin.cb_serverlists.Items.Remove(removeItem);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure while removing entries is shown to the user as a message box
                        // with the full exception text.
                        MessageBox.Show(e.ToString());
                    }
                }
            }));
        }

        /// <summary>
        /// Same as DefaultContentCountChange, but counts what the view currently exposes after the
        /// search and album filters, not a passed-in list.
        /// </summary>
        public void ContentCountChange()
        {
            if (null == ContentInfo)
            {
                return;
            }

            int cnt = 0;
            foreach (LibraryContainer item in ContentCollectionView.View)
            {
                ++cnt;
            }
            ContentInfo.NumberOfCount_Files = cnt;

            if (mainViewModel.ServerSearchCnt != 0 && !mainViewModel.ServerRefresh && mainViewModel.IsServerAggregationCompleted)
            {
                if (ContentInfo.NumberOfCount_Files == 0 && ContentViewWin.ContentsLoadCanvas.Visibility != System.Windows.Visibility.Visible)
                {
                    ContentViewWin.IsShowContentCountErrorMsg = true;
                    return;
                }
                else
                {
                    ContentViewWin.IsShowContentCountErrorMsg = false;
                }
            }
        }

        /// <summary>
        /// After this call, AlbumList_ChangeCoverItem runs each time the cover flow's selected
        /// cover changes.
        /// </summary>
        public void SetAlbumListEvent()
        {
            AlbumList.ChangeCoverItem += new CoverFlowLib.SelectedChangeItem(AlbumList_ChangeCoverItem);
        }

        /// <summary>
        /// In album view, stores the chosen cover and re-registers the album filter so the list
        /// re-filters on the new album. temp_Filter, which rejects everything, is attached while
        /// the album filter is removed and re-added, so at least one handler stays attached
        /// throughout. Outside album view both handlers are detached and all items return.
        /// </summary>
        void AlbumList_ChangeCoverItem(Cover item)
        {
            if (this.CurrentViewType == ViewType.Album)
            {
                CurrentAlbum = item;
                ContentCollectionView.Filter += new FilterEventHandler(temp_Filter);
                ContentCollectionView.Filter -= new FilterEventHandler(_contentCollectionView_Filter);
                ContentCollectionView.Filter += new FilterEventHandler(_contentCollectionView_Filter);
                ContentCollectionView.Filter -= new FilterEventHandler(temp_Filter);
            }
            else
            {
                ContentCollectionView.Filter -= new FilterEventHandler(_contentCollectionView_Filter);
                ContentCollectionView.Filter -= new FilterEventHandler(temp_Filter);
            }
        }
        /// <summary>
        /// Clears the album selection and detaches the album filter. It is called on every content
        /// type change and when leaving album view.
        /// </summary>
        public void ResetAlbumListEvent()
        {
            CurrentAlbum = new Cover();
            ContentCollectionView.Filter -= new FilterEventHandler(_contentCollectionView_Filter);
        }

        /// <summary>
        /// Transient filter that rejects every item; AlbumList_ChangeCoverItem attaches it only
        /// while it swaps the album filter.
        /// </summary>
        void temp_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = false;
        }

        /// <summary>
        /// Keeps items whose Album equals the current cover's name and runs the search check on
        /// those. An item on a different album is rejected without being searched. CurrentAlbum
        /// must not be null.
        /// </summary>
        void _contentCollectionView_Filter(object sender, FilterEventArgs e)
        {
            LibraryContainer item = e.Item as LibraryContainer;

            if (item.Album == CurrentAlbum.Name)
            {
                SetSearchItem(e);
            }
            else
            {
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Cover whose Name drives the album filter; ResetAlbumListEvent replaces it with a blank
        /// Cover rather than null so the filter can still read it.
        /// </summary>
        public Cover CurrentAlbum;

        /// <summary>
        /// Items treated as selected for later actions; AddHitResult fills it in view order and the
        /// deselect path clears it.
        /// </summary>
        ObservableCollection<LibraryContainer> _hitResultList = new ObservableCollection<LibraryContainer>();
        public ObservableCollection<LibraryContainer> HitResultList
        {
            get
            {
                return _hitResultList;
            }
            set
            {
                _hitResultList = value;
            }
        }
        /// <summary>
        /// The last list handed to the view when a server entry was selected; it is left unchanged
        /// when no server entry is selected yet.
        /// </summary>
        public ObservableCollection<LibraryContainer> CurrentViewItems = new ObservableCollection<LibraryContainer>();

        /// <summary>
        /// Ensures ShowFilter is attached only once, on the first assignment of
        /// ContentCollectionView.
        /// </summary>
        bool _initContentCollectionFilterEventFlag;

        /// <summary>
        /// Five-second poll that checks album view for item-count changes; it runs for the life of
        /// the object and ticks in every view.
        /// </summary>
        private DispatcherTimer CoverFlowItemTimer = new DispatcherTimer();
        bool _selectAllButtonContent = false;
        /// <summary>
        /// Sort direction shared by SortDescriptionsChange and the header arrows. It starts
        /// descending and is flipped by SortHeaderChange when the selected column's header is
        /// clicked again.
        /// </summary>
        private ListSortDirection Direction = ListSortDirection.Descending;
        public bool SelectAllButtonContent
        {
            get
            {
                return _selectAllButtonContent;
            }
            set
            {
                _selectAllButtonContent = value;
                OnPropertyChanged("SelectAllButtonContent");
            }
        }

        public MainViewModel _mainViewModel;
        /// <summary>
        /// Assigning the main view model subscribes to its PropertyChanged so that IsOnline here
        /// mirrors IsOnline there.
        /// </summary>
        public MainViewModel mainViewModel
        {
            get
            {
                return _mainViewModel;
            }
            set
            {
                _mainViewModel = value;
                if (_mainViewModel != null)
                {
                    _mainViewModel.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == "IsOnline")
                        {
                            IsOnline = mainViewModel.IsOnline;
                        }
                    };
                }
            }
        }
        public ObservableCollection<DMRItem> DmrItems
        {
            get
            {
                return _dmrItems;
            }
            set
            {
                _dmrItems = value;
                OnPropertyChanged("DmrItems");
            }
        }

        /// <summary>
        /// The setter relies on _contentInfo, dmrViewModel, ContentsView and SortComboBox being
        /// assigned. Its order is: store the type, reset the selection, scroll to the top, notify
        /// the dependent bindings, rebuild sort choices, clear the album filter, and finally raise
        /// ContentTypeChanged.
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
                _contentInfo.CurrentContentType = _currentContentType;
                OnToggleSelectDeselectAll(_deselectAll);
                dmrViewModel.SetScrollViewerPosition(0, ContentsView as DependencyObject);

                OnPropertyChanged("CurrentContentType");
                OnPropertyChanged("ContentTypeText");
                OnPropertyChanged("SearchWatermarkText");
                OnPropertyChanged("IsAlbumViewState");

                ChangeSortItems();
                ResetAlbumListEvent();
                if (null != ContentTypeChanged)
                {
                    ContentTypeChanged(_currentContentType);
                }
            }
        }

        /// <summary>
        /// Setting the view type rebuilds the sort choices, because Grid offers a different list.
        /// It then defers GridViewReSize through a one-millisecond DispatcherTimer, so the resize
        /// runs after the current dispatcher work. Each set creates its own timer, which stops
        /// after one tick.
        /// </summary>
        public ViewType CurrentViewType
        {
            get
            {
                return _currentViewType;
            }
            set
            {
                _currentViewType = value;

                ChangeSortItems();

                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, 1);
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    ContentViewWin.GridViewReSize();
                };
                timer.Start();
            }
        }

        /// <summary>
        /// Returns fixed English keys rather than localized text. ListViewHeaderChanged compares
        /// against these keys to pick a grid. Any type other than Photo or Music yields Movie.
        /// </summary>
        public string ContentTypeText
        {
            get
            {
                switch (_currentContentType)
                {
                    case ContentType.Movie:
                        {
                            return ("Movie");
                        }
                    case ContentType.Photo:
                        {
                            return ("Photo");
                        }
                    case ContentType.Music:
                        {
                            return ("Music");
                        }
                    default:
                        {
                            return ("Movie");
                        }
                }
            }
        }

        /// <summary>
        /// Stores the full list for later re-filtering, then narrows it by the selected server.
        /// With three items from servers X, Y and X and entry X selected, the view gets a new
        /// collection of two. All Content passes the list through unchanged.
        /// </summary>
        public void ChangeContentCollectionView(ObservableCollection<LibraryContainer> items)
        {
            tempcontentCollectionView = items;

            // Before any server entry is selected, a fresh CollectionViewSource is created. Its
            // first assignment attaches ShowFilter through the ContentCollectionView setter.
            if (ContentViewWin.cb_serverlists.SelectedItem == null)
            {
                ContentCollectionView = new CollectionViewSource();
                ContentCollectionView.Source = items;
                return;
            }
            else if (((ComboBoxItem)ContentViewWin.cb_serverlists.SelectedItem).Tag.ToString().ToUpperInvariant() != "ALLCONTENT")
            {
                ObservableCollection<LibraryContainer> sortItems = new ObservableCollection<LibraryContainer>();
                foreach (LibraryContainer item in items)
                {
                    // Tag and UniqueDeviceName are compared exactly, so case matters here even
                    // though the All Content test above is case-insensitive.
                    if (((ComboBoxItem)ContentViewWin.cb_serverlists.SelectedItem).Tag.ToString() == item.Server.UniqueDeviceName)
                    {
                        sortItems.Add(item);
                    }
                }
                ContentCollectionView.Source = sortItems;
                CurrentViewItems = sortItems;

                return;
            }
            else
            {
                ContentCollectionView.Source = items;
                CurrentViewItems = items;
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread through Dispatcher.Invoke, so a worker thread can
        /// call it and waits until the view is updated. It re-filters the stored full list by
        /// server, then recomputes counts, album covers and the empty-content message.
        /// </summary>
        public void RefreshContentCollectionView()
        {
            ContentViewWin.Dispatcher.Invoke(new Action(() =>
            {
                SetRefreshState();

                // A selection that is not a ComboBoxItem, null included, stops the refresh before
                // any source changes.
                if (!(ContentViewWin.cb_serverlists.SelectedItem is ComboBoxItem))
                {
                    return;
                }
                if (null == ContentViewWin.cb_serverlists.SelectedItem)
                {
                    return;
                }
                if (((ComboBoxItem)ContentViewWin.cb_serverlists.SelectedItem).Tag.ToString().ToUpperInvariant() != "ALLCONTENT")
                {
                    ObservableCollection<LibraryContainer> sortItems = new ObservableCollection<LibraryContainer>();

                    bool isEnter = false;
                    try
                    {

                        // Locks the same object as SortHeaderChange, so server filtering and
                        // header sorting do not interleave. The lock is released in finally only
                        // if it was taken.
                        Monitor.Enter(ContentCollectionView, ref isEnter);


                        foreach (LibraryContainer item in tempcontentCollectionView)
                        {
                            if (((ComboBoxItem)ContentViewWin.cb_serverlists.SelectedItem).Tag.ToString() == item.Server.UniqueDeviceName)
                            {
                                sortItems.Add(item);
                            }
                        }
                    }
                    finally
                    {
                        if (isEnter)
                        {
                            Monitor.Exit(ContentCollectionView);
                        }
                    }
                    string uuid = "uuid:" + DMSSQLControl.Instance.GetUUID();
                    ComboBoxItem selecteditem = (ComboBoxItem)ContentViewWin.cb_serverlists.SelectedItem;
                    // For the local library, whether My Computer or the uuid entry, the empty
                    // message follows whether the filtered list has items. A remote server's entry
                    // is left to the general rule below.
                    if ((selecteditem.Tag as string).Contains("MYCOMPUTER") || (selecteditem.Tag as string).Contains(uuid))
                    {
                        if (sortItems.Count == 0)
                        {
                            ContentViewWin.IsShowContentCountErrorMsg = true;
                        }
                        else
                        {
                            ContentViewWin.IsShowContentCountErrorMsg = false;
                        }
                    }
                    ContentCollectionView.Source = sortItems;
                }
                else
                {
                    ContentCollectionView.Source = tempcontentCollectionView;
                }

                // Counts are taken after the Source swap, so they reflect the newly filtered view.
                ContentCountChange();
                ServerCountChange();

                if (CurrentViewType == ViewType.Album)
                {
                    AlbumRefresh();
                }
                // The count methods above return early while ContentInfo is null; creating it here
                // gives later calls an object to write to.
                if (null == ContentInfo)
                {
                    ContentInfo = new ContentInformation();
                }
                // Same rule as ContentCountChange: the empty-content message is decided only once
                // searches are done and aggregation has completed.
                if (mainViewModel.ServerSearchCnt != 0 && mainViewModel.ServerRefresh == false && mainViewModel.IsServerAggregationCompleted)
                {
                    if (ContentInfo.NumberOfCount_Files == 0 && ContentViewWin.ContentsLoadCanvas.Visibility != System.Windows.Visibility.Visible)
                    {
                        ContentViewWin.IsShowContentCountErrorMsg = true;
                        return;
                    }
                    else
                    {
                        ContentViewWin.IsShowContentCountErrorMsg = false;
                    }
                }
            }));
        }

        /// <summary>
        /// Only the first assignment attaches ShowFilter and sets FilterCount to 1. Later
        /// assignments just store the new source and notify the binding.
        /// </summary>
        public CollectionViewSource ContentCollectionView
        {
            get
            {
                return _contentCollectionView;
            }
            set
            {
                _contentCollectionView = value;
                if (!_initContentCollectionFilterEventFlag)
                {
                    _initContentCollectionFilterEventFlag = true;
                    InitSortContdition();
                }
                OnPropertyChanged("ContentCollectionView");
            }
        }

        #region Constructor

        #region Variables
        bool _selectAll = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts the cover poll and primes the refresh state. The IsServerRefresh and
        /// RefreshTextState setters call SetRefreshState, whose visibility updates return early
        /// while ContentViewWin is still null.
        /// </summary>
        public ContentsViewModel()
        {
            CoverFlowItemTimer.Interval = new TimeSpan(0, 0, 5);
            CoverFlowItemTimer.Tick += new EventHandler(CoverFlowItemTimer_Tick);
            CoverFlowItemTimer.Start();

            IsFastRefresh = OptionInfo.FastRefresh;
            IsServerRefresh = true;
            RefreshTextState = true;
        }
        #endregion

        #endregion

        /// <summary>
        /// Acts only in album view. It counts the unfiltered source collection and refreshes the
        /// covers only when that count changed or the cover list is empty. Counts of 120 and then
        /// 125 trigger one refresh, and a following tick at 125 does nothing.
        /// </summary>
        void CoverFlowItemTimer_Tick(object sender, EventArgs e)
        {
            if (CurrentViewType != ViewType.Album)
            {
                return;
            }

            int cnt = 0;
            foreach (LibraryContainer item in ContentCollectionView.View.SourceCollection)
            {
                ++cnt;
            }

            if (cnt == ContentItemCount && AlbumList.Count != 0)
            {
                return;
            }
            else
            {
                ContentItemCount = cnt;
                AlbumRefresh();
            }
        }

        /// <summary>
        /// Detaches itself from all three column collections so its own Move calls do not re-enter
        /// it, and re-attaches at the end. It then handles the first two columns whose width is 43
        /// or 10. For the first match at index i, Move(0, i) reinserts the column at index 0 at i;
        /// with [A,B,C,D] and a match at 2 the result is [B,C,A,D]. For the second match, the last
        /// column is moved to its index and scanning stops.
        /// </summary>
        public void ListViewHeaderChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            (MovieGridView as GridView).Columns.CollectionChanged -= ListViewHeaderChanged;
            (PhotoGridView as GridView).Columns.CollectionChanged -= ListViewHeaderChanged;
            (MusicGridView as GridView).Columns.CollectionChanged -= ListViewHeaderChanged;

            GridView view;
            // The grid is chosen from ContentTypeText's fixed keys; anything not Movie or Photo
            // falls to the music grid.
            if (ContentTypeText.Equals("Movie"))
            {
                view = MovieGridView as GridView;
            }
            else if (ContentTypeText.Equals("Photo"))
            {
                view = PhotoGridView as GridView;
            }
            else
            {
                view = MusicGridView as GridView;
            }

            bool isFindFirst = true;
            for (int i = 0; i < view.Columns.Count; i++)
            {
                if (view.Columns[i].Width == 43 || view.Columns[i].Width == 10)
                {
                    if (isFindFirst)
                    {
                        view.Columns.Move(0, i);
                        isFindFirst = false;
                    }
                    else
                    {
                        view.Columns.Move(view.Columns.Count - 1, i);
                        break;
                    }
                }
            }

            (MovieGridView as GridView).Columns.CollectionChanged += ListViewHeaderChanged;
            (PhotoGridView as GridView).Columns.CollectionChanged += ListViewHeaderChanged;
            (MusicGridView as GridView).Columns.CollectionChanged += ListViewHeaderChanged;
        }

        #region Refresh State & RefreshText State
        /// <summary>
        /// Re-notifies the two refresh bindings and recomputes both refresh-text visibilities; the
        /// setters below call it after every change.
        /// </summary>
        public void SetRefreshState()
        {
            OnPropertyChanged("IsServerRefresh");
            OnPropertyChanged("RefreshText");

            RefreshTextVisibilityState();
            CurrentRefreshTextVisibilityState();
        }

        bool isServerRefresh;
        /// <summary>
        /// The getter returns the inverse of the stored field. The constructor stores true, so the
        /// getter then reads false and RefreshTextVisibilityState shows the refresh text while All
        /// Content is selected.
        /// </summary>
        public bool IsServerRefresh
        {
            get
            {
                return !isServerRefresh;
            }
            set
            {
                isServerRefresh = value;
                SetRefreshState();
            }
        }

        bool refreshTextState;
        public bool RefreshTextState
        {
            get
            {
                return refreshTextState;
            }
            set
            {
                refreshTextState = value;
                SetRefreshState();
            }
        }
        /// <summary>
        /// The text shows only with All Content selected and IsServerRefresh reading false;
        /// otherwise it is hidden but keeps its layout space. Any error is logged, not thrown.
        /// </summary>
        public void RefreshTextVisibilityState()
        {
            try
            {
                if (null == ContentViewWin || null == ContentViewWin.tbRefreshTextVisibilityState)
                {
                    return;
                }
                if (null == ContentViewWin.cb_serverlists.SelectedItem)
                {
                    return;
                }
                if (((ComboBoxItem)ContentViewWin.cb_serverlists.SelectedItem).Tag.ToString().ToUpperInvariant() == "ALLCONTENT")
                {
                    ContentViewWin.tbRefreshTextVisibilityState.Visibility =
                        !IsServerRefresh ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                }
                else
                {
                    ContentViewWin.tbRefreshTextVisibilityState.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.Error, "RefreshTextVisibilityState : " + e.ToString());
            }


        }
        /// <summary>
        /// With a specific server selected, the text shows while that server's IsAggregation is
        /// false. It is hidden when the server is aggregating, when no current server matches the
        /// tag, and when All Content is selected.
        /// </summary>
        public void CurrentRefreshTextVisibilityState()
        {
            if (null == ContentViewWin || null == ContentViewWin.tbCurrentRefreshTextVisibilityState)
            {
                return;
            }
            if (null == ContentViewWin.cb_serverlists.SelectedItem)
            {
                return;
            }
            if (((ComboBoxItem)ContentViewWin.cb_serverlists.SelectedItem).Tag.ToString().ToUpperInvariant() != "ALLCONTENT")
            {
                foreach (Server server in _mainViewModel.Servers)
                {
                    if (server.UniqueDeviceName == ((ComboBoxItem)ContentViewWin.cb_serverlists.SelectedItem).Tag.ToString())
                    {
                        ContentViewWin.tbCurrentRefreshTextVisibilityState.Visibility =
                            !server.IsAggregation ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                        return;
                    }
                }
                ContentViewWin.tbCurrentRefreshTextVisibilityState.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ContentViewWin.tbCurrentRefreshTextVisibilityState.Visibility = System.Windows.Visibility.Hidden;
            }

        }

        /// <summary>
        /// Collapsed, taking no space, while RefreshTextState is false; visible otherwise.
        /// </summary>
        public System.Windows.Visibility RefreshText
        {
            get
            {
                if (!refreshTextState)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Read by AddContent: the value "AddTo" marks an append that starts a new queue.
        /// AddContent clears it afterwards, so it applies to one call only.
        /// </summary>
        public string PlayModel { get; set; }

        /// <summary>
        /// Reorders columns to follow a comma-separated list of header tags, starting at index 1.
        /// With columns [Thumb, Title, Size, Date] and "Size,Title", Size moves to 1 and Title then
        /// sits at 2, giving [Thumb, Size, Title, Date]. Unmatched tags use no slot. Parts are not
        /// trimmed, so " Title" does not match. The same GridView is changed in place and returned.
        /// </summary>
        public GridView GetGridViewColumn(GridView gridView, string columnList)
        {
            string[] list = columnList.Split(',');

            int idx = 1; // index 0 번은 ThumbnailColumn 이니까

            foreach (string str in list)
            {
                GridViewColumn column = null;

                foreach (GridViewColumn item in gridView.Columns)
                {
                    if (item.Header is GridViewColumnHeader)
                    {
                        GridViewColumnHeader header = item.Header as GridViewColumnHeader;

                        if (header.Tag != null && header.Tag.ToString() == str)
                        {
                            column = item;
                            break;
                        }
                    }
                }

                if (column != null)
                {
                    gridView.Columns.Move(gridView.Columns.IndexOf(column), idx);
                    ++idx;
                }
            }

            return gridView;
        }

        /// <summary>
        /// Picks the per-type grid layout; a content type other than the three listed leaves
        /// GridView unchanged.
        /// </summary>
        private void ChangeGridView()
        {
            switch (_currentContentType)
            {
                case ContentType.Movie:
                    {
                        GridView = MovieGridView;
                        break;
                    }
                case ContentType.Photo:
                    {
                        GridView = PhotoGridView;
                        break;
                    }
                case ContentType.Music:
                    {
                        GridView = MusicGridView;
                        break;
                    }
            }
        }

        /// <summary>
        /// Picks the per-type list layout; a content type other than the three listed leaves
        /// ListView unchanged.
        /// </summary>
        private void ChangeListView()
        {
            switch (_currentContentType)
            {
                case ContentType.Movie:
                    {
                        ListView = MovieListView;
                        break;
                    }
                case ContentType.Photo:
                    {
                        ListView = PhotoListView;
                        break;
                    }
                case ContentType.Music:
                    {
                        ListView = MusicListView;
                        break;
                    }
            }
        }


        /// <summary>
        /// Switches the list's layout while keeping the scroll position. It records the item at the
        /// top of the screen, shows a wait cursor, clears the select-all state and saves grid
        /// columns before View is replaced. The switch sets the layout, view type, radio button,
        /// item style and album state. It then stores the type per content kind, raises
        /// ViewBaseTypeChanged, and scrolls back to the recorded item.
        /// </summary>
        public void ChangeView(ViewType type, bool refreshType)
        {
            LibraryContainer screenDefaultItem = ContentViewWin.GetCurrentScreenDefaultItem();

            Mouse.SetCursor(Cursors.Wait);
            changeViewState = true;
            ContentViewWin.ViewBaseTypeChanged(type);
            SelectAllButtonContent = false;
            _mainViewModel.SaveGridViewColumn();

            switch (type)
            {
                case ViewType.Tile:

                    ContentsView.View = TileView;
                    // Setting CurrentViewType here rebuilds the sort combo, because Grid offers a
                    // different set of sort keys.
                    CurrentViewType = ViewType.Tile;
                    TileRadioButton.IsChecked = true;
                    ContentsView.ItemContainerStyle = null;
                    // Leaving album view empties the cover flow and detaches the album filter, so
                    // every item is visible again.
                    AlbumList.RemoveAll();
                    ResetAlbumListEvent();
                    IsListViewScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Disabled;
                    break;
                case ViewType.List:
                    ChangeListView();
                    ContentsView.View = ListView;
                    CurrentViewType = ViewType.List;
                    ListRadioButton.IsChecked = true;
                    ContentsView.ItemContainerStyle = ListVIewItemStyle;
                    AlbumList.RemoveAll();
                    ResetAlbumListEvent();
                    IsListViewScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                    break;
                case ViewType.Grid:
                    ChangeGridView();
                    ContentsView.View = GridView;
                    CurrentViewType = ViewType.Grid;
                    GridRadioButton.IsChecked = true;
                    ContentsView.ItemContainerStyle = GridViewItemStyle;
                    AlbumList.RemoveAll();
                    ResetAlbumListEvent();
                    IsListViewScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                    break;
                case ViewType.Album:
                    ContentsView.View = AlbumView;
                    CurrentViewType = ViewType.Album;
                    AlbumRadioButton.IsChecked = true;
                    ContentsView.ItemContainerStyle = GridViewItemStyle;
                    // Builds the covers from the current source before the cover flow is asked to
                    // report its selected item.
                    SetAlbumList();
                    AlbumList.CurrentSelectedItemEvent();
                    if (ClickAlbumListView == false)
                    {
                        AlbumList.SetChangeCoverFlowItem(-1);
                        ClickAlbumListView = true;
                    }
                    IsListViewScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                    break;
            }

            // The view type is stored separately for each content kind, so Movie, Photo and Music
            // each remember their own view.
            if (CurrentContentType == ContentType.Movie)
            {
                OptionProperties.Instance.MovieViewType = type;
            }
            else if (CurrentContentType == ContentType.Photo)
            {
                OptionProperties.Instance.PhotoViewType = type;
            }
            else if (CurrentContentType == ContentType.Music)
            {
                OptionProperties.Instance.MusicViewType = type;
            }

            _mainViewModel.SaveViewType();

            if (null != ViewBaseTypeChanged && changeViewState)
            {
                changeViewState = false;
                ViewBaseTypeChanged(type);
            }
            Mouse.SetCursor(Cursors.Arrow);

            // Scrolls back to the item that was at the top before the switch, when there was one.
            if (null != screenDefaultItem)
            {
                ContentViewWin.SetContentAreaScrollChanged(screenDefaultItem);
            }
        }

        /// <summary>
        /// Rebuilds the covers when the collection changes while music is shown in album view.
        /// </summary>
        void View_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_mainViewModel.CurrentContentType == ContentType.Music && CurrentViewType == ViewType.Album)
            {
                SetAlbumList();
            }
        }

        /// <summary>
        /// Attached by ShowFilter, so each change to the filtered view re-evaluates the not-found
        /// message.
        /// </summary>
        void View_CollectionChanged2(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ContentViewWin.ContentNotfoundMsg();
        }

        /// <summary>
        /// Linear search of the cover flow by Name, returning the position or -1. With names [X,
        /// Y], a cover named Y gives 1.
        /// </summary>
        private int GetAlbumIndex(Cover cover)
        {
            int cnt = 0;
            foreach (Cover item in AlbumList.DataSource)
            {
                if (item.Name == cover.Name)
                {
                    return cnt;
                }
                cnt++;
            }
            return -1;
        }

        /// <summary>
        /// Updates the covers in place instead of rebuilding them; an empty cover list falls back
        /// to a full SetAlbumList. Without search text it adds covers for new album names and drops
        /// covers with no remaining items. With search text it keeps only albums that have at least
        /// one matching item. Both branches then repair the selection, and any error is logged.
        /// </summary>
        private void AlbumRefresh()
        {
            if (AlbumList.Count == 0)
            {
                SetAlbumList();
                ContentViewWin.ContentNotfoundMsg();
                return;
            }

            try
            {
                Cover temp = new Cover();
                Cover tempCover = new Cover();

                if (StrSearchText.Equals(""))
                {
                    bool isEnter = false;

                    try
                    {
                        // Locks the source collection for the whole update. Monitor is re-entrant,
                        // so the nested Enter on the same object below succeeds on this thread.
                        Monitor.Enter(ContentCollectionView.View.SourceCollection, ref isEnter);

                        List<Cover> temporaryList = new List<Cover>();

                        foreach (LibraryContainer item in ContentCollectionView.View.SourceCollection)
                        {
                            if (item.IsMusicItem)
                            {
                                // Stops as soon as the view is no longer Album; the finally block
                                // still releases the lock.
                                if (CurrentViewType != ViewType.Album)
                                {
                                    return;
                                }

                                Cover temporary = new Cover();
                                temporary.Name = item.Album;
                                temporary.ItemTag = item.Artist;
                                temporary.Image = item.ArtUri;
                                temporaryList.Add(temporary);
                            }
                        }
                        // Only covers with a name are added, and GetAlbumIndex skips names already
                        // present, so each album appears once.
                        foreach (Cover item in temporaryList)
                        {
                            if (item.Name != null && CurrentViewType == ViewType.Album)
                            {
                                if (GetAlbumIndex(item) == -1)
                                {
                                    AlbumList.Add(item);
                                }
                            }
                            else if (CurrentViewType != ViewType.Album)
                            {
                                return;
                            }
                        }

                        // Collects covers whose album no longer has any item and removes them
                        // afterwards, outside the enumeration of DataSource.
                        List<Cover> tempRemoveList = new List<Cover>();
                        foreach (Cover item in AlbumList.DataSource)
                        {
                            bool isAdd = false;
                            bool isEnter2 = false;

                            try
                            {
                                Monitor.Enter(ContentCollectionView.View.SourceCollection, ref isEnter2);

                                foreach (LibraryContainer item2 in ContentCollectionView.View.SourceCollection)
                                {
                                    if (item2.Album != null)
                                    {
                                        if (item2.Album.Equals(item.Name))
                                        {
                                            isAdd = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                if (isEnter2)
                                {
                                    Monitor.Exit(ContentCollectionView.View.SourceCollection);
                                }
                            }

                            if (!isAdd)
                            {
                                tempRemoveList.Add(item);
                            }
                        }
                        foreach (Cover item in tempRemoveList)
                        {
                            AlbumList.Remove(item);
                        }

                        // Remembers the selected cover. If the name read back differs and covers
                        // remain, selection resets to the first cover and the cover flow is told
                        // to update its selected data.
                        if (((Selector)AlbumList.CoverFlow).SelectedItem is CoverFlowLib.Cover)
                        {
                            temp = (Cover)((Selector)AlbumList.CoverFlow).SelectedItem;
                        }
                        if (!temp.Equals(null))
                        {
                            try
                            {
                                tempCover = (Cover)((Selector)AlbumList.CoverFlow).SelectedItem;
                                if (temp.Name != tempCover.Name && AlbumList.DataSource.Count != 0)
                                {
                                    ((Selector)AlbumList.CoverFlow).SelectedIndex = 0;
                                    AlbumList.SetSelectItemData();
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            if (AlbumList.DataSource.Count != 0)
                            {
                                ((Selector)AlbumList.CoverFlow).SelectedIndex = 0;
                                AlbumList.SetSelectItemData();
                            }
                        }
                        // With no covers left, the selection is cleared to -1 so nothing stale
                        // stays selected.
                        if (AlbumList.DataSource.Count == 0)
                        {
                            ((Selector)AlbumList.CoverFlow).SelectedIndex = -1;
                            AlbumList.SetSelectItemData();
                        }
                    }
                    finally
                    {
                        if (isEnter)
                        {
                            Monitor.Exit(ContentCollectionView.View.SourceCollection);
                        }
                    }
                }
                else
                {
                    // Search branch: candidate covers are built under one lock, then checked
                    // against matching items under a second lock.
                    List<Cover> temporaryList = new List<Cover>();
                    bool isEnter = false;

                    try
                    {
                        Monitor.Enter(ContentCollectionView.View.SourceCollection, ref isEnter);

                        foreach (LibraryContainer item in ContentCollectionView.View.SourceCollection)
                        {
                            if (item.IsMusicItem)
                            {
                                if (CurrentViewType != ViewType.Album)
                                {
                                    return;
                                }

                                Cover temporary = new Cover();
                                temporary.Name = item.Album;
                                temporary.ItemTag = item.Artist;
                                temporary.Image = item.ArtUri;
                                temporaryList.Add(temporary);
                            }
                        }
                    }
                    finally
                    {
                        if (isEnter)
                        {
                            Monitor.Exit(ContentCollectionView.View.SourceCollection);
                        }
                    }

                    List<Cover> tempRemoveList = new List<Cover>();

                    bool isEnter2 = false;

                    try
                    {
                        Monitor.Enter(ContentCollectionView.View.SourceCollection, ref isEnter2);
                        try
                        {
                            foreach (Cover item in temporaryList)
                            {
                                bool isAdd = false;
                                foreach (LibraryContainer item2 in ContentCollectionView.View.SourceCollection)
                                {
                                    // Uses the LibraryContainer overload of SetSearchItem, so an
                                    // album survives only if one of its items matches the search
                                    // text.
                                    if (SetSearchItem(item2) && item2.Album != null)
                                    {
                                        if (item2.Album.Equals(item.Name))
                                        {
                                            isAdd = true;
                                            break;
                                        }
                                    }
                                }
                                if (!isAdd)
                                {
                                    tempRemoveList.Add(item);
                                }
                            }
                        }
                        catch
                        {
                        }

                        if (((Selector)AlbumList.CoverFlow).SelectedItem is CoverFlowLib.Cover)
                        {
                            temp = (Cover)((Selector)AlbumList.CoverFlow).SelectedItem;
                        }
                        // Rejected covers are dropped from the candidates before adding, and then
                        // removed from the cover flow too.
                        foreach (Cover item in tempRemoveList)
                        {
                            temporaryList.Remove(item);
                        }
                        foreach (Cover item in temporaryList)
                        {
                            if (item.Name != null && CurrentViewType == ViewType.Album)
                            {
                                if (GetAlbumIndex(item) == -1)
                                {
                                    AlbumList.Add(item);
                                }
                            }
                            else if (CurrentViewType != ViewType.Album)
                            {
                                return;
                            }
                        }
                        foreach (Cover item in tempRemoveList)
                        {
                            AlbumList.Remove(item);
                        }

                        if (!temp.Equals(null))
                        {
                            try
                            {
                                tempCover = (Cover)((Selector)AlbumList.CoverFlow).SelectedItem;
                                if (temp.Name != tempCover.Name && AlbumList.DataSource.Count != 0)
                                {
                                    ((Selector)AlbumList.CoverFlow).SelectedIndex = 0;
                                    AlbumList.SetSelectItemData();
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            if (AlbumList.DataSource.Count != 0)
                            {
                                ((Selector)AlbumList.CoverFlow).SelectedIndex = 0;
                                AlbumList.SetSelectItemData();
                            }
                        }
                        // Here the selection is also cleared when the remembered cover has no
                        // name, that is, when nothing was selected before.
                        if (AlbumList.DataSource.Count == 0 || temp.Name == null)
                        {
                            ((Selector)AlbumList.CoverFlow).SelectedIndex = -1;
                            AlbumList.SetSelectItemData();
                        }
                    }
                    finally
                    {
                        if (isEnter2)
                        {
                            Monitor.Exit(ContentCollectionView.View.SourceCollection);
                        }
                    }
                }
                // The not-found message is re-evaluated after the covers change, in both branches.
                ContentViewWin.ContentNotfoundMsg();
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.Error, "AlbumRefresh :: " + e.ToString());
            }
        }

        /// <summary>
        /// Full rebuild of the covers. It empties the cover flow, then stops when the view's
        /// SourceCollection is not the same object as Source, leaving no covers. Without search
        /// text every album with a name is added and any with no remaining items removed; with
        /// search text only albums that have a matching item are added.
        /// </summary>
        private void SetAlbumList()
        {
            AlbumList.RemoveAll();

            if (ContentCollectionView.View.SourceCollection != ContentCollectionView.Source)
            {
                return;
            }

            if (StrSearchText.Equals(""))
            {
                bool isEnter = false;

                try
                {
                    Monitor.Enter(ContentCollectionView.View.SourceCollection, ref isEnter);

                    // One candidate cover per music item, carrying album name, artist and art URI;
                    // duplicates are filtered while adding.
                    List<Cover> sortMusicList = new List<Cover>();
                    foreach (LibraryContainer item in ContentCollectionView.View.SourceCollection)
                    {
                        if (item.IsMusicItem)
                        {
                            if (CurrentViewType != ViewType.Album)
                            {
                                return;
                            }

                            Cover sortItem = new Cover();
                            sortItem.Name = item.Album;
                            sortItem.ItemTag = item.Artist;
                            sortItem.Image = item.ArtUri;
                            sortMusicList.Add(sortItem);
                        }
                    }
                    int cnt = 0;
                    // Each music item produces one Cover, and GetAlbumIndex keeps one Cover per
                    // Name. Covers with a null Name (untagged albums) are never added.
                    foreach (Cover item in sortMusicList)
                    {
                        if (item.Name != null && CurrentViewType == ViewType.Album && GetAlbumIndex(item) == -1)
                        {
                            AlbumList.Add(item);
                            AlbumList.SetChangeCoverFlowItem(-1);
                            cnt++;
                            // Every fifth added cover pumps pending messages and sleeps 5 ms, so
                            // the UI keeps responding; twelve new albums pause after the fifth and
                            // tenth.
                            if (cnt % 5 == 0)
                            {
                                // Because DoEvents processes pending input, CurrentViewType can
                                // change during this loop; the else branch below then stops the
                                // rebuild.
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(5);
                            }
                        }
                        else if (CurrentViewType != ViewType.Album)
                        {
                            return;
                        }
                    }

                    // After adding, covers whose album has no item left in the source are
                    // collected and removed afterwards.
                    List<Cover> tempRemoveList = new List<Cover>();

                    foreach (Cover item in AlbumList.DataSource)
                    {
                        bool isAdd = false;

                        bool isEnter2 = false;

                        try
                        {
                            Monitor.Enter(ContentCollectionView.View.SourceCollection, ref isEnter2);

                            foreach (LibraryContainer item2 in ContentCollectionView.View.SourceCollection)
                            {
                                if (item2.Album != null)
                                {
                                    if (item2.Album.Equals(item.Name))
                                    {
                                        isAdd = true;
                                        break;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (isEnter2)
                            {
                                Monitor.Exit(ContentCollectionView.View.SourceCollection);
                            }
                        }

                        if (!isAdd)
                        {
                            tempRemoveList.Add(item);
                        }
                    }
                    foreach (Cover item in tempRemoveList)
                    {
                        AlbumList.Remove(item);
                    }
                }
                finally
                {
                    if (isEnter)
                    {
                        Monitor.Exit(ContentCollectionView.View.SourceCollection);
                    }
                }
            }
            else
            {
                // Search branch of the rebuild: candidates are gathered under one lock, filtered
                // by search matches under another, then added one at a time.
                List<Cover> temporaryList = new List<Cover>();
                bool isEnter = false;

                try
                {
                    Monitor.Enter(ContentCollectionView.View.SourceCollection, ref isEnter);

                    foreach (LibraryContainer item in ContentCollectionView.View.SourceCollection)
                    {
                        if (item.IsMusicItem)
                        {
                            if (CurrentViewType != ViewType.Album)
                            {
                                return;
                            }

                            Cover temporary = new Cover();
                            temporary.Name = item.Album;
                            temporary.ItemTag = item.Artist;
                            temporary.Image = item.ArtUri;
                            temporaryList.Add(temporary);
                        }
                    }
                }
                finally
                {
                    if (isEnter)
                    {
                        Monitor.Exit(ContentCollectionView.View.SourceCollection);
                    }
                }

                List<Cover> tempRemoveList = new List<Cover>();

                bool isEnter2 = false;

                try
                {
                    Monitor.Enter(ContentCollectionView.View.SourceCollection, ref isEnter2);
                    try
                    {
                        foreach (Cover item in temporaryList)
                        {
                            bool isAdd = false;
                            foreach (LibraryContainer item2 in ContentCollectionView.View.SourceCollection)
                            {
                                // An album is kept only if at least one of its items passes the
                                // search check.
                                if (SetSearchItem(item2) && item2.Album != null)
                                {
                                    if (item2.Album.Equals(item.Name))
                                    {
                                        isAdd = true;
                                        break;
                                    }
                                }
                            }
                            if (!isAdd)
                            {
                                tempRemoveList.Add(item);
                            }
                        }
                    }
                    catch
                    {
                    }

                    Cover temp = new Cover();
                    if (((Selector)AlbumList.CoverFlow).SelectedItem is CoverFlowLib.Cover)
                    {
                        temp = (Cover)((Selector)AlbumList.CoverFlow).SelectedItem;
                    }

                    foreach (Cover item in tempRemoveList)
                    {
                        temporaryList.Remove(item);
                    }
                    foreach (Cover item in temporaryList)
                    {
                        if (item.Name != null && CurrentViewType == ViewType.Album && GetAlbumIndex(item) == -1)
                        {
                            // Each added cover pumps messages and sleeps 30 ms, so twenty albums
                            // add at least 600 ms to the rebuild.
                            AlbumList.Add(item);
                            AlbumList.SetChangeCoverFlowItem(-1);
                            System.Windows.Forms.Application.DoEvents();
                            Thread.Sleep(30);

                        }
                        else if (CurrentViewType != ViewType.Album)
                        {
                            return;
                        }
                    }

                    foreach (Cover item in tempRemoveList)
                    {
                        AlbumList.Remove(item);
                    }

                    // As in AlbumRefresh, a changed selection name resets the cover flow to its
                    // first cover when covers remain.
                    if (!temp.Equals(null))
                    {
                        try
                        {
                            Cover tempCover = (Cover)((Selector)AlbumList.CoverFlow).SelectedItem;
                            if (temp.Name != tempCover.Name && AlbumList.DataSource.Count != 0)
                            {
                                ((Selector)AlbumList.CoverFlow).SelectedIndex = 0;
                                AlbumList.SetSelectItemData();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                finally
                {
                    if (isEnter2)
                    {
                        Monitor.Exit(ContentCollectionView.View.SourceCollection);
                    }
                }
            }
        }


        /// <summary>
        /// Fixed watermark text; the CurrentContentType setter notifies it, but the value never
        /// changes.
        /// </summary>
        public string SearchWatermarkText
        {
            get
            {
                return ("search");
            }
        }

        /// <summary>
        /// Mirrored from the main view model through the subscription made in the mainViewModel
        /// setter.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return isOnline;
            }
            set
            {
                isOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        /// <summary>
        /// Album view is offered only for music. The setter ignores its value and only re-notifies,
        /// making the binding re-read the getter.
        /// </summary>
        public System.Windows.Visibility IsAlbumViewState
        {
            get
            {
                switch (_currentContentType)
                {
                    case ContentType.Movie:
                        {
                            return Visibility.Collapsed;
                        }
                    case ContentType.Photo:
                        {
                            return Visibility.Collapsed;
                        }
                    case ContentType.Music:
                        {
                            return Visibility.Visible;
                        }
                    default:
                        {
                            return Visibility.Collapsed;
                        }
                }
            }
            set
            {
                OnPropertyChanged("IsAlbumViewState");
            }
        }

        /// <summary>
        /// Album and Tile disable horizontal scrolling; List and Grid set Auto. ChangeView sets
        /// this on each switch.
        /// </summary>
        public ScrollBarVisibility IsListViewScrollBarVisibility
        {
            get
            {
                return isListViewScrollBarVisibility;
            }
            set
            {
                isListViewScrollBarVisibility = value;
                OnPropertyChanged("IsListViewScrollBarVisibility");
            }
        }

        /// <summary>
        /// Rebuilds the sort choices for the current content type and view, then reselects the
        /// entry whose label matches the text shown before the rebuild. Grid differs per type: for
        /// Movie it adds Frame Size and Subtitle, for Photo it adds Photo Size, and for Music it
        /// has fewer keys than the other views. If the old label is gone and was not the Sort By
        /// placeholder, the first entry is selected.
        /// </summary>
        private void ChangeSortItems()
        {

            switch (CurrentContentType)
            {
                case ContentType.Movie:
                    {
                        // The displayed text is read before Items.Clear, which drops the
                        // selection, so it can be matched again afterwards.
                        string selectValue = SortComboBox.Text;
                        if (CurrentViewType != ViewType.Grid)
                        {
                            ComboBoxItem _Title = new ComboBoxItem();
                            _Title.Content = Resources.resource_str_Title;
                            ComboBoxItem _Length = new ComboBoxItem();
                            _Length.Content = Resources.resource_str_Length;
                            ComboBoxItem _Size = new ComboBoxItem();
                            _Size.Content = Resources.resource_str_Size;
                            ComboBoxItem _Date = new ComboBoxItem();
                            _Date.Content = Resources.resource_str_Date;
                            ComboBoxItem _DMSName = new ComboBoxItem();
                            _DMSName.Content = Resources.resource_str_DMSName;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(_Title);
                            SortComboBox.Items.Add(_Length);
                            SortComboBox.Items.Add(_Size);
                            SortComboBox.Items.Add(_Date);
                            SortComboBox.Items.Add(_DMSName);
                        }
                        else
                        {
                            ComboBoxItem _Title = new ComboBoxItem();
                            _Title.Content = Resources.resource_str_Title;
                            ComboBoxItem _Length = new ComboBoxItem();
                            _Length.Content = Resources.resource_str_Length;
                            ComboBoxItem _Size = new ComboBoxItem();
                            _Size.Content = Resources.resource_str_Size;
                            ComboBoxItem _Date = new ComboBoxItem();
                            _Date.Content = Resources.resource_str_Date;
                            ComboBoxItem _FrameSize = new ComboBoxItem();
                            _FrameSize.Content = Resources.resource_str_FrameSize;
                            ComboBoxItem _DMSName = new ComboBoxItem();
                            _DMSName.Content = Resources.resource_str_DMSName;
                            ComboBoxItem _Subtitle = new ComboBoxItem();
                            _Subtitle.Content = Resources.resource_str_Wi_Subtitle;


                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(_Title);
                            SortComboBox.Items.Add(_Length);
                            SortComboBox.Items.Add(_Size);
                            SortComboBox.Items.Add(_Date);
                            SortComboBox.Items.Add(_FrameSize);
                            SortComboBox.Items.Add(_DMSName);
                            SortComboBox.Items.Add(_Subtitle);
                        }


                        foreach (ComboBoxItem itm in SortComboBox.Items)
                        {
                            if (itm.Content.ToString().Equals(selectValue))
                            {
                                SortComboBox.SelectedItem = itm;
                                break;
                            }
                        }

                        // A Movie list sorted by Subtitle switched to Tile finds no Subtitle
                        // entry, so the selection falls back to index 0, Title.
                        if (SortComboBox.SelectedIndex < 0 && selectValue != Resources.resource_str_SortBy)
                        {
                            SortComboBox.SelectedIndex = 0;
                        }

                        break;
                    }
                case ContentType.Photo:
                    {
                        string selectValue = SortComboBox.Text;
                        if (CurrentViewType != ViewType.Grid)
                        {
                            ComboBoxItem _Title = new ComboBoxItem();
                            _Title.Content = Resources.resource_str_Title;
                            ComboBoxItem _Size = new ComboBoxItem();
                            _Size.Content = Resources.resource_str_Size;
                            ComboBoxItem _Date = new ComboBoxItem();
                            _Date.Content = Resources.resource_str_Date;
                            ComboBoxItem _DMSName = new ComboBoxItem();
                            _DMSName.Content = Resources.resource_str_DMSName;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(_Title);
                            SortComboBox.Items.Add(_Size);
                            SortComboBox.Items.Add(_Date);
                            SortComboBox.Items.Add(_DMSName);
                        }
                        else
                        {
                            ComboBoxItem _Title = new ComboBoxItem();
                            _Title.Content = Resources.resource_str_Title;
                            ComboBoxItem _PhotoSize = new ComboBoxItem();
                            _PhotoSize.Content = Resources.resource_str_PhotoSize;
                            ComboBoxItem _Size = new ComboBoxItem();
                            _Size.Content = Resources.resource_str_Size;
                            ComboBoxItem _Date = new ComboBoxItem();
                            _Date.Content = Resources.resource_str_Date;
                            ComboBoxItem _DMSName = new ComboBoxItem();
                            _DMSName.Content = Resources.resource_str_DMSName;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(_Title);
                            SortComboBox.Items.Add(_PhotoSize);
                            SortComboBox.Items.Add(_Size);
                            SortComboBox.Items.Add(_Date);
                            SortComboBox.Items.Add(_DMSName);
                        }

                        foreach (ComboBoxItem itm in SortComboBox.Items)
                        {
                            if (itm.Content.ToString().Equals(selectValue))
                            {
                                SortComboBox.SelectedItem = itm;
                                break;
                            }
                        }

                        if (SortComboBox.SelectedIndex < 0 && selectValue != Resources.resource_str_SortBy)
                        {
                            SortComboBox.SelectedIndex = 0;
                        }

                        break;
                    }
                case ContentType.Music:
                    {
                        string selectValue = SortComboBox.Text;
                        if (CurrentViewType != ViewType.Grid)
                        {
                            ComboBoxItem _Title = new ComboBoxItem();
                            _Title.Content = Resources.resource_str_Title;
                            ComboBoxItem _Length = new ComboBoxItem();
                            _Length.Content = Resources.resource_str_Length;
                            ComboBoxItem _Size = new ComboBoxItem();
                            _Size.Content = Resources.resource_str_Size;
                            ComboBoxItem _Genre = new ComboBoxItem();
                            _Genre.Content = Resources.resource_str_Genre;
                            ComboBoxItem _Album = new ComboBoxItem();
                            _Album.Content = Resources.resource_str_Album;
                            ComboBoxItem _Artist = new ComboBoxItem();
                            _Artist.Content = Resources.resource_str_Artist;
                            ComboBoxItem _DMSName = new ComboBoxItem();
                            _DMSName.Content = Resources.resource_str_DMSName;
                            ComboBoxItem _TrackNum = new ComboBoxItem();
                            _TrackNum.Content = Resources.resource_str_TrackNum;
                            ComboBoxItem _Grade = new ComboBoxItem();
                            _Grade.Content = Resources.resource_str_Grade;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(_Title);
                            SortComboBox.Items.Add(_Length);
                            SortComboBox.Items.Add(_Size);
                            SortComboBox.Items.Add(_Genre);
                            SortComboBox.Items.Add(_Album);
                            SortComboBox.Items.Add(_Artist);
                            SortComboBox.Items.Add(_DMSName);
                            SortComboBox.Items.Add(_TrackNum);
                            SortComboBox.Items.Add(_Grade);
                        }
                        else
                        {
                            ComboBoxItem _Title = new ComboBoxItem();
                            _Title.Content = Resources.resource_str_Title;
                            ComboBoxItem _Length = new ComboBoxItem();
                            _Length.Content = Resources.resource_str_Length;
                            ComboBoxItem _Artist = new ComboBoxItem();
                            _Artist.Content = Resources.resource_str_Artist;
                            ComboBoxItem _Genre = new ComboBoxItem();
                            _Genre.Content = Resources.resource_str_Genre;
                            ComboBoxItem _Album = new ComboBoxItem();
                            _Album.Content = Resources.resource_str_Album;
                            ComboBoxItem _Size = new ComboBoxItem();
                            _Size.Content = Resources.resource_str_Size;
                            ComboBoxItem _DMSName = new ComboBoxItem();
                            _DMSName.Content = Resources.resource_str_DMSName;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(_Title);
                            SortComboBox.Items.Add(_Length);
                            SortComboBox.Items.Add(_Artist);
                            SortComboBox.Items.Add(_Genre);
                            SortComboBox.Items.Add(_Album);
                            SortComboBox.Items.Add(_Size);
                            SortComboBox.Items.Add(_DMSName);
                        }
                        // Same reselection rule as the Movie and Photo cases, applied to the music
                        // choices.
                        foreach (ComboBoxItem itm in SortComboBox.Items)
                        {
                            if (itm.Content.ToString().Equals(selectValue))
                            {
                                SortComboBox.SelectedItem = itm;
                                break;
                            }
                        }

                        if (SortComboBox.SelectedIndex < 0 && selectValue != Resources.resource_str_SortBy)
                        {
                            SortComboBox.SelectedIndex = 0;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps a localized sort label to the LibraryContainer property name used in a
        /// SortDescription. Photo Size and Frame Size both map to FrameSize. An unknown label
        /// yields an empty string.
        /// </summary>
        private string SortText(string msg)
        {
            if (Resources.resource_str_Length.Equals(msg))
            {
                return "Duration";
            }
            else if (Resources.resource_str_Title.Equals(msg))
            {
                return "Title";
            }
            else if (Resources.resource_str_Size.Equals(msg))
            {
                return "Lsize";
            }
            else if (Resources.resource_str_Genre.Equals(msg))
            {
                return "Genre";
            }
            else if (Resources.resource_str_Album.Equals(msg))
            {
                return "Album";
            }
            else if (Resources.resource_str_Artist.Equals(msg))
            {
                return "Artist";
            }
            else if (Resources.resource_str_Date.Equals(msg))
            {
                return "Date";
            }
            else if (Resources.resource_str_Grade.Equals(msg))
            {
                return "Rating";
            }
            else if (Resources.resource_str_Resolution.Equals(msg))
            {
                return "Resolution";
            }
            else if (Resources.resource_str_TrackNum.Equals(msg))
            {
                return "SortTrackNumber";
            }
            else if (Resources.resource_str_PhotoSize.Equals(msg))
            {
                return "FrameSize";
            }
            else if (Resources.resource_str_FrameSize.Equals(msg))
            {
                return "FrameSize";
            }
            else if (Resources.resource_str_DMSName.Equals(msg))
            {
                return "DMSName";
            }
            else if (Resources.resource_str_Wi_Subtitle.Equals(msg))
            {
                return "SubTitle";
            }
            return "";
        }

        /// <summary>
        /// 1 while ShowFilter is attached to the view source, 0 while it is detached;
        /// SearchTextChanged uses it to avoid attaching twice.
        /// </summary>
        int FilterCount = 0;

        /// <summary>
        /// Attaches the search filter and records it in FilterCount; the ContentCollectionView
        /// setter calls it on the first assignment only.
        /// </summary>
        private void InitSortContdition()
        {
            ContentCollectionView.Filter += new FilterEventHandler(ShowFilter);
            FilterCount++;
        }

        /// <summary>
        /// Applies the search text to the view. Music in album view rebuilds covers first. Empty
        /// text with the filter attached detaches it, shows all items and updates the not-found
        /// message. Non-empty text with the filter detached attaches it. Non-empty text with it
        /// attached detaches and re-attaches it to force a new filter pass. Empty text with it
        /// detached does nothing.
        /// </summary>
        public void SearchTextChanged()
        {
            if (_mainViewModel.CurrentContentType == ContentType.Music && CurrentViewType == ViewType.Album)
            {
                SetAlbumList();
            }

            if (_strSearchText.Equals("") && FilterCount.Equals(1))
            {
                ContentCollectionView.Filter -= new FilterEventHandler(ShowFilter);
                FilterCount = 0;

                ContentViewWin.ContentNotfoundMsg();
                return;
            }
            else if ((FilterCount.Equals(0)) && (!_strSearchText.Equals("")))
            {
                ContentCollectionView.Filter += new FilterEventHandler(ShowFilter);
                FilterCount++;
                return;
            }
            else if (FilterCount.Equals(1))
            {
                ContentCollectionView.Filter -= new FilterEventHandler(ShowFilter);
                ContentCollectionView.Filter += new FilterEventHandler(ShowFilter);
            }
        }

        /// <summary>
        /// Runs per item on each filter pass. Removing View_CollectionChanged2 before adding it
        /// keeps one subscription on the current view however many items are filtered.
        /// </summary>
        private void ShowFilter(object sender, FilterEventArgs e)
        {


            if (ContentCollectionView.View != null)
            {
                ContentCollectionView.View.CollectionChanged -= View_CollectionChanged2;
                ContentCollectionView.View.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(View_CollectionChanged2);
            }

            SetSearchItem(e);
        }

        /// <summary>
        /// Empty search accepts everything. Otherwise Title and Album are checked first, then
        /// kind-specific fields, case-insensitively. A music item titled Alive matches the search
        /// live through its Title. An item that is not a LibraryContainer leaves Accepted at its
        /// default true.
        /// </summary>
        private void SetSearchItem(FilterEventArgs e)
        {
            if (_strSearchText.Equals(""))
            {
                e.Accepted = true;
                return;
            }
            LibraryContainer contentItem = e.Item as LibraryContainer;


            if (null != contentItem)
            {
                // Pumps pending messages for every item tested, so filtering a long list stays
                // responsive but lets other handlers run mid-pass.
                System.Windows.Forms.Application.DoEvents();
                if (StringContains(contentItem.Title))
                {
                    e.Accepted = true;
                    return;
                }
                else if (StringContains(contentItem.Album))
                {
                    e.Accepted = true;
                    return;
                }
                else if (contentItem.IsVideoItem)
                {

                    if (StringContains(contentItem.Author))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.Date))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.Resolution))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.DMSName))
                    {
                        e.Accepted = true;
                        return;
                    }
                    e.Accepted = false;
                    return;
                }
                else if (contentItem.IsPhotoItem)
                {
                    if (StringContains(contentItem.Date))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.ColorDepth))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.Resolution))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.DMSName))
                    {
                        e.Accepted = true;
                        return;
                    }
                    e.Accepted = false;
                    return;
                }
                else if (contentItem.IsMusicItem)
                {
                    if (StringContains(contentItem.Artist))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.Genre))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.Author))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.TrackNumber))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.Date))
                    {
                        e.Accepted = true;
                        return;
                    }
                    else if (StringContains(contentItem.DMSName))
                    {
                        e.Accepted = true;
                        return;
                    }
                    e.Accepted = false;
                    return;
                }
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Same matching as the event version, for code that tests an item directly. Video items
        /// are also matched on Artist, Genre, Duration, Size and BitRate. Photo items are also
        /// matched on Size, and music items on Duration and BitRate. A null item, or one of no
        /// known kind, returns false.
        /// </summary>
        private bool SetSearchItem(LibraryContainer contentItem)
        {
            if (_strSearchText.Equals(""))
            {
                return true;
            }


            if (null != contentItem)
            {
                System.Windows.Forms.Application.DoEvents();
                if (StringContains(contentItem.Title))
                {
                    return true;
                }
                else if (StringContains(contentItem.Album))
                {
                    return true;
                }
                else if (contentItem.IsVideoItem)
                {
                    if (StringContains(contentItem.Artist))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Genre))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Author))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Duration))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Size))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Date))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.BitRate))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Resolution))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.DMSName))
                    {
                        return true;
                    }
                    return false;
                }
                else if (contentItem.IsPhotoItem)
                {
                    if (StringContains(contentItem.Date))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.ColorDepth))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Resolution))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Size))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.DMSName))
                    {
                        return true;
                    }
                    return false;
                }
                else if (contentItem.IsMusicItem)
                {
                    if (StringContains(contentItem.Artist))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Genre))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Author))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.TrackNumber))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Duration))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.Date))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.BitRate))
                    {
                        return true;
                    }
                    else if (StringContains(contentItem.DMSName))
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Null and empty fields never match. Otherwise both strings are lower-cased with the
        /// current culture and tested by substring; ABC matches bc.
        /// </summary>
        private bool StringContains(string str)
        {
            if (str == null)
            {
                return false;
            }
            if (str.Equals(""))
            {
                return false;
            }
            if (str.ToLower().Contains(_strSearchText.ToLower()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles a column header click. The arrow marks and spaces are stripped, so "Title △"
        /// becomes "Title". Matching uses ComboBoxItem.ToString, which gives the type name followed
        /// by the content. A click on the already selected key flips Direction and re-sorts;
        /// otherwise that key becomes the selection. The work runs under the same lock as
        /// RefreshContentCollectionView, and errors are swallowed.
        /// </summary>
        public void SortHeaderChange(string sortBy)
        {
            try
            {
                int index = 0;
                bool isEnter = false;

                try
                {
                    Monitor.Enter(ContentCollectionView, ref isEnter);

                    foreach (ComboBoxItem comboItem in SortComboBox.Items)
                    {
                        sortBy = sortBy.Trim(new char[] { '△' });
                        sortBy = sortBy.Trim(new char[] { '▽' });
                        sortBy = sortBy.Trim();
                        if (comboItem.ToString().Contains(sortBy) || sortBy.Contains(comboItem.ToString()))
                        {
                            if (SortComboBox.SelectedItem == comboItem)
                            {
                                if (Direction == ListSortDirection.Ascending)
                                {
                                    Direction = ListSortDirection.Descending;
                                }
                                else
                                {
                                    Direction = ListSortDirection.Ascending;
                                }

                                SortDescriptionsChange(sortBy);
                            }
                            else
                            {
                                SortComboBox.SelectedItem = comboItem;
                            }
                            break;
                        }
                    }
                }
                finally
                {
                    if (isEnter)
                    {
                        Monitor.Exit(ContentCollectionView);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the sort with one key in the current Direction. A FrameSize sort adds
        /// FrameSize2 as a second key for ties. The header arrows are then re-notified. It is
        /// skipped when ContentsView is null or HeaderSortChecked is set, and errors are swallowed.
        /// </summary>
        public void SortDescriptionsChange(string msg)
        {
            try
            {
                if (ContentsView != null)
                {
                    if (HeaderSortChecked == true) return;

                    ContentCollectionView.SortDescriptions.Clear();
                    string columnPropertyName = SortText(msg);
                    ContentCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(columnPropertyName, Direction));

                    if (columnPropertyName.Equals("FrameSize"))
                    {
                        ContentCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("FrameSize2", Direction));
                    }
                    ChangeGridViewHeader();
                }
            }
            catch
            { }
        }
        public void InitContent(int dmrindex, ObservableCollection<LibraryContainer> contents, string dmrNicname)// 기존의 실행중이던 항목에 폭부터 추가 해주기 위한 부분
        {
            try
            {
                // The renderer index must be in range and its nickname must still match, otherwise
                // nothing changes; an out-of-range index throws and is swallowed by the catch.
                DMRItem item = DmrItems[dmrindex];

                if (dmrNicname != item.Nickname)
                {
                    return;
                }

                // A playing renderer is stopped first, and a non-empty queue is cleared with its
                // repeat state reset to Normal.
                if (item.CurrentState != PlayState.Stop)
                {
                    item.PlayControlModel.StopAsync();
                }

                if (item.QueueList.Count > 0)
                {
                    item.QueueList.Clear();
                    item.PlayListFileStatus.Clear();
                    item.RepeatState = RepeatPlayState.Normal;
                    item.DmrModel.DmrMouseLeftButtonDown = false;
                }

                // Queue numbers start at 1. Items are tagged [ R ] only when repeat-all is still
                // set, which can happen only when the queue was already empty.
                int number = 1;
                foreach (LibraryContainer objectItem in contents)
                {
                    PlayListItem playItem = new PlayListItem(objectItem, number++);
                    if (item.RepeatState == RepeatPlayState.All)
                    {
                        playItem.ItemStatus = "[ R ]";
                    }
                    item.QueueList.Add(playItem);
                }

                // With items queued, playback starts at index 0 through PlayPhoto and the repeat
                // controls are shown.
                if (item.QueueList.Count > 0)
                {
                    dmrViewModel.ChangeDmrViewState(item);
                    item.CurrentPlayItemIndex = 0;
                    item.PlayControlModel.PlayControlButtonEnabled(item.QueueList.Count, 0);
                    item.PlayControlModel.PlayPhoto();
                    item.PlayControlModel.RepeatVisible = System.Windows.Visibility.Visible;
                    item.DmrModel.RepeatBottomEnabled = true;
                }
                item.PlayListItemSelectAllCh();
                item.PlayControlModel.RepeatVisibleState();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Appends items to a renderer's queue. If the queue's first item is of a different kind
        /// from the first new item, playback stops and the queue is cleared. Numbering continues
        /// after the existing queue, so with three queued items the new ones become 4 and 5. The
        /// first item added to an empty queue starts playback.
        /// </summary>
        public void AddContent(int dmrindex, ObservableCollection<LibraryContainer> contents, string dmrNicname)
        {
            try
            {
                DMRItem item = DmrItems[dmrindex];
                if (dmrNicname != item.Nickname)
                {
                    return;
                }
                if (item.QueueList.Count > 0)
                {
                    if (((item.QueueList[0].LibraryContainer.IsVideoItem) && (!contents[0].IsVideoItem))
                        || ((item.QueueList[0].LibraryContainer.IsPhotoItem) && (!contents[0].IsPhotoItem))
                        || ((item.QueueList[0].LibraryContainer.IsMusicItem) && (!contents[0].IsMusicItem)))
                    {
                        item.PlayControlModel.StopAction();
                        if (item.QueueList.Count > 0)
                        {
                            item.QueueList.Clear();
                            item.RepeatState = RepeatPlayState.Normal;
                            item.DmrModel.DmrMouseLeftButtonDown = false;
                        }
                    }
                }
                // The AddTo play mode is passed to the renderer only when this call starts a new
                // queue.
                if (PlayModel == "AddTo" && item.QueueList.Count == 0)
                {
                    item.PlayControlModel.PlayModel = "AddTo";
                }

                int number = item.QueueList.Count + 1;

                foreach (LibraryContainer objectItem in contents)
                {
                    if (objectItem.IsPhotoItem)
                    {
                        // Photos get a display duration from the slideshow interval; 5 seconds
                        // formats as 0:00:05.
                        objectItem.Duration =
                            TimeSpan.FromSeconds(item.PlayControlModel.PlayPhotoTimerSeconds).ToString(@"h\:mm\:ss");
                    }
                    PlayListItem playItem = new PlayListItem(objectItem, number++);
                    if (item.RepeatState == RepeatPlayState.All)
                    {
                        playItem.ItemStatus = "[ R ]";
                    }
                    item.QueueList.Add(playItem);
                    item.PlayControlModel.PlayControlButtonEnabled(item.QueueList.Count, item.CurrentPlayItemIndex);

                    try
                    {
                        // A count of 1 means the item just added is the first in the queue, so
                        // playback starts and the renderer panel is made active if needed.
                        if (item.QueueList.Count <= 1)
                        {
                            item.PlayControlModel.PlayControlButtonEnabled(1, 0);
                            item.CurrentPlayItemIndex = 0;
                            item.PlayControlModel.PlayControlButtonEnabled(item.QueueList.Count, item.CurrentPlayItemIndex);

                            item.PlayControlModel.PlayAsync();
                            if (item.DmrViewState != DmrViewState.Active)
                            {
                                dmrViewModel.ChangeDmrViewState(item);
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                dmrViewModel.PlayToName = item.Nickname;
                item.PlayToName = dmrViewModel.PlayToName;
                // Clearing PlayModel makes the AddTo mode apply to one AddContent call only.
                PlayModel = string.Empty;

                item.PlayListItemSelectAllCh();
                item.PlayControlModel.RepeatVisible = System.Windows.Visibility.Visible;
                item.DmrModel.RepeatBottomEnabled = true;
                item.PlayControlModel.RepeatVisibleState();

                System.Windows.Forms.Application.DoEvents();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Rebuilds HitResultList by walking the view with its current-item pointer, so results
        /// follow the view's filtered and sorted order, not the order of selectedContents. The walk
        /// leaves the view's current position past the last item.
        /// </summary>
        public void AddHitResult(ObservableCollection<LibraryContainer> selectedContents)
        {
            HitResultList.Clear();
            if (null != selectedContents)
            {
                ContentCollectionView.View.MoveCurrentToFirst();
                do
                {
                    LibraryContainer item = ContentCollectionView.View.CurrentItem as LibraryContainer;
                    if (selectedContents.Contains(item))
                    {
                        HitResultList.Add(item);
                    }
                } while (ContentCollectionView.View.MoveCurrentToNext());
            }
            else
            {
                ContentCollectionView.View.MoveCurrentToFirst();
                do
                {
                    LibraryContainer item = ContentCollectionView.View.CurrentItem as LibraryContainer;
                    HitResultList.Add(item);
                }
                while (ContentCollectionView.View.MoveCurrentToNext());
            }
        }

        /// <summary>
        /// Copies the ListView selection into a new collection and passes it to AddHitResult, so
        /// the hit list keeps view order.
        /// </summary>
        public void AddToHitTestResultList()
        {
            ObservableCollection<LibraryContainer> selectedContents = new ObservableCollection<LibraryContainer>();
            foreach (LibraryContainer item in ContentsView.SelectedItems)
            {
                selectedContents.Add(item);
            }
            AddHitResult(selectedContents);
        }
        public void ItemDragStart()
        {
            mainViewModel.DragShadowEnable();
        }

        public void ItemDragEnd()
        {
            mainViewModel.DragShadowDisable();
        }

        /// <summary>
        /// Each header label gets the arrow from SoryByText when its column is the selected sort
        /// key, so Title sorted ascending reads "Title △".
        /// </summary>
        public string HeaderTitle
        {
            get
            {
                return Resources.resource_str_Title + SoryByText(Resources.resource_str_Title);
            }
        }

        public string HeaderSubTitle
        {
            get
            {
                return Resources.resource_str_Wi_Subtitle + SoryByText(Resources.resource_str_Wi_Subtitle);
            }
        }
        public string HeaderLength
        {
            get
            {
                return Resources.resource_str_Length + SoryByText(Resources.resource_str_Length);
            }
        }
        public string HeaderSize
        {
            get
            {
                return Resources.resource_str_Size + SoryByText(Resources.resource_str_Size);
            }
        }
        public string HeaderDate
        {
            get
            {
                return Resources.resource_str_Date + SoryByText(Resources.resource_str_Date);
            }
        }
        public string HeaderFrameSize
        {
            get
            {
                return Resources.resource_str_FrameSize + SoryByText(Resources.resource_str_FrameSize);
            }
        }
        public string HeaderRating
        {
            get
            {
                return Resources.resource_str_Rating + SoryByText(Resources.resource_str_Rating);
            }
        }
        public string HeaderPhotoSize
        {
            get
            {
                return Resources.resource_str_PhotoSize + SoryByText(Resources.resource_str_PhotoSize);
            }
        }
        public string HeaderTrack
        {
            get
            {
                return Resources.resource_str_TrackNum + SoryByText(Resources.resource_str_TrackNum);
            }
        }
        public string HeaderAlbum
        {
            get
            {
                return Resources.resource_str_Album + SoryByText(Resources.resource_str_Album);
            }
        }
        public string HeaderGenre
        {
            get
            {
                return Resources.resource_str_Genre + SoryByText(Resources.resource_str_Genre);
            }
        }
        public string HeaderArtist
        {
            get
            {
                return Resources.resource_str_Artist + SoryByText(Resources.resource_str_Artist);
            }
        }
        public string HeaderDMSName
        {
            get
            {
                return Resources.resource_str_DMSName + SoryByText(Resources.resource_str_DMSName);
            }
        }
        public string HeaderSubtitle
        {
            get
            {
                return Resources.resource_str_Wi_Subtitle + SoryByText(Resources.resource_str_Wi_Subtitle);
            }
        }

        /// <summary>
        /// Re-notifies every header label that has an arrow after the sort key or Direction
        /// changes.
        /// </summary>
        private void ChangeGridViewHeader()
        {
            OnPropertyChanged("HeaderTitle");
            OnPropertyChanged("HeaderLength");
            OnPropertyChanged("HeaderSize");
            OnPropertyChanged("HeaderDate");
            OnPropertyChanged("HeaderFrameSize");
            OnPropertyChanged("HeaderRating");
            OnPropertyChanged("HeaderPhotoSize");
            OnPropertyChanged("HeaderTrack");
            OnPropertyChanged("HeaderAlbum");
            OnPropertyChanged("HeaderGenre");
            OnPropertyChanged("HeaderArtist");
            OnPropertyChanged("HeaderDMSName");
            OnPropertyChanged("HeaderSubtitle");
        }

        /// <summary>
        /// Returns an arrow only when the selected sort item's text contains the given label: △ for
        /// ascending and ▽ for descending, each with a leading space. Returns an empty string when
        /// nothing is selected or another key is selected.
        /// </summary>
        private string SoryByText(string msg)
        {
            if (null == ComboboxSelectedItem as object)
            {
                return "";
            }

            if (!(ComboboxSelectedItem as object).ToString().Contains(msg))
            {
                return "";
            }
            if (Direction == ListSortDirection.Ascending)
            {
                return " △";
            }
            return " ▽";
        }

        string refreshName = "";

        public string RefreshName
        {
            get
            {
                return refreshName;
            }
            set
            {
                refreshName = value;
                OnPropertyChanged("RefreshName");
            }
        }
        /// <summary>
        /// Starts from the stored option; assigning IsFastRefresh also updates RefreshName to the
        /// matching button label.
        /// </summary>
        bool isFastRefresh = OptionInfo.FastRefresh;

        public bool IsFastRefresh
        {
            get
            {
                return isFastRefresh;
            }
            set
            {
                isFastRefresh = value;
                RefreshButtonModeChange();
            }
        }

        /// <summary>
        /// Chooses the refresh button's label from the fast-refresh flag and notifies the binding
        /// through the RefreshName setter.
        /// </summary>
        public void RefreshButtonModeChange()
        {
            if (isFastRefresh)
            {
                RefreshName = Resources.resource_str_FastRefresh;
            }
            else
            {
                RefreshName = Resources.resource_str_Refresh;
            }
        }
    }
}
