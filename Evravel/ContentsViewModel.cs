/*
 * Drives the content pane. It holds the media items (LibraryContainer) for the current content
 * type and narrows them by the server chosen in the server combo box. It filters them by the
 * debounced search text and by the selected album, sorts them from the sort combo box or from
 * header clicks, and switches among tile, list, grid and album views. The view and its controls
 * are handed in through public fields (ContentViewWin, ContentsView, AlbumList, the ViewBase
 * fields and radio buttons), and most members assume these are assigned first. Item lists arrive
 * through ChangeContentCollectionView, which keeps the full list so RefreshContentCollectionView
 * can later re-apply the server choice and update the counts in ContentInfo. A five-second timer
 * keeps the album cover flow in step with the items, and InitContent and AddContent fill the play
 * queue of a chosen DMR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Input;
using System.Timers;
using System.Threading;
using DMCStack.MediaServer;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ServiceProcess;
using Evravel.Models;
using Evravel.ViewModels;
using Evravel.ViewUtils;
using DMCStack.Common;
using SmartShare.ViewUtils;
using System.Windows.Controls.Primitives;
using CoverFlowLib;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using SmartShare.Properties;
using System.Xml.Linq;

namespace Evravel
{
    /// <summary>
    /// View model that works on the view directly through public control fields as well as through
    /// bindings. Most methods therefore assume ContentViewWin, ContentsView, SortComboBox,
    /// AlbumList, mainViewModel and dmrViewModel are already set before they run.
    /// </summary>
    public class ContentsViewModel : ViewModels.ViewModelBase
    {

        #region XAML Binding Command pattern

        /// <summary>
        /// Shared logging instance used by the view-change handlers to record which view switch was
        /// requested.
        /// </summary>
        LoggingMessageControl logger = LoggingMessageControl.Instance;
        
        /// <summary>
        /// Command backing fields stay null until the matching property is first read; each
        /// property then creates its DelegateCommand once and hands out that same instance on every
        /// later read.
        /// </summary>
        private DelegateCommand _searchContents;
        private DelegateCommand _searchTextClear;
        private DelegateCommand _viewChangeToTile;
        private DelegateCommand _viewChangeToAlbum;
        private DelegateCommand _viewChangeToList;
        private DelegateCommand _viewChangeToGrid;
        private DelegateCommand _refresh;
        private DelegateCommand<bool> _toggleSelectDeselectAll;

        private bool _selectAll = true;
        /// <summary>
        /// Not assigned anywhere in this class, so it keeps its default of false; the
        /// CurrentContentType setter passes it to OnToggleSelectDeselectAll to clear the selection.
        /// </summary>
        private bool _deselectAll;
        /// <summary>
        /// Starts as None, so ChangeSortItems, the album timer and the album filter see neither
        /// Grid nor Album view until ChangeView or the CurrentViewType setter assigns a real view.
        /// </summary>
        private ViewType _currentViewType = ViewType.None;
        /// <summary>
        /// Search text starts empty, which SetSearchItem and the boolean SetSearchItem overload
        /// both treat as matching every item.
        /// </summary>
        private string _strSearchText = "";

        /// <summary>
        /// DMR list that InitContent and AddContent index by position and then check by nickname.
        /// </summary>
        private ObservableCollection<Models.DMRItem> _dmrItems;
        private System.Windows.Data.CollectionViewSource _contentCollectionView;
        /// <summary>
        /// Created with the object so Clear and Add in AddHitResult and OnToggleSelectDeselectAll
        /// work from the start; the public setter can replace the instance.
        /// </summary>
        private ObservableCollection<LibraryContainer> _hitResultList = new ObservableCollection<LibraryContainer>();
        /// <summary>
        /// Full list last passed to ChangeContentCollectionView, before any server narrowing;
        /// RefreshContentCollectionView rebuilds the per-server subset from it each time.
        /// </summary>
        private ObservableCollection<LibraryContainer> tempcontentCollectionView;
        /// <summary>
        /// Items shown for the selected server; ChangeContentCollectionView updates it only when a
        /// server entry is selected, not on the first path that creates a new CollectionViewSource.
        /// </summary>
        public ObservableCollection<LibraryContainer> CurrentViewItems = new ObservableCollection<LibraryContainer>();
        private ContentType _currentContentType;
        /// <summary>
        /// Holds the file and server counts shown to the user. While it is null, the count methods
        /// return without doing anything.
        /// </summary>
        private ContentInformation _contentInfo;
        /// <summary>
        /// Debounce timer for StrSearchText. The setter creates it on first use and then only stops
        /// and restarts it.
        /// </summary>
        public DispatcherTimer StrSearchTextTimer;
        /// <summary>
        /// Current sort entry. SortDescriptionsChange uses its text to pick the sort property, and
        /// SoryByText uses it to decide which header gets the arrow.
        /// </summary>
        private ListBoxItem _comboboxSelectedItem;
        /// <summary>
        /// Cover whose Name _contentCollectionView_Filter compares with each item's Album;
        /// ResetAlbumListEvent replaces it with a blank cover to end album filtering.
        /// </summary>
        public Cover CurrentAlbum;
        /// <summary>
        /// Becomes true on the first assignment to ContentCollectionView, so InitSortContdition
        /// runs only for the first source.
        /// </summary>
        private bool _initContentCollectionFilterEventFlag = false;
        /// <summary>
        /// Poll that resyncs album covers every five seconds. The constructor starts it, and it
        /// keeps running for the life of this object, returning at once outside Album view.
        /// </summary>
        DispatcherTimer CoverFlowItemTimer = new DispatcherTimer();

        private bool _selectAllButtonContent = false;

        /// <summary>
        /// Sort direction shared by SortDescriptionsChange and the header arrows. It starts
        /// Descending and flips only when SortHeaderChange sees a click on the entry that is
        /// already selected.
        /// </summary>
        ListSortDirection Direction = ListSortDirection.Descending;

        /// <summary>
        /// The controls and view bases from here on are assigned from the view. None are created
        /// here, and members that touch them fail if they are still null.
        /// </summary>
        public System.Windows.Controls.StackPanel StatusMessageBar;
        /// <summary>
        /// Used to scroll the list back to the top on a content type change and to activate a DMR
        /// view when playback is queued.
        /// </summary>
        public DmrViewModel dmrViewModel;
        public Views.ContentsView ContentViewWin;
        public System.Windows.Controls.StackPanel Progressbar;
        public System.Windows.Controls.ListView ContentsView;
        public System.Windows.Window MainWindow;
        public System.Windows.Style GridViewItemStyle;
        public System.Windows.Style ListVIewItemStyle;
        public System.Windows.Controls.ComboBox SortComboBox;
        public System.Windows.Controls.ViewBase TileView;
        public System.Windows.Controls.ViewBase ListView;
        public System.Windows.Controls.ViewBase GridView;
        public System.Windows.Controls.ViewBase AlbumView;
        public System.Windows.Controls.ViewBase MovieGridView;
        public System.Windows.Controls.ViewBase PhotoGridView;
        public System.Windows.Controls.ViewBase MusicGridView;
        public System.Windows.Controls.ViewBase MovieListView;
        public System.Windows.Controls.ViewBase PhotoListView;
        public System.Windows.Controls.ViewBase MusicListView;
        public System.Windows.Controls.RadioButton TileRadioButton;
        public System.Windows.Controls.RadioButton ListRadioButton;
        public System.Windows.Controls.RadioButton GridRadioButton;
        /// <summary>
        /// Cover flow control that shows one cover per album in Album view; the album filter
        /// follows its ChangeCoverItem event once SetAlbumListEvent has subscribed.
        /// </summary>
        public CoverFlowLib.ElementFlowEx AlbumList;
        public System.Windows.Controls.RadioButton AlbumRadioButton;

        /// <summary>
        /// False until the first switch to Album view. It lets ChangeView call
        /// SetChangeCoverFlowItem(-1) only on that first switch during the life of this object.
        /// </summary>
        private bool ClickAlbumListView;
        private bool HeaderSortChecked;

        /// <summary>
        /// ContentTypeChanged fires last in the CurrentContentType setter, after the sort choices
        /// and album filter are reset. ViewBaseTypeChanged fires near the end of ChangeView, after
        /// the view type has been saved.
        /// </summary>
        public event ContentTypeChange ContentTypeChanged;
        public event ViewBaseTypeChange ViewBaseTypeChanged;

        #region --'Command Execution' implementation

        /// <summary>
        /// Wraps OnRefresh in a command that is created once; the same lazy pattern backs every
        /// command property below.
        /// </summary>
        public System.Windows.Input.ICommand Refresh
        {
            get
            {
                if (_refresh == null)
                {
                    _refresh = new DelegateCommand(this.OnRefresh);
                }

                return _refresh;
            }
        }

        /// <summary>
        /// Runs the search at once instead of waiting for the two-second debounce in StrSearchText.
        /// </summary>
        public System.Windows.Input.ICommand SearchContents
        {
            get
            {
                if (_searchContents == null)
                {
                    _searchContents = new DelegateCommand(this.OnSearchContents);
                }

                return _searchContents;
            }
        }

        /// <summary>
        /// Bound to the clear button; OnSearchTextClear does nothing when the box is already empty.
        /// </summary>
        public System.Windows.Input.ICommand SearchTextClear
        {
            get
            {
                if (_searchTextClear == null)
                {
                    _searchTextClear = new DelegateCommand(this.OnSearchTextClear);
                }

                return _searchTextClear;
            }
        }

        /// <summary>
        /// Each view command goes through a handler that checks the network warning and plays the
        /// optional sound before calling ChangeView.
        /// </summary>
        public System.Windows.Input.ICommand ViewChangeToTile
        {
            get
            {
                if (_viewChangeToTile == null)
                {
                    _viewChangeToTile = new DelegateCommand(this.OnViewChangeToTile);
                }

                return _viewChangeToTile;
            }
        }

        public System.Windows.Input.ICommand ViewChangeToAlbum
        {
            get
            {
                if (_viewChangeToAlbum == null)
                {
                    _viewChangeToAlbum = new DelegateCommand(this.OnViewChangeToAlbum);
                }

                return _viewChangeToAlbum;
            }
        }

        public System.Windows.Input.ICommand ViewChangeToList
        {
            get
            {
                if (_viewChangeToList == null)
                {
                    _viewChangeToList = new DelegateCommand(this.OnViewChangeToList);
                }

                return _viewChangeToList;
            }
        }

        public System.Windows.Input.ICommand ViewChangeToGrid
        {
            get
            {
                if (_viewChangeToGrid == null)
                {
                    _viewChangeToGrid = new DelegateCommand(this.OnViewChangeToGrid);
                }

                return _viewChangeToGrid;
            }
        }

        /// <summary>
        /// Typed command whose bool parameter from the binding picks select all (true) or deselect
        /// all (false).
        /// </summary>
        public System.Windows.Input.ICommand ToggleSelectDeselectAll
        {
            get
            {
                if (_toggleSelectDeselectAll == null)
                {
                    _toggleSelectDeselectAll = new DelegateCommand<bool>(this.OnToggleSelectDeselectAll);
                }

                return _toggleSelectDeselectAll;
            }
        }

        /// <summary>
        /// LeftContentType를 나타낸다.
        /// </summary>
        public ContentInformation ContentInfo
        {
            get { return _contentInfo; }
            set { _contentInfo = value; }
        }

        public string StrSearchText
        {
            get { return _strSearchText; }
            set
            {
                // One particular command string typed into the search box calls CreateTestXmlFile
                // on the main view model instead of searching. The recursive assignment of an
                // empty string then clears the box and starts the debounce timer like any other
                // edit.
                if (value == "_command:createitemxmlfile")
                {
                    mainViewModel.CreateTestXmlFile();
                    StrSearchText = "";
                    return;
                }

                // The value is stored and announced before the timer starts, so the text box shows
                // it at once even though filtering waits.
                _strSearchText = value;
                OnPropertyChanged("StrSearchText");

                // The length test holds for every non-null string, so each assignment, including
                // an empty one, restarts the debounce. The search runs two seconds after the last
                // change; typing "a" then "b" within two seconds triggers one search with "ab".
                if (_strSearchText.Length >= 0)
                {
                    // The timer and its tick handler are built only once; later assignments reuse
                    // them, so only one handler is ever attached.
                    if (StrSearchTextTimer == null)
                    {
                        StrSearchTextTimer = new DispatcherTimer();
                        StrSearchTextTimer.Interval = new TimeSpan(0, 0, 2);
                        StrSearchTextTimer.Tick += (s, e) =>
                        {
                            // The tick stops the timer first, so the search runs once per pause in
                            // typing rather than every two seconds.
                            StrSearchTextTimer.Stop();
                            // Focus moves to the search button and back to the text box, with
                            // DoEvents in between so the focus change is processed.
                            // SearchTextChanged then filters the view.
                            ContentViewWin.btnSearch.Focus();
                            System.Windows.Forms.Application.DoEvents();
                            ContentViewWin.textbox_SearchText.Focus();

                            SearchTextChanged();
                        };
                    }
                    // Stopping before starting resets the two-second interval, so the countdown
                    // begins again from this change.
                    StrSearchTextTimer.Stop();
                    StrSearchTextTimer.Start();
                }
            }
        }

        public void DefaultContentServerChange(ObservableCollection<LibraryContainer> list)
        {
            // Returns when ContentInfo is null, so the server count stays as it was.
            if (ContentInfo == null)
                return;
            // Counts distinct Server.Name values in the list given, using a linear search through
            // the names already seen. For example, items from servers A, B, A give 2. The list is
            // counted as passed, not through the filtered view.
            List<string> contentServerNames = new List<string>();
            foreach (var item in list)
            {
                bool isListed = false;
                foreach (var item2 in contentServerNames)
                {
                    if (item2 == item.Server.Name)
                        isListed = true;
                }
                if (!isListed)
                    contentServerNames.Add(item.Server.Name);
            }
            ContentInfo.NumberOfCount_Server = contentServerNames.Count;
        }

        public void DefaultContentCountChange(ObservableCollection<LibraryContainer> list)
        {
            if (ContentInfo == null)
                return;
            // Counts the list by enumeration and stores the result as the file count.
            int ContentCountNum = 0;
            foreach (var item in list)
            {
                ContentCountNum++;
            }
            ContentInfo.NumberOfCount_Files = ContentCountNum;

            // The empty-result message is updated only after at least one server search, with no
            // server refresh running and aggregation complete. Under those conditions it shows
            // when the count is zero and the loading canvas is not visible, and it is hidden
            // otherwise. In any other state the flag keeps its previous value.
            if (mainViewModel.ServerSearchCnt != 0 && !mainViewModel.ServerRefresh && mainViewModel.IsServerAggregationCompleted)
            {
                if (ContentInfo.NumberOfCount_Files == 0 && ContentViewWin.ContentsLoadCanvas.Visibility != Visibility.Visible)
                {
                    ContentViewWin.IsShowContentCountErrorMsg = true;
                }
                else
                {
                    ContentViewWin.IsShowContentCountErrorMsg = false;
                }
            }
        }

        public void ServerCountChange()
        {
            if (ContentInfo == null)
                return;
            // Counts distinct servers by UniqueDeviceName over ContentCollectionView.View, so only
            // items that pass the current server, search and album filters are counted; three
            // visible items from one device give 1.
            List<Server> contentServers = new List<Server>();
            foreach (LibraryContainer item in this.ContentCollectionView.View)
            {
                bool isListed = false;
                foreach (var server in contentServers)
                {
                    if (item.Server.UniqueDeviceName == server.UniqueDeviceName)
                        isListed = true;
                }
                if (!isListed)
                    contentServers.Add(item.Server);
            }
            ContentInfo.NumberOfCount_Server = contentServers.Count;
        }

        public void SetMyServerName(string serverName)
        {
            // Finds the My computer entry by comparing its content with the localized label and
            // sets that entry's tooltip. Only the first match changes, and nothing happens if no
            // entry has that label.
            foreach (ComboBoxItem Item in ContentViewWin.cb_serverlists.Items)
            {
                if (Item.Content.ToString() == SmartShare.Properties.Resources.resource_str_MyComputer)
                {
                    Item.ToolTip = serverName;
                    break;
                }
            }
        }

        public void ServerItemChange()
        {
            if (ContentInfo == null)
                return;
            // The whole combo box update is posted asynchronously to the combo box dispatcher, so
            // callers on any thread return before the list changes.
            ContentViewWin.cb_serverlists.Dispatcher.BeginInvoke(new Action(() =>
            {
                // UDN is this machine's server id: the uuid: prefix plus the stored UUID. The loop
                // after it retags the My computer entry with that id once GetUUID yields something
                // beyond the prefix, so later tag comparisons with device names can find it.
                string UDN = "uuid:" + DMSSQLControl.Instance.GetUUID();
                
                //Server의 UUID 값이 변경되었다면 적용
                foreach (ComboBoxItem comboBoxItem in ContentViewWin.cb_serverlists.Items)
                {
                    if (comboBoxItem.Tag == "MYCOMPUTER" && UDN != "uuid:")
                    {
                        comboBoxItem.Tag = UDN;
                    }
                }

                // An empty combo box gets two fixed entries: All content at index 0 and My
                // computer at index 1. My computer is selected, and the removal step below falls
                // back to index 1 as well.
                if (ContentViewWin.cb_serverlists.Items.Count == 0)//default value
                {
                    ComboBoxItem ContentserverItem0 = new ComboBoxItem();
                    ContentserverItem0.Content = SmartShare.Properties.Resources.resource_str_AllContent;
                    ContentserverItem0.ToolTip = SmartShare.Properties.Resources.resource_str_AllContent;
                    ContentserverItem0.Tag = "ALLCONTENT";
                    ContentViewWin.cb_serverlists.Items.Add(ContentserverItem0);

                    ComboBoxItem ContentserverItem1 = new ComboBoxItem();
                    ContentserverItem1.Content = SmartShare.Properties.Resources.resource_str_MyComputer;
                    ContentserverItem1.ToolTip = DMSSetting.GetDMSName();
                    ContentserverItem1.Tag = "MYCOMPUTER";
                    ContentViewWin.cb_serverlists.Items.Add(ContentserverItem1);

                    ContentViewWin.cb_serverlists.SelectedIndex = 1;
                }
                else//add value
                {
                    // On later calls, only the tooltip of this machine's entry is refreshed from
                    // the current DMS name, whether it is still tagged MYCOMPUTER or already
                    // carries the UDN.
                    foreach (ComboBoxItem comboBoxItem in ContentViewWin.cb_serverlists.Items)
                    {
                        //내 Server 이름 변경
                        if (comboBoxItem.Tag == "MYCOMPUTER" || comboBoxItem.Tag.ToString() == UDN)
                        {
                            comboBoxItem.ToolTip = DMSSetting.GetDMSName();
                        }
                    }
                }

                // Appends one entry per server in mainViewModel.Servers whose device name is not
                // yet used as a tag. This machine's own device name is skipped because the My
                // computer entry covers it. Example: with servers X and Y and only X listed, Y is
                // added as a new entry tagged with Y's device name.
                foreach (Server server in this._mainViewModel.Servers)
                {
                    bool isListed = false;
                    foreach (ComboBoxItem comboBoxItem in ContentViewWin.cb_serverlists.Items)
                    {
                        if (server.UniqueDeviceName == comboBoxItem.Tag as string || server.UniqueDeviceName == UDN )
                            isListed = true;
                    }
                    if (!isListed)
                    {
                        ComboBoxItem ContentserverItem = new ComboBoxItem();
                        ContentserverItem.Content = server.Name;
                        ContentserverItem.ToolTip = server.Name;
                        ContentserverItem.Tag = server.UniqueDeviceName;
                        ContentViewWin.cb_serverlists.Items.Add(ContentserverItem);
                    }
                }

                //DB에서 초기화되지 않은 서버 삭제
                if(ContentViewWin.cb_serverlists.Items.Count>2)
                {
                    // Entries are collected first and removed afterwards, because removing from
                    // Items while enumerating it with foreach would throw.
                    List<ComboBoxItem> removeItem = new List<ComboBoxItem>();

                    foreach (ComboBoxItem comboBoxItem in ContentViewWin.cb_serverlists.Items)
                    {
                        bool isKnown = false;
                        foreach (Server server in this._mainViewModel.Servers)
                        {
                            if (server.UniqueDeviceName == comboBoxItem.Tag as string)
                                isKnown = true;
                        }
                        // An entry is kept if a known server has its tag as device name, or if its
                        // tag is the all-content tag, contains MYCOMPUTER or contains this
                        // machine's UDN. Every other entry is marked for removal.
                        if (!isKnown && comboBoxItem.Tag != "ALLCONTENT" && !(comboBoxItem.Tag as string).Contains("MYCOMPUTER") && !(comboBoxItem.Tag as string).Contains(UDN))
                        {
                            removeItem.Add(comboBoxItem);
                        }
                    }
                    
                    try
                    {
                        foreach (ComboBoxItem comboBoxItem in removeItem)
                        {
                            // When the entry to remove is the selected one, the selection moves to
                            // index 1 (My computer) before the entry is removed. Exceptions during
                            // removal are swallowed and end the loop.
                            if (ContentViewWin.cb_serverlists.SelectedItem != null && (ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag as string == comboBoxItem.Tag as string)
                            {
                                ContentViewWin.cb_serverlists.SelectedIndex = 1;
                                ContentViewWin.cb_serverlists.Items.Remove(comboBoxItem);
                            }
                            else
                                ContentViewWin.cb_serverlists.Items.Remove(comboBoxItem);
                        }
                    }
                    catch(Exception e) { }
                }
            }), null);
        }

        public void ContentCountChange()
        {
            if (ContentInfo == null)
                return;
            // Same rule as DefaultContentCountChange, but it counts the items that pass the
            // current filters in ContentCollectionView.View instead of a list passed in.
            int ContentCountNum = 0;
            foreach (LibraryContainer item in ContentCollectionView.View)
            {
                ContentCountNum++;
            }
            ContentInfo.NumberOfCount_Files = ContentCountNum;

            if (mainViewModel.ServerSearchCnt != 0 && !mainViewModel.ServerRefresh && mainViewModel.IsServerAggregationCompleted)
            {
                if (ContentInfo.NumberOfCount_Files == 0 && ContentViewWin.ContentsLoadCanvas.Visibility != Visibility.Visible)
                {
                    ContentViewWin.IsShowContentCountErrorMsg = true;
                }
                else
                {
                    ContentViewWin.IsShowContentCountErrorMsg = false;
                }
            }
        }

        public void SetAlbumListEvent()
        {
            // Each call adds another subscription, so call it once, after AlbumList is assigned.
            AlbumList.ChangeCoverItem += new SelectedChangeItem(AlbumList_ChangeCoverItem);
        }
        private void AlbumList_ChangeCoverItem(Cover item)
        {
            // In Album view, the cover is remembered and the Filter handlers are toggled, which
            // makes the view re-filter for the new album. temp_Filter is attached while the album
            // handler is removed and re-added, then detached, which leaves
            // _contentCollectionView_Filter attached exactly once. Outside Album view both
            // handlers are detached, so no album restriction remains on the list.
            if (CurrentViewType == ViewType.Album)
            {
                CurrentAlbum = item;

                ContentCollectionView.Filter += temp_Filter;
                ContentCollectionView.Filter -= _contentCollectionView_Filter;
                ContentCollectionView.Filter += _contentCollectionView_Filter;
                ContentCollectionView.Filter -= temp_Filter;
            }
            else
            {
                ContentCollectionView.Filter -= _contentCollectionView_Filter;
                ContentCollectionView.Filter -= temp_Filter;
            }
        }


        public void ResetAlbumListEvent()
        {
            // A blank cover means no album is current. Removing the album handler lifts the album
            // restriction and makes the view re-filter.
            CurrentAlbum = new Cover();
            ContentCollectionView.Filter -= _contentCollectionView_Filter;
        }

        private void temp_Filter(object sender, FilterEventArgs e)
        {
            // Rejects every item. It is attached only briefly inside AlbumList_ChangeCoverItem
            // while the album handler is swapped.
            e.Accepted = false;
        }

        private void _contentCollectionView_Filter(object sender, FilterEventArgs e)
        {
            // Items from other albums are rejected outright. Items from the current album must
            // also match the search text through SetSearchItem. The album comparison is exact and
            // case-sensitive.
            if (((LibraryContainer)e.Item).Album == CurrentAlbum.Name)
            {
                SetSearchItem(e);
            }
            else
                e.Accepted = false;
        }
        #endregion

        #endregion


        #region Bind Attribute

        /// <summary>
        /// SortBy 설정(Movie, Photo, Music)
        /// </summary>
        public ListBoxItem ComboboxSelectedItem
        {
            get
            {
                return _comboboxSelectedItem;
            }
            set
            {
                // A null selection is stored without notification or re-sorting. A non-null one
                // raises the change and re-sorts by the item's displayed text, which SortText maps
                // to a property name. Any exception from sorting is swallowed, and the stored
                // selection stays.
                try
                {
                    _comboboxSelectedItem = value;

                    if (_comboboxSelectedItem != null)
                    {
                        OnPropertyChanged("ComboboxSelectedItem");
                        SortDescriptionsChange(_comboboxSelectedItem.Content.ToString());
                    }
                }
                catch
                {

                }
            }
        }



        /// <summary>
        /// Drag&Drop 시 Shift Multi Select로 Drag 하는 경우 DragTip에 Count가 표시되도록 처리하기 위해 Hit 조건에 포함된 결과 리스트 추가
        /// </summary>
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
        /// Select All 버튼 이름 변경 하는 함수
        /// </summary>
        public bool SelectAllButtonContent
        {
            get { return _selectAllButtonContent; }
            set
            {
                // Raises the change so the bound button label switches between its select-all and
                // deselect-all forms.
                _selectAllButtonContent = value;
                OnPropertyChanged("SelectAllButtonContent");
            }
        }
        public MainViewModel _mainViewModel;
        public MainViewModel mainViewModel
        {
            get { return _mainViewModel; }
            set
            {
                // Subscribes to the new main view model so IsOnline follows its IsOnline on each
                // later change of that property. The value is not copied at assignment, and
                // handlers on a previously assigned instance stay subscribed.
                _mainViewModel = value;
                if (_mainViewModel != null)
                {
                    _mainViewModel.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == "IsOnline")
                            IsOnline = mainViewModel.IsOnline;
                    };
                }
            }
        }

        /// <summary>
        /// DMR 리스트
        /// </summary>
        public ObservableCollection<Models.DMRItem> DmrItems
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

        public ContentType CurrentContentType
        {
            get { return _currentContentType; }
            set
            {
                // Order matters here. ContentInfo must already exist because it is written first.
                // Selection is cleared and the list scrolled to the top before the notifications.
                // ChangeSortItems then rebuilds the sort choices for the new type, and
                // ResetAlbumListEvent lifts any album filter before ContentTypeChanged subscribers
                // run.
                _currentContentType = value;
                _contentInfo.CurrentContentType = _currentContentType;
                // _deselectAll is false, so this clears the list selection and HitResultList. When
                // ShowNetworkWarining returns false, the handler returns early and the selection
                // stays.
                OnToggleSelectDeselectAll(_deselectAll);
                dmrViewModel.SetScrollViewerPosition(0, ContentsView);
                OnPropertyChanged("CurrentContentType");
                OnPropertyChanged("ContentTypeText");
                OnPropertyChanged("SearchWatermarkText");
                OnPropertyChanged("IsAlbumViewState");
                //Album Change
                ChangeSortItems();

                ResetAlbumListEvent();

                if (ContentTypeChanged != null)
                    ContentTypeChanged(_currentContentType);
            }
        }
        public ViewType CurrentViewType
        {
            get { return _currentViewType; }
            set
            {
                // Setting the view type rebuilds the sort choices, because Grid view offers a
                // different set of sort entries than the other views.
                _currentViewType = value;
                ChangeSortItems();

                
                // A new one-shot DispatcherTimer with a 1 ms interval runs GridViewReSize on a
                // later dispatcher pass instead of inside the setter. Its tick stops the timer, so
                // it fires once.
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(1);
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    ContentViewWin.GridViewReSize();
                };
                timer.Start();
                
            }
        }

        public string ContentTypeText
        {
            get
            {
                // Maps the content type to the fixed English key that ListViewHeaderChanged
                // compares with. Any other value, including an unset type, reads as Movie.
                switch (_currentContentType)
                {
                    case Evravel.ViewUtils.ContentType.Movie:
                        return "Movie";
                    case Evravel.ViewUtils.ContentType.Photo:
                        return "Photo";
                    case Evravel.ViewUtils.ContentType.Music:
                        return "Music";
                    default:
                        return "Movie";
                }
            }
        }

        /// <summary>
        /// 컨텐츠 리스트를 변경 하는 함수.
        /// </summary>
        /// <param name="items"></param>
        public void ChangeContentCollectionView(ObservableCollection<LibraryContainer> items)
        {
            // The full list is stored even when only one server's items are shown, so
            // RefreshContentCollectionView can rebuild the subset later without a new list.
            tempcontentCollectionView = items;
            // With no server selected yet, a fresh CollectionViewSource gets the whole list.
            // Assigning it through the property attaches ShowFilter if it is the first source.
            if (ContentViewWin.cb_serverlists.SelectedItem == null)
            {
                ContentCollectionView = new CollectionViewSource();
                ContentCollectionView.Source = items;
            }
            else
            {
                // Any tag other than the all-content one picks a single server, and only items
                // whose Server.UniqueDeviceName equals the tag are copied. For example, 10 items
                // with 4 from the chosen server give a 4-item source. The all-content test ignores
                // case; the device name test is exact.
                if ((ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString().ToUpperInvariant() != "ALLCONTENT")
                {
                    ObservableCollection<LibraryContainer> temp =
                        new ObservableCollection<LibraryContainer>();
                    foreach (LibraryContainer selectedItem in items)
                    {
                        if ((ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString() == selectedItem.Server.UniqueDeviceName)
                            temp.Add(selectedItem);
                    }
                    ContentCollectionView.Source = temp;
                    this.CurrentViewItems = temp;
                }
                else
                {
                    ContentCollectionView.Source = items;
                    this.CurrentViewItems = items;
                }
            }
        }

        /// <summary>
        /// RefreshContentCollectionView : 컨텐츠를 Refresh 하는 함수.
        /// </summary>
        public void RefreshContentCollectionView()
        {
            // Runs synchronously on the view's dispatcher, so a background caller waits until the
            // list is rebuilt. Every exception inside the action is swallowed.
            ContentViewWin.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // Refresh indicators are updated before the early returns below, so they
                    // change even when no usable server entry is selected.
                    SetRefreshState();
                    

                    // Returns when the selection is not a ComboBoxItem, which also covers a null
                    // selection.
                    if (!(ContentViewWin.cb_serverlists.SelectedItem is ComboBoxItem))
                    {
                        return;
                    }
                    if (ContentViewWin.cb_serverlists.SelectedItem == null) 
                        return;
                    if ((ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString().ToUpperInvariant() != "ALLCONTENT")
                    {
                        ObservableCollection<LibraryContainer> temp = new ObservableCollection<LibraryContainer>();
                        // Holds a lock on the CollectionViewSource object while walking the stored
                        // full list. It only excludes other code that locks the same object, such
                        // as SortHeaderChange.
                        lock (ContentCollectionView)
                        {
                            foreach (LibraryContainer selectedItem in tempcontentCollectionView)
                            {
                                if ((ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString() == selectedItem.Server.UniqueDeviceName)
                                    temp.Add(selectedItem);
                            }
                        }

                        string UDN = "uuid:" + DMSSQLControl.Instance.GetUUID();
                        ComboBoxItem SelectItem = (ComboBoxItem)(ContentViewWin.cb_serverlists.SelectedItem);

                        // For this machine's own entry, the empty-result message follows the
                        // subset size directly, without the aggregation conditions checked further
                        // down.
                        if ((SelectItem.Tag as string).Contains("MYCOMPUTER") || (SelectItem.Tag as string).Contains(UDN))
                        {
                            if (temp.Count == 0)
                                ContentViewWin.IsShowContentCountErrorMsg = true;
                            else
                                ContentViewWin.IsShowContentCountErrorMsg = false;
                        }
                        ContentCollectionView.Source = temp;
                    }
                    else
                    {
                            ContentCollectionView.Source = tempcontentCollectionView;
                    }

                    // Counts are recomputed from the filtered view after the new source is set, so
                    // they reflect the server choice and the search and album filters together.
                    ContentCountChange();
                    ServerCountChange();

                    if (CurrentViewType == ViewType.Album)
                    {
                        AlbumRefresh();
                    }

                    // Creates ContentInfo when it is missing. The count methods above have already
                    // returned early in that case, so counts appear only on a later refresh.
                    if(ContentInfo==null)
                        ContentInfo = new ContentInformation();

                    // Same empty-result rule as ContentCountChange, applied after the album
                    // refresh; when its conditions hold, it overrides the value set for this
                    // machine's entry above.
                    if (mainViewModel.ServerSearchCnt != 0 && !mainViewModel.ServerRefresh && mainViewModel.IsServerAggregationCompleted)
                    {
                        if (ContentInfo.NumberOfCount_Files == 0 && ContentViewWin.ContentsLoadCanvas.Visibility != Visibility.Visible)
                        {
                            ContentViewWin.IsShowContentCountErrorMsg = true;
                        }
                        else
                        {
                            ContentViewWin.IsShowContentCountErrorMsg = false;
                        }
                    }
                }
                catch
                {

                }
            }), null);
        }

        

        public CollectionViewSource ContentCollectionView
        {
            get
            {
                return _contentCollectionView;
            }
            set
            {
                // The first source assigned also gets ShowFilter through InitSortContdition. The
                // flag then stays set, so a later replacement CollectionViewSource does not get
                // ShowFilter attached on this path.
                _contentCollectionView = value;

                //Filter 초기화 (최초 한번만 불림)
                if (!_initContentCollectionFilterEventFlag)
                {
                    _initContentCollectionFilterEventFlag = true;
                    InitSortContdition();
                }

                OnPropertyChanged("ContentCollectionView");
            }
        }

        public string SearchWatermarkText
        {
            get
            {
                // Every content type, and the default, returns the same watermark text.
                switch (_currentContentType)
                {
                    case Evravel.ViewUtils.ContentType.Movie:
                        return "search";
                    case Evravel.ViewUtils.ContentType.Photo:
                        return "search";
                    case Evravel.ViewUtils.ContentType.Music:
                        return "search";
                    default:
                        return "search";
                }
            }
        }

        public bool isOnline = false;
        
        public bool IsOnline
        {
            get { return isOnline; }
            set
            {
                isOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        /// <summary>
        /// Set at the start of ChangeView and cleared again when ViewBaseTypeChanged is raised at
        /// its end.
        /// </summary>
        bool changeViewState = false;

        public System.Windows.Visibility IsAlbumViewState
        {
            get
            {
                // Only Music offers the album view, so its controls are visible only for Music.
                // The setter ignores its value and only asks bindings to read the getter again.
                switch (_currentContentType)
                {
                    case Evravel.ViewUtils.ContentType.Movie:
                        return Visibility.Collapsed;
                    case Evravel.ViewUtils.ContentType.Photo:
                        return Visibility.Collapsed;
                    case Evravel.ViewUtils.ContentType.Music:
                        return Visibility.Visible;
                    default:
                        return Visibility.Collapsed;
                }
            }
            set
            {
                OnPropertyChanged("IsAlbumViewState");
            }
        }

        /// <summary>
        /// Disabled in Tile view and Auto in List, Grid and Album views, as ChangeView assigns it.
        /// </summary>
        ScrollBarVisibility isListViewScrollBarVisibility = ScrollBarVisibility.Disabled;
        public ScrollBarVisibility IsListViewScrollBarVisibility
        {
            get { return isListViewScrollBarVisibility; }
            set
            {
                isListViewScrollBarVisibility = value;
                OnPropertyChanged("IsListViewScrollBarVisibility");
            }
        }

        public void ChangeSelectAllButtonName(bool selectAll)
        {
            SelectAllButtonContent = selectAll;
        }

        protected void OnSearchContents()
        {
            // Runs the filter at once; a debounce tick still pending from typing will run it once
            // more when it fires.
            SearchTextChanged();
        }

        public void OnSearchTextClear()
        {
            // Only a non-empty box is cleared. Setting the empty string restarts the debounce
            // timer, and SearchTextChanged also runs at once here, so the filter is lifted now and
            // the same check runs again two seconds later.
            if (StrSearchText != "")
            {
                StrSearchText = "";
                SearchTextChanged();
            }
        }

        protected void OnViewChangeToTile()
        {
            logger.LogMessage("Robin", "ContentsViewModel=>", "OnViewChangeToTile");
            // When ShowNetworkWarining returns false the view is left unchanged. Otherwise the
            // optional sound plays and ChangeView switches the view.
            if (!mainViewModel.ShowNetworkWarining())
                return;
            if (OptionProperties.Instance.SoundStatus)
                mainViewModel.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
            ChangeView(ViewType.Tile, true);
        }

        protected void OnViewChangeToAlbum()
        {
            logger.LogMessage("Robin", "ContentsViewModel=>", "OnViewChangeToAlbum");
            if (!mainViewModel.ShowNetworkWarining())
                return;
            if (OptionProperties.Instance.SoundStatus)
                mainViewModel.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
            ChangeView(ViewType.Album, true);
        }

        protected void OnViewChangeToList()
        {
            logger.LogMessage("Robin", "ContentsViewModel=>", "OnViewChangeToList");
            if (!mainViewModel.ShowNetworkWarining())
                return;
            if (OptionProperties.Instance.SoundStatus)
                mainViewModel.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
            ChangeView(ViewType.List, true);
        }

        protected void OnViewChangeToGrid()
        {
            logger.LogMessage("Robin", "ContentsViewModel=>", "OnViewChangeToGrid");
            if (!mainViewModel.ShowNetworkWarining())
                return;
            if (OptionProperties.Instance.SoundStatus)
                mainViewModel.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
            ChangeView(ViewType.Grid, true);
        }

        public void OnRefresh()
        {
            // Same guard and sound as the view commands; the actual refresh is delegated to
            // mainViewModel.RefreshRenderer with true.
            if (!mainViewModel.ShowNetworkWarining())
                return;
            if (OptionProperties.Instance.SoundStatus)
                mainViewModel.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
            Debug.WriteLine("QRS Start OnRefresh");
            FileLogger.Instance.Log(LogLevel.DEBUG, "QRS TEST LOG ::: QRS Start OnRefresh");
            mainViewModel.RefreshRenderer(true);
        }

        protected void OnToggleSelectDeselectAll(bool selectAll)
        {
            Debug.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            if (!mainViewModel.ShowNetworkWarining())
                return;
            if (OptionProperties.Instance.SoundStatus)
                mainViewModel.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
            // Selecting all also fills HitResultList with every item in view order (AddHitResult
            // with null); deselecting empties it. ContentInfomationVisibleControl runs after the
            // selection changes in both cases.
            if (selectAll)
            {
                ContentsView.SelectAll();
                ContentViewWin.ContentInfomationVisibleControl();
                SelectAllButtonContent = true;
                AddHitResult(null);
            }
            else
            {
                ContentsView.UnselectAll();
                ContentViewWin.ContentInfomationVisibleControl();
                SelectAllButtonContent = false;
                HitResultList.Clear();
            }
        }

        #endregion


        public ContentsViewModel()
        {
            // Starts the album poll and sets the refresh state. While ContentViewWin is still
            // null, the SetRefreshState calls made here only raise property notifications, because
            // both visibility methods return early.
            CoverFlowItemTimer.Interval = new TimeSpan(0, 0, 5);
            CoverFlowItemTimer.Tick += new EventHandler(CoverFlowItemTimer_Tick);
            CoverFlowItemTimer.Start();

            // Assigning through IsFastRefresh rather than the field also fills RefreshName.
            IsFastRefresh = OptionInfo.FastRefresh;
            IsServerRefresh = true;

            RefreshTextState = true;
        }

        /// <summary>
        /// Source item count seen at the last album resync, compared on each poll tick.
        /// </summary>
        int ContentItemCount = 0;
        private void CoverFlowItemTimer_Tick(object sender, EventArgs e)
        {
            // Every five seconds in Album view, the unfiltered source collection is counted. If
            // the count equals the last one and the cover flow already has covers, nothing
            // happens. Example: 120 items now, 120 last time and 15 covers shown means skip; 121
            // items stores 121 and runs AlbumRefresh. A change that keeps the count the same is
            // not caught by this check.
            if (CurrentViewType != ViewType.Album)
                return;

            int cnt = 0;
            foreach (LibraryContainer item in ContentCollectionView.View.SourceCollection)
            {
                cnt++;
            }

            if (cnt == ContentItemCount && AlbumList.Count != 0)
                return;
            ContentItemCount = cnt;

            AlbumRefresh();
        }

        #region Event

        #region ListView :: 왼쪽 정렬 버그 수정
        /// <summary>
        /// Unsubscribes from the column collections of all three grid views first, because the Move
        /// calls below raise CollectionChanged again and would re-enter this handler. It
        /// resubscribes to all three at the end.
        /// </summary>
        public void ListViewHeaderChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            (MovieGridView as GridView).Columns.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ListViewHeaderChanged);
            (PhotoGridView as GridView).Columns.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ListViewHeaderChanged);
            (MusicGridView as GridView).Columns.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ListViewHeaderChanged);
            
            // Picks the grid for the current content type; anything that is not Movie or Photo
            // uses the music grid.
            GridView gridView;
            if (ContentTypeText.Equals("Movie"))
            {
                gridView = MovieGridView as GridView;
            }
            else if (ContentTypeText.Equals("Photo"))
            {
                gridView = PhotoGridView as GridView;
            }
            else
            {
                gridView = MusicGridView as GridView;
            }

            // Scans the columns left to right for Width 43 or 10. At the first match, column 0 is
            // moved to that index; at the second, the last column is moved there and the scan
            // stops. Example: 6 columns with matches at 2 and 4 move column 0 to index 2, then
            // column 5 to index 4. Indexes refer to the order at the time of each move.
            bool first = true;
            //정렬 공간이 찾아지면 이동한다.
            for (int index = 0; index < gridView.Columns.Count; index++)
            {
                if (gridView.Columns[index].Width == 43 || gridView.Columns[index].Width == 10)
                {
                    if (first)
                    {
                        gridView.Columns.Move(0, index);
                        first = false;
                    }
                    else
                    {
                        gridView.Columns.Move(gridView.Columns.Count - 1, index);
                        break;
                    }
                }
            }

            (MovieGridView as GridView).Columns.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ListViewHeaderChanged);
            (PhotoGridView as GridView).Columns.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ListViewHeaderChanged);
            (MusicGridView as GridView).Columns.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ListViewHeaderChanged);
        }
        #endregion
        #endregion

        /// <summary>
        /// Stores the inverse of what IsServerRefresh reports.
        /// </summary>
        bool isServerRefresh = false;
        /// <summary>
        /// Backs RefreshText: true shows the refresh label and false collapses it.
        /// </summary>
        bool refreshTextState;//Label
        public void SetRefreshState()
        {
            // Raises both notifications, then updates the two refresh text blocks in the view,
            // whose methods post their changes to the dispatcher.
            OnPropertyChanged("IsServerRefresh");
            OnPropertyChanged("RefreshText");
            RefreshTextVisibilityState();
            CurrentRefreshTextVisibilityState();
        }
        public bool IsServerRefresh
        {
            // The getter returns the negation of the last assigned value. The constructor assigns
            // true, so it reads false until false is assigned.
            get { return !isServerRefresh; }
            set 
            {
                isServerRefresh = value; 
                SetRefreshState();
            }
        }
        public bool RefreshTextState
        {
            get { return refreshTextState; }
            set 
            {
                refreshTextState = value;
                SetRefreshState();
            }
        }

        public void RefreshTextVisibilityState()
        {
            try
            {
                // Returns quietly when the view, the text block or a server selection is missing.
                // The change itself is posted to the combo box dispatcher and reads the selection
                // again when it runs.
                if (ContentViewWin == null || ContentViewWin.tbRefreshTextVisibilityState == null )
                    return;
                if (ContentViewWin.cb_serverlists.SelectedItem == null)
                    return;
                ContentViewWin.cb_serverlists.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // For the all-content entry, the text block is hidden while IsServerRefresh
                    // reads true and visible otherwise. For any single server it is hidden.
                    if ((ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString().ToUpperInvariant() == "ALLCONTENT")
                        ContentViewWin.tbRefreshTextVisibilityState.Visibility = IsServerRefresh ? Visibility.Hidden : Visibility.Visible;
                    else
                        ContentViewWin.tbRefreshTextVisibilityState.Visibility = Visibility.Hidden;
                }), null);
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, "RefreshTextVisibilityState : " + e.ToString());
            }
        }

        public void CurrentRefreshTextVisibilityState()
        {
            try
            {
                if (ContentViewWin == null || ContentViewWin.tbCurrentRefreshTextVisibilityState == null)
                    return;
                if (ContentViewWin.cb_serverlists.SelectedItem == null)
                    return;
                
                ContentViewWin.cb_serverlists.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // For a single server, the text block is hidden while that server's
                        // IsAggregation is true and shown otherwise. A tag that matches no known
                        // server, and the all-content entry, both hide it. Errors in the posted
                        // action and in the setup are swallowed.
                        if ((ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString().ToUpperInvariant() != "ALLCONTENT")
                        {
                            foreach (Server s in _mainViewModel.Servers)
                            {
                                if (s.UniqueDeviceName == (ContentViewWin.cb_serverlists.SelectedItem as ComboBoxItem).Tag.ToString())
                                {
                                    ContentViewWin.tbCurrentRefreshTextVisibilityState.Visibility = s.IsAggregation ? Visibility.Hidden : Visibility.Visible;
                                    return;
                                }
                            }
                            ContentViewWin.tbCurrentRefreshTextVisibilityState.Visibility = Visibility.Hidden;
                        }
                        else
                            ContentViewWin.tbCurrentRefreshTextVisibilityState.Visibility = Visibility.Hidden;
                    }
                    catch { }
                }), null);
            }
            catch { }
        }
        public Visibility RefreshText
        {
            get 
            {
                if (!refreshTextState)
                    return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }

        /// <summary>
        /// A value of AddTo is forwarded by AddContent to the player of an empty queue, and
        /// AddContent resets it to empty after every call.
        /// </summary>
        public string PlayModel { get; set; }

        #region GridView & ListView
        private void ChangeGridView()
        {
            // Points GridView at the grid for the content type; an unrecognized type leaves the
            // previous grid in place.
            switch (_currentContentType)
            {
                case Evravel.ViewUtils.ContentType.Movie:
                    GridView = MovieGridView;
                     break;
                case Evravel.ViewUtils.ContentType.Photo:
                    GridView = PhotoGridView;
                     break;
                case Evravel.ViewUtils.ContentType.Music:
                    GridView = MusicGridView;
                     break;

            }
        }

        public GridView GetGridViewColumn(GridView gridView, String columnList)
        {
            // Reorders columns to follow a comma-separated list of header tags, starting at index
            // 1 so column 0 stays put. Each entry is compared untrimmed with a
            // GridViewColumnHeader Tag; entries with no match are skipped and use no position.
            // Example: "Title,Size" on [x, Size, Date, Title] moves Title to 1, giving [x, Title,
            // Size, Date], and Size is already at 2. The same GridView instance is returned.
            String []columnOrder = columnList.Split(',');

            int index = 1;
            foreach (string str in columnOrder)
            {
                GridViewColumn item = null;
                foreach (GridViewColumn column in gridView.Columns )
                {
                    if (column.Header is GridViewColumnHeader)
                    {
                        GridViewColumnHeader header = column.Header as GridViewColumnHeader;
                        if (header.Tag != null && header.Tag.ToString() == str)
                        {
                            item = column;
                            break;
                        }
                    }
                }
                if( item != null )
                {
                    gridView.Columns.Move(gridView.Columns.IndexOf(item), index);
                    ++index;
                }
            }

            return gridView;
        }
        private void ChangeListView()
        {
            // Same selection as ChangeGridView, for the list views; an unrecognized type keeps the
            // previous ListView.
            switch (_currentContentType)
            {
                case Evravel.ViewUtils.ContentType.Movie:
                    ListView = MovieListView;
                    break;
                case Evravel.ViewUtils.ContentType.Photo:
                    ListView = PhotoListView;
                    break;
                case Evravel.ViewUtils.ContentType.Music:
                    ListView = MusicListView;
                     break;
            }
        }

        #endregion

        #region XAML에서 Binding 해놓은 메서드 (RelayCommand)
        public void ChangeView(Evravel.ViewUtils.ViewType type, bool refreshType)
        {
            // The item at the top of the current screen is captured before the switch and scrolled
            // back into place at the end, so the list stays near the same content across views. A
            // null item skips the restore.
            LibraryContainer scrollItem = ContentViewWin.GetCurrentScreenDefaultItem();

            Mouse.SetCursor(Cursors.Wait);
            // Marks a switch in progress so ViewBaseTypeChanged is raised at the end. The view is
            // told first through its own ViewBaseTypeChanged method.
            changeViewState = true;
            ContentViewWin.ViewBaseTypeChanged(type);
            SelectAllButtonContent = false;
            // The current grid's column layout is saved before the grid may be swapped for
            // another.
            _mainViewModel.SaveGridViewColumn();
            switch (type)
            {
                // Every non-album view empties the cover flow and lifts the album filter. Tile
                // also drops the item container style and sets the scroll bar mode to Disabled.
                case ViewType.Tile:
                    ContentsView.View = TileView;
                    CurrentViewType = ViewType.Tile;
                    TileRadioButton.IsChecked = true;
                    ContentsView.ItemContainerStyle = null;
                    AlbumList.RemoveAll();
                    ResetAlbumListEvent();
                    IsListViewScrollBarVisibility = ScrollBarVisibility.Disabled;
                    break;
                case ViewType.List:
                    // ChangeListView must run before the assignment so the list view that matches
                    // the content type is used.
                    ChangeListView();
                    ContentsView.View = ListView;
                    CurrentViewType = ViewType.List;
                    ListRadioButton.IsChecked = true;
                    ContentsView.ItemContainerStyle = ListVIewItemStyle;

                    AlbumList.RemoveAll();
                    ResetAlbumListEvent();
                    IsListViewScrollBarVisibility = ScrollBarVisibility.Auto;
                    break;
                case ViewType.Grid:
                    // Same ordering as List: ChangeGridView picks the per-type grid before it
                    // becomes the ListView's View.
                    ChangeGridView();
                    ContentsView.View = GridView;
                    CurrentViewType = ViewType.Grid;
                    GridRadioButton.IsChecked = true;
                    ContentsView.ItemContainerStyle = GridViewItemStyle;

                    AlbumList.RemoveAll();
                    ResetAlbumListEvent();
                    IsListViewScrollBarVisibility = ScrollBarVisibility.Auto;
                    break;
                // Album view fills the cover flow from the current items before
                // CurrentSelectedItemEvent runs. SetChangeCoverFlowItem(-1) runs only on the first
                // album switch, tracked by ClickAlbumListView.
                case ViewType.Album:
                    ContentsView.View = AlbumView;
                    CurrentViewType = ViewType.Album;
                    AlbumRadioButton.IsChecked = true;
                    ContentsView.ItemContainerStyle = GridViewItemStyle;
                    SetAlbumList();
                    AlbumList.CurrentSelectedItemEvent();
                    if (!ClickAlbumListView)
                    {
                        AlbumList.SetChangeCoverFlowItem(-1);
                        ClickAlbumListView = true;
                    }
                    
                    IsListViewScrollBarVisibility = ScrollBarVisibility.Auto;
                    break;
                default:
                    break;
            }

            // The chosen view is remembered per content type in OptionProperties and then saved,
            // so each type reopens in its own view. An unrecognized type stores nothing, but
            // SaveViewType still runs.
            if (CurrentContentType == ContentType.Movie)
            {
                Evravel.ViewUtils.OptionProperties.Instance.MovieViewType = type;
            }
            else if (CurrentContentType == ContentType.Photo)
            {
                Evravel.ViewUtils.OptionProperties.Instance.PhotoViewType = type;
            }
            else if (CurrentContentType == ContentType.Music)
            {
                Evravel.ViewUtils.OptionProperties.Instance.MusicViewType = type;
            }

            _mainViewModel.SaveViewType();

            // changeViewState was set at the start, so the event is raised whenever there is a
            // subscriber, and the flag is cleared again.
            if (ViewBaseTypeChanged != null && changeViewState)
            {
                changeViewState = false;
                ViewBaseTypeChanged(type);
            }
            Mouse.SetCursor(Cursors.Arrow);
            if (scrollItem != null)
                ContentViewWin.SetContentAreaScrollChanged(scrollItem);
        }

        private void View_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Rebuilds the covers only for Music in Album view; the content type is read from
            // mainViewModel, not from this class.
            if (_mainViewModel.CurrentContentType == ContentType.Music && CurrentViewType == ViewType.Album)
            {
                SetAlbumList();
            }
        }
        private void View_CollectionChanged2(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // ShowFilter subscribes this to the view's CollectionChanged, so the not-found message
            // is re-evaluated whenever the filtered view changes.
            ContentViewWin.ContentNotfoundMsg();
        }
        
        #region Method :: Album
        private int GetAlbumIndex(Cover cover)
        {
            // Linear search of the cover flow by exact Name. It returns the position or -1.
            int index = 0;
            foreach (Cover item in AlbumList.DataSource)
            {
                if (item.Name == cover.Name)
                    return index;
                index++;
            }
            return -1;
        }

        private void AlbumRefresh()
        {
            // With no covers yet, SetAlbumList does a full rebuild instead of a sync.
            if (AlbumList.Count == 0)
            {
                SetAlbumList();
                ContentViewWin.ContentNotfoundMsg();
                return;
            }
            try
            {
                // Without search text, covers are synced with all music items: missing album names
                // are added and covers with no item left are removed. With search text, only
                // albums that have at least one item passing SetSearchItem are kept.
                if (StrSearchText.Equals(""))
                {
                    // The lock on the source collection object only excludes other code locking
                    // that same object. Leaving Album view during the walk returns at once and
                    // leaves the cover list partly updated.
                    lock (this.ContentCollectionView.View.SourceCollection)
                    {
                        List<Cover> coverList = new List<Cover>();

                        foreach( LibraryContainer item in this.ContentCollectionView.View.SourceCollection)
                        {
                            if (item.IsMusicItem)
                            {
                                if (CurrentViewType != ViewType.Album)
                                    return;

                                // One candidate cover per music item, carrying album name, artist
                                // as tag and art URI as image. GetAlbumIndex drops repeats when
                                // adding, so the first item of each album supplies its artist and
                                // art. Tracks A1 and A2 of album A and B1 of album B give covers A
                                // (from A1) and B.
                                Cover cover = new Cover()
                                {
                                    Name = item.Album,
                                    ItemTag = item.Artist,
                                    Image = item.ArtUri
                                };
                                coverList.Add(cover);
                            }
                        }
                        foreach (Cover item in coverList)
                        {
                            if (item.Name != null && CurrentViewType == ViewType.Album && GetAlbumIndex(item) == -1)
                            {
                                AlbumList.Add(item);
                            }
                            else if (CurrentViewType != ViewType.Album)
                                return;
                        }

                        // Each cover whose name no longer appears as any item's Album (exact,
                        // case-sensitive) is collected and removed after the loop, since
                        // AlbumList.DataSource cannot change while it is being enumerated.
                        List<Cover> deleteList = new List<Cover>();
                        foreach (Cover cover in AlbumList.DataSource)
                        {
                            bool hasItem = false;
                            lock (this.ContentCollectionView.View.SourceCollection)
                            {
                                foreach (LibraryContainer item in this.ContentCollectionView.View.SourceCollection)
                                {
                                    if (item.Album != null && item.Album.Equals(cover.Name))
                                    {
                                        hasItem = true;
                                        break;
                                    }
                                }
                            }
                            if (!hasItem)
                                deleteList.Add(cover);
                        }
                        foreach (Cover cover in deleteList)
                        {
                            AlbumList.Remove(cover);
                        }

                        
                        // Selection handling: when the selected cover's name differs from the one
                        // recorded here and covers exist, the first cover is selected;
                        // SetSelectItemData follows every index change.
                        Cover prevSelectItem = new Cover();  
                        if( AlbumList.CoverFlow.SelectedItem is Cover )
                        {
                            prevSelectItem = (Cover)AlbumList.CoverFlow.SelectedItem;
                        }

                        if (!prevSelectItem.Equals(null))
                        {
                            try
                            {
                                Cover selectedItem = (Cover)(AlbumList.CoverFlow).SelectedItem;
                                if (prevSelectItem.Name != selectedItem.Name && AlbumList.DataSource.Count != 0)
                                {
                                    AlbumList.CoverFlow.SelectedIndex = 0;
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
                                AlbumList.CoverFlow.SelectedIndex = 0;
                                AlbumList.SetSelectItemData();
                            }
                        }

                        // An empty cover flow always ends with no selection.
                        if (AlbumList.DataSource.Count == 0)
                        {
                            AlbumList.CoverFlow.SelectedIndex = -1;
                            AlbumList.SetSelectItemData();
                        }

                    }
                }
                else
                {
                    // Search branch: covers are built for all music items. Every cover whose album
                    // has no item passing SetSearchItem is then dropped from the candidates and
                    // removed from the cover flow. Searching "live" keeps album A if one of its
                    // titles contains "Live", and removes album B if none of its items match.
                    List<Cover> coverList = new List<Cover>();

                    System.Collections.IEnumerable tempCollection = this.ContentCollectionView.View.SourceCollection;
                    lock (tempCollection)
                    {
                        foreach (LibraryContainer item in this.ContentCollectionView.View.SourceCollection)
                        {
                            if (item.IsMusicItem)
                            {
                                if (CurrentViewType != ViewType.Album)
                                    return;

                                Cover cover = new Cover()
                                {
                                    Name = item.Album,
                                    ItemTag = item.Artist,
                                    Image = item.ArtUri
                                };
                                coverList.Add(cover);
                            }
                        }
                    }
                    List<Cover> deleteList = new List<Cover>();
                    tempCollection = this.ContentCollectionView.View.SourceCollection;
                    lock (tempCollection)
                    {
                        try
                        {
                            foreach (Cover cover in coverList)
                            {
                                bool hasItem = false;
                                foreach (LibraryContainer item in this.ContentCollectionView.View.SourceCollection)
                                {
                                    // The item must pass the search and carry exactly the cover's
                                    // album name. An exception in this scan is swallowed, and
                                    // deleteList keeps what it had collected so far.
                                    if (SetSearchItem(item) && item.Album != null && item.Album.Equals(cover.Name))
                                    {
                                        hasItem = true;
                                        break;
                                    }
                                }
                                if (!hasItem)
                                    deleteList.Add(cover);
                            }
                        }
                        catch { }

                        Cover prevSelectItem = new Cover();
                        if (AlbumList.CoverFlow.SelectedItem is Cover)
                        {
                            prevSelectItem = (Cover)AlbumList.CoverFlow.SelectedItem;
                        }

                        foreach (Cover cover in deleteList)
                        {
                            coverList.Remove(cover);
                        }

                        foreach (Cover item in coverList)
                        {
                            if (item.Name != null && CurrentViewType == ViewType.Album && GetAlbumIndex(item) == -1)
                            {
                                AlbumList.Add(item);
                            }
                            else if (CurrentViewType != ViewType.Album)
                            {
                                return;
                            }
                        }
                        foreach (Cover cover in deleteList)
                        {
                            AlbumList.Remove(cover);
                        }
                        if (!prevSelectItem.Equals(null))
                        {
                            try
                            {
                                Cover selectedItem2 = (Cover)(AlbumList.CoverFlow).SelectedItem;
                                if (prevSelectItem.Name != selectedItem2.Name && AlbumList.DataSource.Count!=0)
                                {
                                    AlbumList.CoverFlow.SelectedIndex = 0;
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
                                AlbumList.CoverFlow.SelectedIndex = 0;
                                AlbumList.SetSelectItemData();
                            }
                        }
                        // In the search branch, a previous selection without a name also clears
                        // the selection to -1.
                        if (AlbumList.DataSource.Count == 0 || prevSelectItem.Name == null)
                        {
                            AlbumList.CoverFlow.SelectedIndex = -1;
                            AlbumList.SetSelectItemData();
                        }
                    }
                }
                // The not-found message is updated after either branch. Any exception is logged as
                // an error, and the cover flow keeps whatever state it reached.
                ContentViewWin.ContentNotfoundMsg();
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, "AlbumRefresh :: " + e.ToString());
            }
        }

        /// <summary>
        /// This rebuilds the cover list from scratch. It empties AlbumList first and adds a cover
        /// for each album name that music items set, once per name.
        /// </summary>
        private void SetAlbumList()
        {
            // Filled only in the search branch, where the current selection is recorded before the
            // covers change.
            Cover prevSelectItem = new Cover();

            AlbumList.RemoveAll();
            // Returns with an empty cover flow when the view's SourceCollection is not the same
            // object as Source.
            if (this.ContentCollectionView.View.SourceCollection != this.ContentCollectionView.Source)
            {
                return;
            }

            if (StrSearchText.Equals(""))
            {
                lock (this.ContentCollectionView.View.SourceCollection)
                {
                    List<Cover> coverList = new List<Cover>();
                    foreach (LibraryContainer item in this.ContentCollectionView.View.SourceCollection)
                    {
                        if (item.IsMusicItem)
                        {
                            if (CurrentViewType != ViewType.Album)
                                return; 
                            
                            Cover cover = new Cover()
                            {
                                Name = item.Album,
                                ItemTag = item.Artist,
                                Image = item.ArtUri
                            };
                            coverList.Add(cover);
                        }
                    }
                    // Every fifth added cover, DoEvents processes pending window messages and the
                    // thread sleeps 5 ms. Adding 23 new covers pauses after covers 5, 10, 15 and
                    // 20.
                    int SleepCount = 0;
                    foreach (Cover item in coverList)
                    {
                        if (item.Name != null && CurrentViewType == ViewType.Album && GetAlbumIndex(item) == -1)
                        {
                            AlbumList.Add(item);
                            // SetChangeCoverFlowItem(-1) is called after every single add, not
                            // once at the end.
                            AlbumList.SetChangeCoverFlowItem(-1);

                            SleepCount++;
                            if (SleepCount % 5 == 0)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(5);
                                
                            }
                        }
                        else if (CurrentViewType != ViewType.Album)
                            return;
                    }

                    // Same removal pass as in AlbumRefresh. It drops covers whose name matches no
                    // item's Album.
                    List<Cover> deleteList = new List<Cover>();
                    foreach (Cover cover in AlbumList.DataSource)
                    {
                        bool hasItem = false;
                        lock (this.ContentCollectionView.View.SourceCollection)
                        {
                            foreach (LibraryContainer item in this.ContentCollectionView.View.SourceCollection)
                            {
                                if (item.Album != null && item.Album.Equals(cover.Name))
                                {
                                    hasItem = true;
                                    break;
                                }
                            }
                        }
                        if (!hasItem)
                            deleteList.Add(cover);
                    }
                    foreach (Cover cover in deleteList)
                    {
                        AlbumList.Remove(cover);
                    }
                }
            }
            else
            {
                // Search branch: as in AlbumRefresh, only albums with at least one item passing
                // the search keep a cover, and the current selection is recorded before covers
                // change.
                List<Cover> coverList = new List<Cover>();
                System.Collections.IEnumerable tempCollection = this.ContentCollectionView.View.SourceCollection;
                lock (tempCollection)
                {
                    foreach (LibraryContainer item in this.ContentCollectionView.View.SourceCollection)
                    {
                        if (item.IsMusicItem)
                        {
                            if (CurrentViewType != ViewType.Album)
                                return;

                            Cover cover = new Cover()
                            {
                                Name = item.Album,
                                ItemTag = item.Artist,
                                Image = item.ArtUri
                            };
                            coverList.Add(cover);
                        }
                    }
                }
                List<Cover> deleteList = new List<Cover>();
                tempCollection = this.ContentCollectionView.View.SourceCollection;
                lock (tempCollection)
                {
                    try
                    {
                        foreach (Cover cover in coverList)
                        {
                            bool hasItem = false;
                            foreach (LibraryContainer item in this.ContentCollectionView.View.SourceCollection)
                            {
                                if (SetSearchItem(item) && item.Album != null && item.Album.Equals(cover.Name))
                                {
                                    hasItem = true;
                                    break;
                                }
                            }
                            if (!hasItem)
                                deleteList.Add(cover);
                        }
                    }
                    catch
                    {

                    }
                    if (AlbumList.CoverFlow.SelectedItem is Cover)
                    {
                        prevSelectItem = (Cover)AlbumList.CoverFlow.SelectedItem;
                    }
                    foreach (Cover cover in deleteList)
                    {
                        coverList.Remove(cover);
                    }
                    foreach (Cover item in coverList)
                    {
                        if (item.Name != null && CurrentViewType == ViewType.Album && GetAlbumIndex(item) == -1)
                        {
                            AlbumList.Add(item);
                            AlbumList.SetChangeCoverFlowItem(-1);

                            //AlbumList발생 되고 textbox에 focus가 안감
                            System.Windows.Forms.Application.DoEvents();
                            // Unlike the unfiltered branch, every added cover here triggers
                            // DoEvents and a 30 ms pause, so 10 matching albums add at least 300
                            // ms.
                            System.Threading.Thread.Sleep(30);
                        }
                        else if (CurrentViewType != ViewType.Album)
                            return;
                    }

                    foreach (Cover cover in deleteList)
                    {
                        AlbumList.Remove(cover);
                    }
                    // If the selected cover's name now differs from the recorded one and covers
                    // exist, the first cover is selected; cast errors are swallowed.
                    if (!prevSelectItem.Equals(null))
                    {
                        try
                        {
                            Cover selectedItem = (Cover)(AlbumList.CoverFlow).SelectedItem;
                            if (prevSelectItem.Name != selectedItem.Name && AlbumList.DataSource.Count != 0)
                            {
                                AlbumList.CoverFlow.SelectedIndex = 0;
                                AlbumList.SetSelectItemData();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        #endregion

        #region Method :: SortBy
        private void ChangeSortItems()
        {
            // Rebuilds the sort combo box for the content type and for Grid versus any other view,
            // then tries to keep the previous choice by its displayed text. Without a match, and
            // unless the old text was the Sort by placeholder, the first entry (Title) is chosen.
            // Example: Length chosen for Movie, then a switch to the Photo list, selects Title,
            // since Photo offers no Length.
            switch (CurrentContentType)
            {
                case ContentType.Movie:
                    {
                        // The text is read before Items.Clear, which drops the current selection.
                        string oldComboboxItemName = SortComboBox.Text;
                        if( CurrentViewType != ViewType.Grid )
                        {
                            //Movie::List
                            ComboBoxItem sortItem0 = new ComboBoxItem();
                            sortItem0.Content = SmartShare.Properties.Resources.resource_str_Title;

                            ComboBoxItem sortItem1 = new ComboBoxItem();
                            sortItem1.Content = SmartShare.Properties.Resources.resource_str_Length;

                            ComboBoxItem sortItem2 = new ComboBoxItem();
                            sortItem2.Content = SmartShare.Properties.Resources.resource_str_Size;

                            ComboBoxItem sortItem3 = new ComboBoxItem();
                            sortItem3.Content = SmartShare.Properties.Resources.resource_str_Date;

                            ComboBoxItem sortItem5 = new ComboBoxItem();
                            sortItem5.Content = SmartShare.Properties.Resources.resource_str_DMSName;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(sortItem0);
                            SortComboBox.Items.Add(sortItem1);
                            SortComboBox.Items.Add(sortItem2);
                            SortComboBox.Items.Add(sortItem3);
                            SortComboBox.Items.Add(sortItem5);
                        }
                        else
                        {
                            //Movie::Grid
                            ComboBoxItem sortItem0 = new ComboBoxItem();
                            // The Movie grid adds frame size and subtitle entries to the set used
                            // by the other movie views.
                            sortItem0.Content = SmartShare.Properties.Resources.resource_str_Title;

                            ComboBoxItem sortItem1 = new ComboBoxItem();
                            sortItem1.Content = SmartShare.Properties.Resources.resource_str_Length;

                            ComboBoxItem sortItem2 = new ComboBoxItem();
                            sortItem2.Content = SmartShare.Properties.Resources.resource_str_Size;

                            ComboBoxItem sortItem3 = new ComboBoxItem();
                            sortItem3.Content = SmartShare.Properties.Resources.resource_str_Date;

                            ComboBoxItem sortItem4 = new ComboBoxItem();
                            sortItem4.Content = SmartShare.Properties.Resources.resource_str_FrameSize;

                            ComboBoxItem sortItem5 = new ComboBoxItem();
                            sortItem5.Content = SmartShare.Properties.Resources.resource_str_DMSName;

                            ComboBoxItem sortItem6 = new ComboBoxItem();
                            sortItem6.Content = SmartShare.Properties.Resources.resource_str_Wi_Subtitle;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(sortItem0);
                            SortComboBox.Items.Add(sortItem1);
                            SortComboBox.Items.Add(sortItem2);
                            SortComboBox.Items.Add(sortItem3);
                            SortComboBox.Items.Add(sortItem4);
                            SortComboBox.Items.Add(sortItem5);
                            SortComboBox.Items.Add(sortItem6);
                        }
                        


                        foreach (ComboBoxItem cbi in SortComboBox.Items)
                        {
                            if (cbi.Content.ToString().Equals(oldComboboxItemName))
                            {
                                SortComboBox.SelectedItem = cbi;
                                break;
                            }
                        }
                        // SelectedIndex is below zero only when no entry matched the old text.
                        if (SortComboBox.SelectedIndex < 0 && oldComboboxItemName != Resources.resource_str_SortBy)
                        {
                            SortComboBox.SelectedIndex = 0;
                        }
                        break;
                    }
                case ContentType.Photo:
                    {
                        string oldComboboxItemName = SortComboBox.Text;

                        if ( CurrentViewType != ViewType.Grid)
                        {
                            //Photo::List
                            ComboBoxItem sortItem0 = new ComboBoxItem();
                            sortItem0.Content = SmartShare.Properties.Resources.resource_str_Title;

                            ComboBoxItem sortItem1 = new ComboBoxItem();
                            sortItem1.Content = SmartShare.Properties.Resources.resource_str_Size;

                            ComboBoxItem sortItem2 = new ComboBoxItem();
                            sortItem2.Content = SmartShare.Properties.Resources.resource_str_Date;

                            ComboBoxItem sortItem3 = new ComboBoxItem();
                            sortItem3.Content = SmartShare.Properties.Resources.resource_str_DMSName;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(sortItem0);
                            SortComboBox.Items.Add(sortItem1);
                            SortComboBox.Items.Add(sortItem2);
                            SortComboBox.Items.Add(sortItem3);
                        }
                        else
                        {
                            //Photo::Grid
                            ComboBoxItem sortItem0 = new ComboBoxItem();
                            sortItem0.Content = SmartShare.Properties.Resources.resource_str_Title;

                            ComboBoxItem sortItem1 = new ComboBoxItem();
                            // The Photo grid adds a photo size entry, which SortText maps to
                            // FrameSize like the movie frame size.
                            sortItem1.Content = SmartShare.Properties.Resources.resource_str_PhotoSize;

                            ComboBoxItem sortItem2 = new ComboBoxItem();
                            sortItem2.Content = SmartShare.Properties.Resources.resource_str_Size;

                            ComboBoxItem sortItem3 = new ComboBoxItem();
                            sortItem3.Content = SmartShare.Properties.Resources.resource_str_Date;

                            ComboBoxItem sortItem4 = new ComboBoxItem();
                            sortItem4.Content = SmartShare.Properties.Resources.resource_str_DMSName;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(sortItem0);
                            SortComboBox.Items.Add(sortItem1);
                            SortComboBox.Items.Add(sortItem2);
                            SortComboBox.Items.Add(sortItem3);
                            SortComboBox.Items.Add(sortItem4);
                        }
                    
                        foreach (ComboBoxItem cbi in SortComboBox.Items)
                        {
                            if (cbi.Content.ToString().Equals(oldComboboxItemName))
                            {
                                SortComboBox.SelectedItem = cbi;
                                break;
                            }
                        }
                        if (SortComboBox.SelectedIndex < 0 && oldComboboxItemName != Resources.resource_str_SortBy)
                        {
                            SortComboBox.SelectedIndex = 0;
                        }
                        break;
                    }
                case ContentType.Music:
                    {
                        string oldComboboxItemName = SortComboBox.Text;
                        if (CurrentViewType != ViewType.Grid)
                        {
                            //Music::List
                            ComboBoxItem sortItem0 = new ComboBoxItem();
                            // The Music views other than Grid offer title, length, size, genre,
                            // album, artist and DMS name.
                            sortItem0.Content = SmartShare.Properties.Resources.resource_str_Title;

                            ComboBoxItem sortItem1 = new ComboBoxItem();
                            sortItem1.Content = SmartShare.Properties.Resources.resource_str_Length;

                            ComboBoxItem sortItem2 = new ComboBoxItem();
                            sortItem2.Content = SmartShare.Properties.Resources.resource_str_Size;

                            ComboBoxItem sortItem3 = new ComboBoxItem();
                            sortItem3.Content = SmartShare.Properties.Resources.resource_str_Genre;

                            ComboBoxItem sortItem4 = new ComboBoxItem();
                            sortItem4.Content = SmartShare.Properties.Resources.resource_str_Album;

                            ComboBoxItem sortItem5 = new ComboBoxItem();
                            sortItem5.Content = SmartShare.Properties.Resources.resource_str_Artist;

                            ComboBoxItem sortItem7 = new ComboBoxItem();
                            sortItem7.Content = SmartShare.Properties.Resources.resource_str_DMSName;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(sortItem0);
                            SortComboBox.Items.Add(sortItem1);
                            SortComboBox.Items.Add(sortItem2);
                            SortComboBox.Items.Add(sortItem3);
                            SortComboBox.Items.Add(sortItem4);
                            SortComboBox.Items.Add(sortItem5);
                            SortComboBox.Items.Add(sortItem7);
                        }
                        else
                        {
                            //Music::Grid
                            ComboBoxItem sortItem0 = new ComboBoxItem();
                            sortItem0.Content = SmartShare.Properties.Resources.resource_str_Title;

                            ComboBoxItem sortItem1 = new ComboBoxItem();
                            sortItem1.Content = SmartShare.Properties.Resources.resource_str_Length;

                            ComboBoxItem sortItem2 = new ComboBoxItem();
                            sortItem2.Content = SmartShare.Properties.Resources.resource_str_Artist;

                            ComboBoxItem sortItem3 = new ComboBoxItem();
                            sortItem3.Content = SmartShare.Properties.Resources.resource_str_Genre;

                            ComboBoxItem sortItem4 = new ComboBoxItem();
                            sortItem4.Content = SmartShare.Properties.Resources.resource_str_Album;

                            ComboBoxItem sortItem5 = new ComboBoxItem();
                            sortItem5.Content = SmartShare.Properties.Resources.resource_str_TrackNum;

                            ComboBoxItem sortItem6 = new ComboBoxItem();
                            sortItem6.Content = SmartShare.Properties.Resources.resource_str_Size;


                            ComboBoxItem sortItem7 = new ComboBoxItem();
                            sortItem7.Content = SmartShare.Properties.Resources.resource_str_DMSName;

                            SortComboBox.Items.Clear();
                            SortComboBox.Items.Add(sortItem0);
                            SortComboBox.Items.Add(sortItem1);
                            SortComboBox.Items.Add(sortItem2);
                            SortComboBox.Items.Add(sortItem3);
                            SortComboBox.Items.Add(sortItem4);
                            SortComboBox.Items.Add(sortItem6);
                            SortComboBox.Items.Add(sortItem7);
                        }
                        // Same reselection by text as for Movie and Photo.
                        foreach (ComboBoxItem cbi in SortComboBox.Items)
                        {
                            if (cbi.Content.ToString().Equals(oldComboboxItemName))
                            {
                                SortComboBox.SelectedItem = cbi;
                                break;
                            }
                        }

                        if (SortComboBox.SelectedIndex < 0 && oldComboboxItemName != Resources.resource_str_SortBy)
                        {
                            SortComboBox.SelectedIndex = 0;
                        }
                        break;
                    }
                default:
                    break;

            }
        }
        private string SortText(String msg)
        {
            // Maps a localized sort label to the LibraryContainer property name used in a
            // SortDescription, using exact, case-sensitive comparison with the resource strings.
            // Both photo size and frame size map to FrameSize, and an unknown label yields an
            // empty name. For example, the Length label gives Duration and the Size label gives
            // Lsize.
            if (SmartShare.Properties.Resources.resource_str_Length.Equals(msg))
                return "Duration";
            else if (SmartShare.Properties.Resources.resource_str_Title.Equals(msg))
                return "Title";
            else if (SmartShare.Properties.Resources.resource_str_Size.Equals(msg))
                return "Lsize";
            else if (SmartShare.Properties.Resources.resource_str_Genre.Equals(msg))
                return "Genre";
            else if (SmartShare.Properties.Resources.resource_str_Album.Equals(msg))
                return "Album";
            else if (SmartShare.Properties.Resources.resource_str_Artist.Equals(msg))
                return "Artist";
            else if (SmartShare.Properties.Resources.resource_str_Date.Equals(msg))
                return "Date";
            else if (SmartShare.Properties.Resources.resource_str_Grade.Equals(msg))
                return "Rating";
            else if (SmartShare.Properties.Resources.resource_str_Resolution.Equals(msg))
                return "Resolution";
            else if (SmartShare.Properties.Resources.resource_str_TrackNum.Equals(msg))
                return "SortTrackNumber";
            else if (SmartShare.Properties.Resources.resource_str_PhotoSize.Equals(msg))
                return "FrameSize";
            else if (SmartShare.Properties.Resources.resource_str_FrameSize.Equals(msg))
                return "FrameSize";
            else if (SmartShare.Properties.Resources.resource_str_DMSName.Equals(msg))
                return "DMSName";
            else if (SmartShare.Properties.Resources.resource_str_Wi_Subtitle.Equals(msg))
                return "SubTitle";
            else return "";
        }
        #endregion

        #region Method :: Search
        /// <summary>
        /// 1 while ShowFilter is counted as attached, 0 after SearchTextChanged detaches it for
        /// empty text.
        /// </summary>
        private int FilterCount = 0;
        private void InitSortContdition()
        {
            // Once attached, ShowFilter sends every item through SetSearchItem, which accepts all
            // items while the search text is empty.
            ContentCollectionView.Filter += ShowFilter;
            FilterCount ++;
        }

        public void SearchTextChanged()
        {
            // In Music album view, the covers are rebuilt first so they follow the new text. Then:
            // empty text with the filter attached detaches it and updates the not-found message;
            // non-empty text with it detached attaches it; non-empty text with it attached adds
            // the handler again, which makes the view re-filter with the new text.
            if (_mainViewModel.CurrentContentType == ContentType.Music && CurrentViewType == ViewType.Album)//검색
            {
                SetAlbumList();
            }
            //if search totextbox is empty, remove filter evet
            if (_strSearchText.Equals("") && FilterCount.Equals(1))
            {
                ContentCollectionView.Filter -= ShowFilter;
                FilterCount = 0;
                ContentViewWin.ContentNotfoundMsg();
            }
            else if (FilterCount.Equals(0) && !_strSearchText.Equals(""))
            {
                ContentCollectionView.Filter += ShowFilter;
                FilterCount ++;
            }
            else if (FilterCount.Equals(1))
            {
                ContentCollectionView.Filter += ShowFilter;
            }
        }

        private void ShowFilter(object sender, FilterEventArgs e)
        {
            // Runs once per item during filtering. Removing and then adding
            // View_CollectionChanged2 keeps a single subscription on the current view and still
            // subscribes a newly created view.
            if (ContentCollectionView.View != null)
            {
                //event remove and add
                ContentCollectionView.View.CollectionChanged -= View_CollectionChanged2;
                ContentCollectionView.View.CollectionChanged += View_CollectionChanged2;
            }
            SetSearchItem(e);
        }
        
        private void SetSearchItem(FilterEventArgs e)
        {
            // Empty search text accepts every item.
            if (_strSearchText.Equals(""))
            {
                e.Accepted = true;
                return;
            }
            // A null or non-LibraryContainer item leaves Accepted as it was.
            LibraryContainer item = e.Item as LibraryContainer;

            if (item != null)
            {
                // DoEvents runs once per filtered item, so window messages are processed during a
                // long filter pass.
                System.Windows.Forms.Application.DoEvents();
                // Title and album are checked for every kind of item. Video then checks author,
                // date, resolution and DMS name; photo checks date, colour depth, resolution and
                // DMS name; music checks artist, genre, author, track number, date and DMS name.
                // The first hit accepts, and an item of none of these kinds is rejected. Searching
                // "jazz" accepts a track whose Genre is "Jazz".
                if (StringContains(item.Title))
                {
                    e.Accepted = true;
                    return;
                }
                if (StringContains(item.Album))
                {
                    e.Accepted = true;
                    return;
                }

                if (item.IsVideoItem)
                {
                    if (StringContains(item.Author))
                    {
                        e.Accepted = true;
                        return;
                    }
                    if (StringContains(item.Date))
                    {
                        e.Accepted = true;
                        return;
                    }
                    if (StringContains(item.Resolution))
                    {
                        e.Accepted = true;
                        return;
                    }
                    
                    if (StringContains(item.DMSName))
                    {
                        e.Accepted = true;
                        return;
                    }

                    e.Accepted = false;
                    return;
                }
                else if (item.IsPhotoItem)
                {
                    if (StringContains(item.Date))
                    {
                        e.Accepted = true;
                        return;
                    }
                    if (StringContains(item.ColorDepth))
                    {
                        e.Accepted = true;
                        return;
                    }
                    if (StringContains(item.Resolution))
                    {
                        e.Accepted = true;
                        return;
                    }
                    if (StringContains(item.DMSName))
                    {
                        e.Accepted = true;
                        return;
                    }

                    e.Accepted = false;
                    return;
                }
                else if (item.IsMusicItem)
                {
                    if (StringContains(item.Artist))
                    {
                        e.Accepted = true;
                        return;
                    }
                    if (StringContains(item.Genre))
                    {
                        e.Accepted = true;
                        return;
                    }

                    if (StringContains(item.Author))
                    {
                        e.Accepted = true;
                        return;
                    }

                    if (StringContains(item.TrackNumber))
                    {
                        e.Accepted = true;
                        return;
                    }
                    if (StringContains(item.Date))
                    {
                        e.Accepted = true;
                        return;
                    }
                    if (StringContains(item.DMSName))
                    {
                        e.Accepted = true;
                        return;
                    }

                    e.Accepted = false;
                    return;
                }
                else
                    e.Accepted = false;

            }
        }


        /// <summary>
        /// Boolean form used by the album cover code. After title and album it checks, for video,
        /// artist, genre, author, duration, size, date, bit rate, resolution and DMS name; for
        /// photo, date, colour depth, resolution, size and DMS name; for music, artist, genre,
        /// author, track number, duration, date, bit rate and DMS name. Empty text gives true; a
        /// null item or unknown kind gives false.
        /// </summary>
        private bool SetSearchItem(LibraryContainer contentItem)
        {
            if (_strSearchText.Equals(""))
            {                
                return true;
            }
            if (contentItem != null)
            {
                System.Windows.Forms.Application.DoEvents();
                if (StringContains(contentItem.Title))
                {
                    return true;
                }
                if (StringContains(contentItem.Album))
                {
                    return true;
                }

                if (contentItem.IsVideoItem)
                {
                    if (StringContains(contentItem.Artist))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.Genre))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.Author))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.Duration))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.Size))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.Date))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.BitRate))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.Resolution))
                    {
                        return true;
                    }
                    if( StringContains(contentItem.DMSName ))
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
                    if(StringContains(contentItem.ColorDepth))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.Resolution))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.Size))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.DMSName))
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
                    if (StringContains(contentItem.Genre))
                    {
                        return true;
                    }

                    if (StringContains(contentItem.Author))
                    {
                        return true;
                    }

                    if (StringContains(contentItem.TrackNumber))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.Duration))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.Date))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.BitRate))
                    {
                        return true;
                    }
                    if (StringContains(contentItem.DMSName))
                    {
                        return true;
                    }
                    return false;
                }
                
            }
            return false;
        }

        private bool StringContains(String str)
        {
            // Null or empty fields never match. Otherwise the test is a case-insensitive substring
            // match, with ToLower applied to both sides in the current culture: "Live at Home"
            // matches "AT HO".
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
            else
                return false;
        }
        #endregion
        #endregion

        #region XAML에서 Binding 해놓은 메서드1 (Command Pattern)

        

        /// <summary>
        /// Sort 할 header를 설정한다.
        /// </summary>
        /// <param name="sortBy"></param>
        public void SortHeaderChange(string sortBy)
        {
            // Locks the CollectionViewSource object, the same one RefreshContentCollectionView
            // locks. It strips the △ and ▽ arrows and surrounding spaces from the header text,
            // then looks for a sort entry where either string contains the other, using the
            // entry's ToString text. Exceptions are swallowed.
            try
            {
                lock (ContentCollectionView)
                {
                    foreach (ComboBoxItem cbi in SortComboBox.Items)
                    {
                        sortBy = sortBy.Trim(new char[] { '△' });
                        sortBy = sortBy.Trim(new char[] { '▽' });
                        sortBy = sortBy.Trim();
                        if (cbi.ToString().Contains(sortBy) || sortBy.Contains(cbi.ToString()))
                        {
                            // A click on the header of the entry already selected flips Direction
                            // and re-sorts: Descending becomes Ascending and the arrow turns from
                            // ▽ to △. Otherwise the entry is only selected and the direction is
                            // kept.
                            if (SortComboBox.SelectedItem == cbi)
                            {
                                if (Direction == ListSortDirection.Descending)
                                    Direction = ListSortDirection.Ascending;
                                else
                                    Direction = ListSortDirection.Descending;
                                SortDescriptionsChange(sortBy);
                                break;
                            }

                            SortComboBox.SelectedItem = cbi;
                            break;
                        }
                    }
                }
                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// SortDescriptions 각각의 항목을 변경함.
        /// </summary>
        /// <param name="msg"></param>
        public void SortDescriptionsChange(string msg)
        {
            try
            {
                {
                    if (ContentsView != null)
                    {
                        if (HeaderSortChecked) return;
                        // Replaces all sort descriptions with one for the mapped property in the
                        // shared Direction; an unknown label gives an empty property name. Frame
                        // size sorts add FrameSize2 as a second key in the same direction. Header
                        // texts are then re-announced so the arrows move. Exceptions are swallowed
                        // and leave whatever descriptions were already set.
                        this.ContentCollectionView.SortDescriptions.Clear();

                        string sortProperty = SortText(msg);
                        FileLogger.Instance.Log(LogLevel.DEBUG, "SortHeaderChange : " + sortProperty);
                        FileLogger.Instance.Log(LogLevel.DEBUG, "SortHeaderChange : " + Direction);
                        this.ContentCollectionView.SortDescriptions.Add(new SortDescription(sortProperty, Direction));
                        if (sortProperty.Equals("FrameSize"))
                            this.ContentCollectionView.SortDescriptions.Add(new SortDescription("FrameSize2", Direction));

                        ChangeGridViewHeader();
                    }
                }
                
            }
            catch
            {
            }
        }

        /// <summary>
        /// Content 를 INIT.
        /// </summary>
        /// <param name="dmrindex"></param> dmr index
        /// <param name="contents"></param> list of container item
        /// <param name="dmrNicname"></param>
        public void InitContent(int dmrindex, ObservableCollection<LibraryContainer> contents, string dmrNicname)
        {
            try
            {

                // Replaces the play queue of the DMR at dmrindex. The nickname must still match
                // that DMR, otherwise nothing happens; an index out of range or any other
                // exception is swallowed.
                DMRItem dmr = this.DmrItems[dmrindex];
                if (dmrNicname != dmr.Nickname)
                {
                    return;
                }
                // A DMR that is not stopped gets an asynchronous stop request before its queue is
                // cleared.
                if (dmr.CurrentState != PlayState.STOPPED)
                {
                    dmr.PlayControlModel.StopAsync();
                }
                // Clearing also resets repeat to Normal, but only when the queue had items. With
                // an empty queue the existing repeat state stays and decides the markers below.
                if (dmr.QueueList.Count > 0)
                {
                    dmr.QueueList.Clear();
                    dmr.PlayListFileStatus.Clear();
                    dmr.RepeatState = RepeatPlayState.Normal;
                    dmr.DmrModel.DmrMouseLeftButtonDown = false;
                }

                // Items are numbered from 1 in list order, and each gets the [ R ] marker under
                // repeat-all.
                int num = 1;
                foreach (LibraryContainer item in contents)
                {
                    PlayListItem playitem = new PlayListItem(item, num++);
                    if (dmr.RepeatState == RepeatPlayState.All)
                    {
                        playitem.ItemStatus = "[ R ]";
                    }
                    dmr.QueueList.Add(playitem);
                }

                // A non-empty queue activates the DMR view, starts at index 0, updates the control
                // buttons for that position, calls PlayPhoto and enables the repeat controls. An
                // empty contents list leaves the queue empty and skips this step.
                if (dmr.QueueList.Count > 0 )
                {
                    dmrViewModel.ChangeDmrViewState(dmr);
                    dmr.CurrentPlayItemIndex = 0;

                    dmr.PlayControlModel.PlayControlButtonEnabled(dmr.QueueList.Count, dmr.CurrentPlayItemIndex);
                    dmr.PlayControlModel.PlayPhoto();

                    dmr.PlayControlModel.RepeatVisible = Visibility.Visible;
                    dmr.DmrModel.RepeatBottomEnabled = true;
                }

                //Reset Selected Play Item
                dmr.PlayListItemSelectAllCh();
                dmr.PlayControlModel.RepeatVisibleState();
                 
            }
            catch
            {
            }
        }

        /// <summary>
        /// Content 를 Add.
        /// </summary>
        /// <param name="dmrindex"></param> dmr index
        /// <param name="contents"></param> list of container item
        /// <param name="dmrNicname"></param>
        public void AddContent(int dmrindex, ObservableCollection<LibraryContainer> contents, string dmrNicname)
        {
            try
            {
                // Appends items to the queue of the DMR at dmrindex, with the same nickname check
                // and swallowed exceptions as InitContent. With an empty contents list and a
                // non-empty queue, reading contents[0] throws and the call ends in the catch.
                DMRItem dmr = this.DmrItems[dmrindex];
                if (dmrNicname != dmr.Nickname)
                {
                    return;
                }

                if (dmr.QueueList.Count > 0)
                {
                    // When the queue's first item is of another media kind (video, photo or music)
                    // than the first new item, playback stops and the queue is cleared with repeat
                    // reset, so new items are not appended after a different kind. Only the first
                    // items are compared.
                    if (dmr.QueueList[0].LibraryContainer.IsVideoItem && (!contents[0].IsVideoItem) ||
                        dmr.QueueList[0].LibraryContainer.IsPhotoItem && (!contents[0].IsPhotoItem) ||
                        dmr.QueueList[0].LibraryContainer.IsMusicItem && (!contents[0].IsMusicItem) )
                    {
                        dmr.PlayControlModel.StopAction();
                        if (dmr.QueueList.Count > 0)
                        {
                            dmr.QueueList.Clear();
                            dmr.RepeatState = RepeatPlayState.Normal;
                            dmr.DmrModel.DmrMouseLeftButtonDown = false;
                        }
                    }
                }

                // An AddTo mode on this view model is passed to the player only when the queue is
                // empty.
                if (PlayModel == "AddTo" && dmr.QueueList.Count == 0)
                {
                    dmr.PlayControlModel.PlayModel = "AddTo";
                }

                //Device에 추가
                int num = dmr.QueueList.Count + 1;
                // Numbering continues after the existing queue: with 3 queued, two new items
                // become 4 and 5. Photos get a duration from the slideshow interval, so 5 seconds
                // is stored as 0:00:05.
                foreach (LibraryContainer item in contents)
                {
                    if (item.IsPhotoItem)
                    {
                        item.Duration =  TimeSpan.FromSeconds(dmr.PlayControlModel.PlayPhotoTimerSeconds).ToString("h\\:mm\\:ss");
                    }
                    PlayListItem playitem = new PlayListItem(item, num++);
                    if (dmr.RepeatState == RepeatPlayState.All)
                    {
                        playitem.ItemStatus = "[ R ]";
                    }

                    dmr.QueueList.Add(playitem);

                    // Buttons are updated after each add. The first item into an empty queue sets
                    // index 0, starts playback and activates the DMR view if it is not already
                    // active; later items only extend the queue. Errors from starting playback are
                    // swallowed item by item.
                    dmr.PlayControlModel.PlayControlButtonEnabled(dmr.QueueList.Count, dmr.CurrentPlayItemIndex);
                    try
                    {
                        if (dmr.QueueList.Count <= 1)//Load 되지 않았던 Play 에 파일 추가 시
                        {
                            dmr.PlayControlModel.PlayControlButtonEnabled(1, 0);
                            dmr.CurrentPlayItemIndex = 0;
                            dmr.PlayControlModel.PlayControlButtonEnabled(dmr.QueueList.Count, dmr.CurrentPlayItemIndex);
                            dmr.PlayControlModel.PlayAsync();
                            if (dmr.DmrViewState != DmrViewState.Active)
                                dmrViewModel.ChangeDmrViewState(dmr);
                        }
                    }
                    catch
                    {
                    }
                }

                // The DMR's nickname becomes the play-to name on both the DMR view model and the
                // DMR.
                dmrViewModel.PlayToName = dmr.Nickname;
                dmr.PlayToName = dmrViewModel.PlayToName;

                // PlayModel is cleared after each call, so an AddTo mode applies to one call only.
                PlayModel = string.Empty;
                //Reset Selected Play Item
                dmr.PlayListItemSelectAllCh();
                dmr.PlayControlModel.RepeatVisible = Visibility.Visible;
                dmr.DmrModel.RepeatBottomEnabled = true;
                dmr.PlayControlModel.RepeatVisibleState();

                // DoEvents processes pending window messages before the method returns.
                System.Windows.Forms.Application.DoEvents();
                
            }
            catch
            {
            }
        }

        

        /// <summary>
        /// Drag &amp; Drop을 위해 ListView에서 각 드래그 Item의 Count를 표시하는 부분
        /// ref : ContentsView_PreviewMouseLeftButtonDown_1, ContentsView_PreviewMouseLeftButtonUp_1
        /// </summary>
        /// <param name="selectedContents">Drag 되는 ListItem</param>
        public void AddHitResult( ObservableCollection<LibraryContainer> selectedContents)
        {
            // Fills HitResultList in the view's current order, so it follows sorting and
            // filtering: with a selection, only view items contained in it; with null, every item.
            // The walk moves the view's current position and leaves it past the last item. The
            // do-while reads CurrentItem once even for an empty view, where it is null and is not
            // added.
            HitResultList.Clear(); // 리스트 초기화
            if (selectedContents != null)
            {
                ContentCollectionView.View.MoveCurrentToFirst();
                do
                {
                    LibraryContainer currentContainer = ContentCollectionView.View.CurrentItem as LibraryContainer;       
                    if (selectedContents.Contains(currentContainer))
                    {
                        HitResultList.Add(currentContainer);
                    }
                } while (ContentCollectionView.View.MoveCurrentToNext());
            }
            else
            {
                ContentCollectionView.View.MoveCurrentToFirst();
                do
                {
                    LibraryContainer currentContainer = ContentCollectionView.View.CurrentItem as LibraryContainer;
                    if (currentContainer != null)
                        HitResultList.Add(currentContainer);
                } while (ContentCollectionView.View.MoveCurrentToNext());
            }
        }

        /// <summary>
        /// LeftMouseClick으로 선택되어 있는 항목들을 추가
        /// ref : ContentsView_PreviewMouseLeftButtonDown_1
        /// </summary>
        public void AddToHitTestResultList()
        {
            // Copies ListView SelectedItems, which are in selection order, and lets AddHitResult
            // reorder them to view order; selecting the fifth and then the second item gives
            // [second, fifth].
            ObservableCollection<LibraryContainer> selectedContents = new ObservableCollection<LibraryContainer>();
            foreach (LibraryContainer item in this.ContentsView.SelectedItems)
                selectedContents.Add(item);

            AddHitResult(selectedContents);
        }

        /// <summary>
        /// 복수개의 Item 선택 후 Drag 하는 경우
        /// Drag 시 상단에 복수개의 이미지를 합성한 이미지가 나타나도록 하는 부분
        /// </summary>
        public void ItemDragStart()
        {
            // Forwards to mainViewModel; ItemDragEnd must follow to disable the drag shadow again.
            mainViewModel.DragShadowEnable();
        }

        public void ItemDragEnd()
        {
            mainViewModel.DragShadowDisable();
        }
        #endregion

        #region GridViewHeader easy display bug Fix 

        public string HeaderTitle
        {
            // Each header text is its localized label plus an arrow from SoryByText when the
            // current sort entry contains that label. With Title sorted ascending, the title
            // column reads the title label followed by " △".
            get { return SmartShare.Properties.Resources.resource_str_Title + SoryByText(SmartShare.Properties.Resources.resource_str_Title); }
        }

        public string HeaderSubTitle
        {
            get { return SmartShare.Properties.Resources.resource_str_Wi_Subtitle + SoryByText(SmartShare.Properties.Resources.resource_str_Wi_Subtitle); }
        }
        public string HeaderLength
        {
            get { return SmartShare.Properties.Resources.resource_str_Length + SoryByText(SmartShare.Properties.Resources.resource_str_Length); }
        }

        public string HeaderSize
        {
            get { return SmartShare.Properties.Resources.resource_str_Size + SoryByText(SmartShare.Properties.Resources.resource_str_Size); }
        }

        public string HeaderDate
        {
            get { return SmartShare.Properties.Resources.resource_str_Date + SoryByText(SmartShare.Properties.Resources.resource_str_Date); }
        }

        public string HeaderFrameSize
        {
            get { return SmartShare.Properties.Resources.resource_str_FrameSize + SoryByText(SmartShare.Properties.Resources.resource_str_FrameSize); }
          
        }

        public string HeaderRating
        {
            get { return SmartShare.Properties.Resources.resource_str_Rating + SoryByText(SmartShare.Properties.Resources.resource_str_Rating);  }
           
        }

        public string HeaderPhotoSize
        {
            get { return SmartShare.Properties.Resources.resource_str_PhotoSize + SoryByText(SmartShare.Properties.Resources.resource_str_PhotoSize); }

        }

        public string HeaderTrack
        {
            get { return SmartShare.Properties.Resources.resource_str_TrackNum + SoryByText(SmartShare.Properties.Resources.resource_str_TrackNum); }
        }

        public string HeaderAlbum
        {
            get { return SmartShare.Properties.Resources.resource_str_Album + SoryByText(SmartShare.Properties.Resources.resource_str_Album); }
        }

        public string HeaderGenre
        {
            get { return SmartShare.Properties.Resources.resource_str_Genre + SoryByText(SmartShare.Properties.Resources.resource_str_Genre); }
        }

        public string HeaderArtist
        {
            get { return SmartShare.Properties.Resources.resource_str_Artist + SoryByText(SmartShare.Properties.Resources.resource_str_Artist); }
        }

        public string HeaderDMSName
        {
            get { return SmartShare.Properties.Resources.resource_str_DMSName + SoryByText(SmartShare.Properties.Resources.resource_str_DMSName); }
        }

        public string HeaderSubtitle
        {
            get { return SmartShare.Properties.Resources.resource_str_Wi_Subtitle + SoryByText(SmartShare.Properties.Resources.resource_str_Wi_Subtitle); }
        }
        //sort select box
        private void ChangeGridViewHeader()
        {
            // Re-announces the header texts so their bindings pick up the moved arrow after each
            // sort change.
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
        //body setting
        private string SoryByText(string msg)
        {
            // No sort selection gives no arrow. Otherwise a header whose label occurs in the
            // selected entry's ToString text gets " △" for Ascending or " ▽" for Descending.
            if (ComboboxSelectedItem == null)
                return "";
            
            if (ComboboxSelectedItem.ToString().Contains(msg))
            {
                if (Direction == ListSortDirection.Ascending)
                {
                    return " △";
                }
                else return " ▽";
            }
            else
                return "";
        }
        #endregion

        #region DrillIn/DrillOut
        /// <summary>
        /// Label of the refresh button, set by RefreshButtonModeChange.
        /// </summary>
        string refreshName = "";

        public string RefreshName
        {
            get { return refreshName; }
            set
            {
                refreshName = value;
                OnPropertyChanged("RefreshName");
            }
        }

        /// <summary>
        /// Initialized from OptionInfo.FastRefresh. The constructor assigns it again through
        /// IsFastRefresh so that RefreshName is filled.
        /// </summary>
        bool isFastRefresh =   OptionInfo.FastRefresh;
        public bool IsFastRefresh
        {
            get { return isFastRefresh; }
            set
            {
                // Changing the mode relabels the refresh button at once.
                isFastRefresh = value;
                RefreshButtonModeChange();
            }
        }

        public void RefreshButtonModeChange()
        {
            // Fast mode uses the fast-refresh label; otherwise the normal refresh label is used.
            if (isFastRefresh)
            {
                RefreshName = SmartShare.Properties.Resources.resource_str_FastRefresh;
            }
            else
            {
                RefreshName = SmartShare.Properties.Resources.resource_str_Refresh;
            }
        }
        #endregion
    }

}
