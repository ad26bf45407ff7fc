/*
 * Backs a WPF view that lists media renderers (DMRItem) and the play queue of the renderer that is
 * currently chosen. It turns user actions on that queue into changes to the renderer's QueueList
 * and PlayControlModel. Lazily built DelegateCommands run refresh, hide, removal, repeat cycling
 * and select-all. Drop handlers add or reorder PlayListItem rows, and other public methods mark,
 * gray, bold or scroll rows. Most methods read rows through the bound QueueListBox after editing
 * CurrentDmr.QueueList, so both must be set first, and the code relies on the list box showing
 * that same collection. After each change, rows are renumbered from 1 and RepeatVisibleState and
 * PlayControlButtonEnabled run so the control bar matches the queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Threading;

using Evravel.Views;
using Evravel.Models;
using Evravel.ViewUtils;

using DMCStack.Common;
using DMCStack.Utils;

using Brushes = System.Windows.Media.Brushes;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using Orientation = System.Windows.Controls.Orientation;

namespace Evravel.ViewModels
{
    public class DmrViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared logging singleton; each LogMessage call here passes a fixed tag and an action
        /// name, and sometimes an index or a play state.
        /// </summary>
        LoggingMessageControl logger = LoggingMessageControl.Instance;

        /// <summary>
        /// Command backing fields stay null until their ICommand property is first read; from then
        /// on the same instance is returned on every read.
        /// </summary>
        private DelegateCommand _refresh;
        private DelegateCommand _hidePlayList;
        private DelegateCommand _playlistItemRemove;
        private DelegateCommand _playlistItemRepeat;
        /// <summary>
        /// Created eagerly so DmrCollectionView has a value before any binding replaces it.
        /// </summary>
        private CollectionViewSource _dmrCollectionView = new CollectionViewSource();
        
        private SolidColorBrush _defaultBrush;

        public SolidColorBrush DefaultBrush
        {
            get { return _defaultBrush; }
            set { _defaultBrush = value; base.OnPropertyChanged("DefaultBrush"); }
        }

        private ListBox _queueListBox;
        
        /// <summary>
        /// Nearly every queue method reads rows and selection through this list box, so it must be
        /// assigned before any command, drop or removal runs.
        /// </summary>
        public ListBox QueueListBox
        {
            get { return _queueListBox; }
            set
            {
                _queueListBox = value;
                // The cast means the value must be a ListView or null; any other ListBox makes
                // this setter throw InvalidCastException.
                QueueListView = (ListView)_queueListBox;
            }
        }
        /// <summary>
        /// Filled only by the QueueListBox setter; ChangeView assigns its View.
        /// </summary>
        public ListView QueueListView;

        private ListBox dmrListBox;
        public ListBox DmrListBox
        {
            get { return dmrListBox; }
            set { dmrListBox = value; }
        }

        /// <summary>
        ///  play on 항목 어쎄시볼리티
        /// </summary>
        public Visibility PlayToVisible
        {
            // Computed from CurrentDmrViewType, whose setter raises change notice for this name,
            // so no backing field is needed.
            get
            {
                if (this.CurrentDmrViewType == DmrViewType.PlayTo)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 플레이리스트 항목 어쎄시볼리티
        /// </summary>
        public Visibility PlayListVisible
        {
            // Visible only in PlayList mode, so for any one view type at most one of the two
            // visibility properties is Visible.
            get
            {
                if (this.CurrentDmrViewType == DmrViewType.PlayList)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// GridView is the view that ChangeView applies; ChangeGridView points it at
        /// DefaultGridView or PhotoGridView, which the owning view must assign first.
        /// </summary>
        public ViewBase GridView;
        public ViewBase DefaultGridView;
        public ViewBase PhotoGridView;

        /// <summary>
        /// Set back to false after every removal so the header check box no longer shows as
        /// checked.
        /// </summary>
        private bool _isHeaderChecked;
        public bool IsHeaderChecked
        {
            get { return _isHeaderChecked; }
            set
            {
                _isHeaderChecked = value;
                OnPropertyChanged("IsHeaderChecked");
            }
        }

        private ContentType _currentContentType;
        /// <summary>
        /// Write-only: the value is read through ContentTypeText, so the setter raises change
        /// notice for both names.
        /// </summary>
        public ContentType CurrentContentType
        {
            set
            {
                _currentContentType = value;
                OnPropertyChanged("CurrentContentType");
                OnPropertyChanged("ContentTypeText");
            }
        }

        /// <summary>
        /// Maps the stored content type to the theme name that ChangeDmrTheme passes on; any value
        /// outside the four cases falls back to "Movie".
        /// </summary>
        public string ContentTypeText
        {
            get
            {
                switch (_currentContentType)
                {
                    case ContentType.Movie:
                        return "Movie";
                    case ContentType.Photo:
                        return "Photo";
                    case ContentType.Music:
                        return "Music";
                    case ContentType.Explorer:
                        return "Explorer";
                    default:
                        return "Movie";
                }
            }
        }

        /// <summary>
        /// Cached from the collection view's Source so that ChangeDmrTheme can walk the renderer
        /// items directly.
        /// </summary>
        private ObservableCollection<DMRItem> _dmrItems;

        public CollectionViewSource DmrCollectionView
        {
            get
            {
                return _dmrCollectionView;
            }
            set
            {
                _dmrCollectionView = value;
                // If Source is not an ObservableCollection<DMRItem>, the as-cast stores null in
                // _dmrItems; if value itself is null, the previous cache is kept.
                if (_dmrCollectionView != null)
                {
                    _dmrItems = (_dmrCollectionView.Source as ObservableCollection<DMRItem>);
                }                    

                OnPropertyChanged("DmrCollectionView");
            }
        }

        private DmrViewType _currentDmrViewType;
        /// <summary>
        /// The setter also raises change notice for PlayToVisible and PlayListVisible, because both
        /// are computed from this value.
        /// </summary>
        public DmrViewType CurrentDmrViewType
        {
            get { return _currentDmrViewType; }
            set
            {
                _currentDmrViewType = value;
                OnPropertyChanged("CurrentDmrViewType");

                OnPropertyChanged("PlayToVisible");
                OnPropertyChanged("PlayListVisible");
            }
        }
        /// <summary>
        /// Plain get/set over currentSelectedItem, which is declared further down with -1 as its
        /// starting value.
        /// </summary>
        public int CurrentSelectedItem
        {
            get { return currentSelectedItem; }
            set { currentSelectedItem = value; }
        }

        private MainViewModel mainViewModel;

        /// <summary>
        /// Used for the network check, sound playback, renderer refresh and select-all; the
        /// handlers dereference it without a null test, so it must be assigned before any command
        /// runs.
        /// </summary>
        public MainViewModel MainViewModel
        {
            get { return mainViewModel; }
            set { mainViewModel = value; }
        }

        private ContentsViewModel _refContentsViewModel;
        public ContentsViewModel RefContentsViewModel
        {
            get { return _refContentsViewModel; }
            set { _refContentsViewModel = value; }
        }

        public CheckBox HeaderCheckBox { get; set; }

        private DMRItem _currentDmr;
        /// <summary>
        /// The renderer that the queue belongs to. ChangeDmrViewState sets it, and almost every
        /// queue method reads its QueueList, state and PlayControlModel without checking for null.
        /// </summary>
        public DMRItem CurrentDmr
        {
            get { return _currentDmr; }
            set
            {
                _currentDmr = value;
                OnPropertyChanged("CurrentDmr");
            }
        }

        public ICommand Refresh
        {
            get
            {
                if (_refresh == null)
                    _refresh = new DelegateCommand(OnRefresh);
                return _refresh;
            }
        }

        public ICommand HidePlayList
        {
            get
            {
                if (_hidePlayList == null)
                    _hidePlayList = new DelegateCommand(OnHidePlayList);
                return _hidePlayList;
            }
        }

        public ICommand PlaylistItemRemove
        {
            get
            {
                if (_playlistItemRemove == null)
                    _playlistItemRemove = new DelegateCommand(OnPlaylistItemRemove);
                return _playlistItemRemove;
            }
        }

        public ICommand PlaylistItemRepeat
        {
            get
            {
                if (_playlistItemRepeat == null)
                {
                    _playlistItemRepeat = new DelegateCommand(OnPlaylistItemRepeat);
                }
                return _playlistItemRepeat;
            }
        }

        /// <summary>
        /// Starts with the localized Select All text from the app's resources; the setter lets a
        /// caller change the label and raises change notice.
        /// </summary>
        private string _dmr_selectAllButtonContent = SmartShare.Properties.Resources.resource_str_SelectAll;
        public string DMR_SelectAllButtonContent
        {
            get
            {
                return _dmr_selectAllButtonContent;
            }
            set
            {
                _dmr_selectAllButtonContent = value;
                OnPropertyChanged("DMR_SelectAllButtonContent");
            }
        }

        private DelegateCommand _PlaylistItemSelectAll;
        public ICommand PlaylistItemSelectAll
        {
            get
            {
                if (_PlaylistItemSelectAll == null)
                {
                    _PlaylistItemSelectAll = new DelegateCommand(DmrListItemSelectAll);
                }
                return _PlaylistItemSelectAll;
            }
        }

        /// <summary>
        /// Select-all is done entirely by MainViewModel; this method only forwards the call.
        /// </summary>
        public void DmrListItemSelectAll()
        {
            mainViewModel.DmrPlayListItemSelectAll();
        }

        /// <summary>
        /// Re-scans for renderers. It stops early when ShowNetworkWarining returns false, plays the
        /// startup sound if sound is on, then calls RefreshRenderer(true).
        /// </summary>
        protected void OnRefresh()
        {
            Debug.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            Debug.WriteLine("OnRefresh");
            Debug.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            FileLogger.Instance.Log(LogLevel.WARN, "QRT TEST LOG ::: OnRefresh");
            // A false result ends the command at once, so neither the sound nor the refresh runs.
            if (!mainViewModel.ShowNetworkWarining())
            {
                return;
            }
            if (OptionProperties.Instance.SoundStatus)
            {
                mainViewModel.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
            }
            mainViewModel.RefreshRenderer(true);
        }

        /// <summary>
        /// Switches the current renderer back to its PlayTo view. It sets the view type on
        /// CurrentDmr rather than on this view model's CurrentDmrViewType, and it has no try block,
        /// so a null CurrentDmr throws to the caller.
        /// </summary>
        protected void OnHidePlayList()
        {
            Debug.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            Debug.WriteLine("OnHidePlayList");
            Debug.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");

            FileLogger.Instance.Log(LogLevel.WARN, "QRT TEST LOG ::: OnHidePlayList");

            if (OptionProperties.Instance.SoundStatus)
            {
                mainViewModel.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
            }
            CurrentDmr.CurrentDmrViewType = DmrViewType.PlayTo;
        }

        /// <summary>
        /// Removes every selected queue row from the current renderer. If the playing row is among
        /// them, it stops that row and moves to the row that followed it. The steps run in a fixed
        /// order: work out the successor's index while the rows still exist, remove the rows, pick
        /// the new current row, then renumber ListIndex and refresh the buttons. Every exception is
        /// swallowed, so a failure partway through leaves the queue as it stood at that point.
        /// </summary>
        protected void OnPlaylistItemRemove()
        {
            try
            {
                logger.LogMessage("Devon", "Action :" + "OnPlaylistItemRemove ");

                // With no network, nothing is removed and no sound is played.
                if (!mainViewModel.ShowNetworkWarining())
                {
                    return;
                }
                if (OptionProperties.Instance.SoundStatus)
                {
                    mainViewModel.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
                }
                // An empty selection returns before any state changes.
                int cnt = this._queueListBox.SelectedItems.Count;
                if (cnt == 0)
                {
                    return;
                }
                bool flag = false;
                bool flag2 = false;

                DmrMouseLeftButtonDown = false;
                // Records whether the renderer was playing before anything is stopped; the chosen
                // successor is started again only in that case.
                if (CurrentDmr.CurrentState == PlayState.Play)
                {
                    flag2 = true;
                }
                // A stopped renderer that still has a current row gets its position rewound to
                // zero. Photo rows also get a fresh SlideshowHelper with the configured photo
                // timeout, so a later play starts from the beginning.
                if ((CurrentDmr.CurrentPlayItem != null) && (CurrentDmr.CurrentState == PlayState.Stop))
                {
                    CurrentDmr.PlayControlModel.Position = new TimeSpan(0L);
                    if (CurrentDmr.CurrentPlayItem.LibraryContainer.IsPhotoItem)
                    {
                        CurrentDmr.SlideshowHelper = new SlideshowHelper();
                        CurrentDmr.SlideshowHelper.SlideShowTimeout = CurrentDmr.PlayControlModel.PlayPhotoTimerSeconds;
                    }
                }
                int cur_index = -1;
                PlayListItem back_playItem = CurrentDmr.CurrentPlayItem;
                // Checks whether the current row is selected. Only then is the renderer stopped
                // and cur_index computed; otherwise cur_index stays -1.
                for (int i = 0; i < cnt; i++)
                {

                    if (CurrentDmr.CurrentPlayItem == _queueListBox.SelectedItems[i])
                    {
                        CurrentDmr.PlayControlModel.Position = new TimeSpan(0L);
                        if (CurrentDmr.CurrentPlayItem.LibraryContainer.IsPhotoItem)
                        {
                            CurrentDmr.SlideshowHelper = new SlideshowHelper();
                            CurrentDmr.SlideshowHelper.SlideShowTimeout = CurrentDmr.PlayControlModel.PlayPhotoTimerSeconds;
                        }

                        // The renderer is told to stop this exact row before the local state is
                        // set to Stop and the control model runs StopAction.
                        CurrentDmr.Renderer.Stop(CurrentDmr.CurrentPlayItem);

                        CurrentDmr.CurrentState = PlayState.Stop;
                        CurrentDmr.PlayControlModel.StopAction();
                        // Repeat One applies to the row being removed, so the mode drops to
                        // Normal; Repeat All is left on.
                        if (CurrentDmr.RepeatState == RepeatPlayState.One)
                        {
                            CurrentDmr.RepeatState = RepeatPlayState.Normal;
                        }
                        // Counts the selected rows that come before the current row, so cur_index
                        // becomes the current row's index after removal, which is where the next
                        // unselected row will sit. Example: rows A B C D E, C playing, B and C
                        // selected. At B the count becomes 1; at C, cur_index = 2 - 1 = 1. After
                        // removal the list is A D E, and index 1 is D.
                        int SelectedIndex = 0;
                        for (int c = 0; c < _queueListBox.Items.Count; c++)
                        {
                            if (CurrentDmr.CurrentPlayItem == _queueListBox.Items[c])
                            {
                                cur_index = c - SelectedIndex;
                                break;
                            }
                            foreach (PlayListItem item in this._queueListBox.SelectedItems)
                            {
                                if (item == _queueListBox.Items[c])
                                {
                                    SelectedIndex++;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }

                // Walks the selection from the end. Each removal can drop the row from
                // SelectedItems, and going backwards keeps the indices not yet visited in place.
                // For each row, PlayListFileRemoved is called before QueueList.Remove.
                for (int i = cnt - 1; i >= 0; i--)
                {
                    logger.LogMessage("Devon", "Action :" + "OnPlaylistItemRemove.... ", i.ToString());
                    CurrentDmr.PlayListFileRemoved((_queueListBox.SelectedItems[i] as PlayListItem));
                    CurrentDmr.QueueList.Remove((_queueListBox.SelectedItems[i] as PlayListItem));
                }

                // The playing row was not removed, so only its index is refreshed, because rows
                // before it may be gone. If back_playItem is null or no longer in the list, the
                // index is left as it was.
                if (cur_index == -1)
                {
                    for (int i = 0; i < _queueListBox.Items.Count; i++)
                    {
                        if (back_playItem == (_queueListBox.Items[i] as PlayListItem))
                        {
                            CurrentDmr.CurrentPlayItemIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Makes the successor current and shows its title and duration. It is
                        // started only if the renderer was playing before: PlayPhoto when repeat
                        // is not Normal, Play otherwise.
                        if (_queueListBox.Items.Count != 0)
                        {
                            CurrentDmr.CurrentPlayItem = _queueListBox.Items[cur_index] as PlayListItem;
                            CurrentDmr.CurrentPlayItemIndex = cur_index;
                            CurrentDmr.PlayControlModel.CurrentContentTitle = CurrentDmr.CurrentPlayItem.LibraryContainer.Title;
                            CurrentDmr.PlayControlModel.CurrentContentDurationTime = CurrentDmr.CurrentPlayItem.LibraryContainer.Duration;
                            if (flag2)
                            {
                                if (CurrentDmr.RepeatState != RepeatPlayState.Normal)
                                {
                                    CurrentDmr.PlayControlModel.PlayPhoto();
                                }
                                else if (!flag)
                                {
                                    CurrentDmr.PlayControlModel.Play();
                                }
                                else
                                {
                                    CurrentDmr.CurrentPlayItem = _queueListBox.Items[0] as PlayListItem;
                                    CurrentDmr.CurrentPlayItemIndex = 0;
                                }
                            }
                        }
                        else if (this._queueListBox.Items.Count > 0)
                        {
                            CurrentDmr.CurrentPlayItem = _queueListBox.Items[0] as PlayListItem;
                            CurrentDmr.CurrentPlayItemIndex = 0;
                            CurrentDmr.PlayControlModel.CurrentContentTitle = CurrentDmr.CurrentPlayItem.LibraryContainer.Title;
                            CurrentDmr.PlayControlModel.CurrentContentDurationTime = CurrentDmr.CurrentPlayItem.LibraryContainer.Duration;
                            if (flag2)
                            {
                                if (CurrentDmr.RepeatState != RepeatPlayState.Normal)
                                {
                                    CurrentDmr.PlayControlModel.PlayPhoto();
                                }
                                else if (!flag)
                                {
                                    CurrentDmr.PlayControlModel.Play();
                                }
                                else
                                {
                                    CurrentDmr.CurrentPlayItem = _queueListBox.Items[0] as PlayListItem;
                                    CurrentDmr.CurrentPlayItemIndex = 0;
                                }
                            }
                        }
                        else
                        {
                            // The queue is now empty: the title is cleared and the duration shows
                            // a zero TimeSpan, which formats as 00:00:00.
                            CurrentDmr.PlayControlModel.CurrentContentTitle = "";
                            CurrentDmr.PlayControlModel.CurrentContentDurationTime = (new TimeSpan(0L)).ToString();
                        }
                    }
                    catch
                    {
                        // Reached when reading the row at cur_index throws, for instance when the
                        // removed playing row was the last one, so cur_index equals the new count.
                        // The first row then becomes current and is started under the same rules.
                        if (this._queueListBox.Items.Count > 0)
                        {
                            CurrentDmr.CurrentPlayItem = _queueListBox.Items[0] as PlayListItem;
                            CurrentDmr.CurrentPlayItemIndex = 0;
                            CurrentDmr.PlayControlModel.CurrentContentTitle = CurrentDmr.CurrentPlayItem.LibraryContainer.Title;
                            CurrentDmr.PlayControlModel.CurrentContentDurationTime = CurrentDmr.CurrentPlayItem.LibraryContainer.Duration;
                            if (flag2)
                            {
                                if (CurrentDmr.RepeatState != RepeatPlayState.Normal)
                                {
                                    CurrentDmr.PlayControlModel.PlayPhoto();
                                }
                                else if (!flag)
                                {
                                    CurrentDmr.PlayControlModel.Play();
                                }
                                else
                                {
                                    CurrentDmr.CurrentPlayItem = _queueListBox.Items[0] as PlayListItem;
                                    CurrentDmr.CurrentPlayItemIndex = 0;
                                }
                            }
                        }
                        else
                        {
                            CurrentDmr.PlayControlModel.CurrentContentTitle = "";
                            CurrentDmr.PlayControlModel.CurrentContentDurationTime = (new TimeSpan(0L)).ToString();
                        }

                    }
                }
                // Renumbers ListIndex as 1..n in display order, enables select-all and re-bolds
                // the current row. If the queue is empty, it instead resets repeat to Normal and
                // disables select-all.
                int ItemCount = this._queueListBox.Items.Count;
                if (ItemCount > 0)
                {
                    for (int i = 0; i < ItemCount; i++)
                    {
                        PlayListItem tempItem = _queueListBox.Items[i] as PlayListItem;
                        tempItem.ListIndex = i + 1;

                        logger.LogMessage("Devon", "Action :" + "OnPlaylistItemRemove(Numbering).... ", tempItem.ListIndex.ToString());
                    }
                    SelectAllBottomEnabled = true;
                    PlayItemFontWeights();

                }
                else
                {
                    CurrentDmr.RepeatState = RepeatPlayState.Normal;
                    SelectAllBottomEnabled = false;
                    DmrMouseLeftButtonDown = false;
                }

                // Runs in both cases so the header box, the repeat icon and the previous/next
                // buttons match the new count and current index.
                IsHeaderChecked = false;
                CurrentDmr.PlayControlModel.RepeatVisibleState();
                CurrentDmr.PlayControlModel.PlayControlButtonEnabled(CurrentDmr.QueueList.Count, CurrentDmr.CurrentPlayItemIndex);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Once the queue list box has no rows, resets repeat to Normal and turns off the repeat
        /// and select-all buttons; when rows remain it changes nothing.
        /// </summary>
        public void listItems()
        {
            try
            {
                if (this._queueListBox.Items.Count == 0)
                {
                    CurrentDmr.RepeatState = RepeatPlayState.Normal;
                    RepeatBottomEnabled = false;
                    CurrentDmr.PlayControlModel.RepeatVisibleState();
                    SelectAllBottomEnabled = false;
                    DmrMouseLeftButtonDown = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the single row at index ii, with no network check, sound or selection involved.
        /// Returns true on success and false if anything throws. ServerFileDelete calls it in a
        /// loop. If the removed row was playing, the new current row is started at once through
        /// RepeatPlay or Play, whatever the earlier play state.
        /// </summary>
        public bool OnPlaylistItemRemove2(int ii)
        {
            try
            {
                logger.LogMessage("Devon", "Action :" + "OnPlaylistItemRemove2 ");
                int cur_index = -1;
                PlayListItem back_playItem = CurrentDmr.CurrentPlayItem;

                // Whenever a row is current, its position is rewound and photo rows get a new
                // slideshow helper, even when a different row is being removed.
                if (CurrentDmr.CurrentPlayItem != null)
                {
                    CurrentDmr.PlayControlModel.Position = new TimeSpan(0L);
                    if (CurrentDmr.CurrentPlayItem.LibraryContainer.IsPhotoItem)
                    {
                        CurrentDmr.SlideshowHelper = new SlideshowHelper();
                        CurrentDmr.SlideshowHelper.SlideShowTimeout = CurrentDmr.PlayControlModel.PlayPhotoTimerSeconds;
                    }
                }
                // cur_index is set only when row ii is the playing row. The inner loop finds each
                // earlier row in Items, so the count grows by one per earlier row and cur_index =
                // i - i = 0. With the current row at index 3, the result is 3 - 3 = 0, so the
                // first remaining row becomes current.
                if (CurrentDmr.CurrentPlayItem == _queueListBox.Items[ii])
                {
                    int SelectedIndex = 0;


                    for (int i = 0; i < this._queueListBox.Items.Count; i++)
                    {
                        if (CurrentDmr.CurrentPlayItem == _queueListBox.Items[i])
                        {
                            cur_index = i - SelectedIndex;
                            break;
                        }
                        foreach (PlayListItem item in this._queueListBox.Items)
                        {
                            if (item == _queueListBox.Items[i])
                            {
                                SelectedIndex++;
                                break;
                            }
                        }
                    }
                }
                logger.LogMessage("Devon", "Action :" + "OnPlaylistItemRemove2.... ", ii.ToString());
                // The row is read at ii and passed to PlayListFileRemoved, then removed from
                // QueueList.
                CurrentDmr.PlayListFileRemoved((_queueListBox.Items[ii] as PlayListItem));
                CurrentDmr.QueueList.Remove((_queueListBox.Items[ii] as PlayListItem));
                if (cur_index == -1)
                {
                    for (int i = 0; i < this._queueListBox.Items.Count; i++)
                    {
                        //back_playItem 이 현재 리스트박스에 있으면?
                        if (back_playItem == (_queueListBox.Items[i] as PlayListItem))
                        {
                            CurrentDmr.CurrentPlayItemIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    // If the queue is now empty, reading index 0 throws, and the catch clears the
                    // title and duration instead.
                    try
                    {
                        CurrentDmr.CurrentPlayItem = _queueListBox.Items[cur_index] as PlayListItem;
                        CurrentDmr.CurrentPlayItemIndex = cur_index;
                        if (CurrentDmr.RepeatState != RepeatPlayState.Normal)
                        {
                            CurrentDmr.PlayControlModel.RepeatPlay();
                        }
                        else
                        {
                            CurrentDmr.PlayControlModel.Play();
                        }
                    }
                    catch
                    {
                        CurrentDmr.PlayControlModel.CurrentContentTitle = "";
                        CurrentDmr.PlayControlModel.CurrentContentDurationTime = (new TimeSpan(0L)).ToString();
                    }

                }

                // Same renumbering as the multi-row removal, but without re-bolding and without
                // touching DmrMouseLeftButtonDown.
                int ItemCount = this._queueListBox.Items.Count;
                if (ItemCount > 0)
                {
                    for (int i = 0; i < ItemCount; i++)
                    {
                        PlayListItem tempItem = _queueListBox.Items[i] as PlayListItem;
                        tempItem.ListIndex = i + 1;

                        logger.LogMessage("Devon", "Action :" + "OnPlaylistItemRemove2(Numbering).... ", tempItem.ListIndex.ToString());
                    }
                    SelectAllBottomEnabled = true;
                }
                else
                {
                    CurrentDmr.RepeatState = RepeatPlayState.Normal;
                    SelectAllBottomEnabled = false;
                }

                IsHeaderChecked = false;
                CurrentDmr.PlayControlModel.RepeatVisibleState();
                CurrentDmr.PlayControlModel.PlayControlButtonEnabled(CurrentDmr.QueueList.Count, CurrentDmr.CurrentPlayItemIndex);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Cycles the repeat mode Normal → All → One → Normal and rewrites each row's ItemStatus
        /// marker to match. Rows marked [ X ] or [ ! ] keep their marker at every step. If the
        /// queue is empty the mode does not change, but the repeat icon and control buttons are
        /// still refreshed.
        /// </summary>
        protected void OnPlaylistItemRepeat()
        {

            try
            {
                if (!mainViewModel.ShowNetworkWarining())
                {
                    return;
                }
                if (OptionProperties.Instance.SoundStatus)
                {
                    mainViewModel.PlaySound(SmartShare.Properties.Resources.Windows_Startup);
                }
                if (_queueListBox.Items.Count > 0)
                {
                    // All → One: the row at CurrentPlayItemIndex keeps [ R ] and every other
                    // usable row is cleared. If the renderer is playing a different row, that row
                    // is stopped and the marked row is started, so the row that repeats is the one
                    // that plays.
                    if (CurrentDmr.RepeatState == RepeatPlayState.All)
                    {
                        // Throws if CurrentPlayItemIndex is outside the rows; the outer catch then
                        // ends the command with the mode unchanged.
                        PlayListItem curplia = _queueListBox.Items[CurrentDmr.CurrentPlayItemIndex] as PlayListItem;

                        for (int i = 0; i < _queueListBox.Items.Count; i++)
                        {
                            PlayListItem pli = _queueListBox.Items[i] as PlayListItem;
                            if (pli.ItemStatus != "[ X ]" && pli.ItemStatus != "[ ! ]")
                            {
                                if (curplia == pli)
                                {
                                    pli.ItemStatus = "[ R ]";
                                }
                                else
                                {
                                    pli.ItemStatus = string.Empty;
                                }
                            }
                            // DoEvents processes pending window messages after each row, so the UI
                            // keeps updating during long loops.
                            System.Windows.Forms.Application.DoEvents();
                        }
                        CurrentDmr.RepeatState = RepeatPlayState.One;
                        if (CurrentDmr.CurrentState == PlayState.Play)
                        {
                            if (CurrentDmr.CurrentPlayItem != curplia)
                            {
                                CurrentDmr.PlayControlModel.StopAsync();
                                CurrentDmr.PlayControlModel.PlayPhoto();
                            }
                        }
                    }
                    else if (CurrentDmr.RepeatState == RepeatPlayState.One)
                    {
                        // One → Normal: only [ R ] markers are cleared, so error markers stay.
                        for (int i = 0; i < _queueListBox.Items.Count; i++)
                        {
                            PlayListItem pli = _queueListBox.Items[i] as PlayListItem;
                            if (pli.ItemStatus == "[ R ]")
                            {
                                pli.ItemStatus = string.Empty;
                            }
                            System.Windows.Forms.Application.DoEvents();
                        }
                        CurrentDmr.RepeatState = RepeatPlayState.Normal;
                    }
                    else if (CurrentDmr.RepeatState == RepeatPlayState.Normal)
                    {
                        try
                        {
                            // Normal → All: every row not marked [ X ] or [ ! ] gets [ R ]. If an
                            // exception occurs here, the mode stays Normal even though some rows
                            // may already be marked.
                            for (int i = 0; i < _queueListBox.Items.Count; i++)
                            {
                                PlayListItem pli = _queueListBox.Items[i] as PlayListItem;
                                if (pli.ItemStatus != "[ X ]" && pli.ItemStatus != "[ ! ]")
                                {
                                    pli.ItemStatus = "[ R ]";
                                }
                                System.Windows.Forms.Application.DoEvents();
                            }
                            CurrentDmr.RepeatState = RepeatPlayState.All;
                        }
                        catch
                        {

                        }
                    }
                    CurrentDmr.PlayControlModel.RepeatVisibleState();
                }

                CurrentDmr.PlayControlModel.RepeatVisibleState();
                CurrentDmr.PlayControlModel.PlayControlButtonEnabled(CurrentDmr.QueueList.Count, CurrentDmr.CurrentPlayItemIndex);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Grays every row that has an entry in CurrentDmr.PlayListFileStatus. Only the colors
        /// change; ItemStatus and the queue itself are left as they are.
        /// </summary>
        public void FileListDisable()
        {
            try
            {
                if (_queueListBox.Items.Count > 0)
                {

                    for (int i = 0; i < _queueListBox.Items.Count; i++)
                    {
                        PlayListItem pli = _queueListBox.Items[i] as PlayListItem;
                        if (CurrentDmr.PlayListFileStatus.ContainsKey(pli))
                        {
                            pli.ErrorFileColor = System.Windows.Media.Colors.Gray;
                            pli.MouseOverColor = System.Windows.Media.Colors.Gray;

                            System.Windows.Forms.Application.DoEvents();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Removes every row whose library item comes from the named server.
        /// </summary>
        public void ServerFileDelete(string serverName)
        {
            try
            {
                // Walks from the last index down, because each OnPlaylistItemRemove2 call moves
                // every later row to a lower index.
                for (int i = _queueListBox.Items.Count - 1; i >= 0; i--)
                {
                    PlayListItem pli = _queueListBox.Items[i] as PlayListItem;
                    if (serverName == pli.LibraryContainer.Server.Name)
                    {
                        this.OnPlaylistItemRemove2(i);

                        System.Windows.Forms.Application.DoEvents();

                    }

                }

            }
            catch { }
        }

        /// <summary>
        /// Marks every row from the named server with [ X ] and gray colors, keeping it in the
        /// queue, and returns those rows. The list is rebuilt on each call and also kept in
        /// _playListItemDisable. An error on one row skips only that row.
        /// </summary>
        public List<PlayListItem> PlayListItemDisable(string serverName)
        {
            try
            {


                _playListItemDisable = new List<PlayListItem>();
                for (int i = 0; i < _queueListBox.Items.Count; i++)
                {
                    PlayListItem pli = _queueListBox.Items[i] as PlayListItem;
                    if (serverName == pli.LibraryContainer.Server.Name)
                    {
                        try
                        {
                            pli.ErrorFileColor = System.Windows.Media.Colors.Gray;
                            pli.MouseOverColor = System.Windows.Media.Colors.Gray;
                            pli.ItemStatus = "[ X ]";

                            _playListItemDisable.Add(pli);

                            System.Windows.Forms.Application.DoEvents();
                        }
                        catch
                        {
                        }
                    }
                }

            }
            catch { }
            return _playListItemDisable;
        }

        /// <summary>
        /// Sets the repeat marker on one row; returns false only if that throws, as it would for a
        /// null pli.
        /// </summary>
        public bool RepeatPlayList(PlayListItem pli)
        {
            try
            {
                pli.ItemStatus = "[ R ]";
                System.Windows.Forms.Application.DoEvents();
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Flags one row as failed with [ ! ] and gray colors. It indexes dmr.QueueList rather than
        /// the list box, so playItemIndex is a queue position; an index out of range returns false.
        /// </summary>
        public bool FileDisable(DMRItem dmr, int playItemIndex)
        {
            try
            {

                PlayListItem pli = dmr.QueueList[playItemIndex];

                pli.ErrorFileColor = System.Windows.Media.Colors.Gray;
                pli.MouseOverColor = System.Windows.Media.Colors.Gray;
                pli.ItemStatus = "[ ! ]";

                System.Windows.Forms.Application.DoEvents();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Writes the photo display time to every row as h:mm:ss, e.g. 5 → 0:00:05 and 3725 →
        /// 1:02:05. Days are not shown, so 90000 seconds gives 1:00:00. A row that throws,
        /// including when FromSeconds rejects the value, is skipped, and the method still returns
        /// true.
        /// </summary>
        public bool PlayPhoToTimer(double playTime)
        {
            try
            {
                for (int i = 0; i < _queueListBox.Items.Count; i++)
                {
                    PlayListItem pli = _queueListBox.Items[i] as PlayListItem;
                    try
                    {
                        pli.PlayPhoToTimer = TimeSpan.FromSeconds(playTime).ToString(@"h\:mm\:ss");
                    }
                    catch { }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 플레이리스트 아이템 삭제 키보드
        /// </summary>
        public void OnPlaylistItemRemoveKey()
        {
            // The keyboard delete runs the same network check, sound and removal as the button
            // command.
            OnPlaylistItemRemove();
        }

        private int currentSelectedItem = -1;

        /// <summary>
        /// Public field behind PlayToName; the field and the property read and write the same
        /// string.
        /// </summary>
        public string playToName = string.Empty;

        public DmrViewModel()
        {
        }

        /// <summary>
        /// Re-themes each renderer item with the current ContentTypeText. _dmrItems must have been
        /// filled through DmrCollectionView, or the loop throws on null.
        /// </summary>
        private void ChangeDmrTheme()
        {
            for (int i = 0; i < _dmrItems.Count; i++)
            {
                _dmrItems[i].ChangeTheme(_dmrItems[i], ContentTypeText);
            }
        }

        /// <summary>
        /// Movie and Music share DefaultGridView and Photo uses PhotoGridView; Explorer and any
        /// other value leave GridView as it was.
        /// </summary>
        private void ChangeGridView()
        {
            switch (_currentContentType)
            {
                case ContentType.Movie:
                case ContentType.Music:
                    GridView = DefaultGridView;
                    break;
                case ContentType.Photo:
                    GridView = PhotoGridView;
                    break;
            }
        }

        /// <summary>
        /// The order matters: GridView is chosen first, then applied to QueueListView, which must
        /// already be set through QueueListBox.
        /// </summary>
        private void ChangeView()
        {
            ChangeGridView();
            QueueListView.View = GridView;
        }

        /// <summary>
        /// Adds dropped library items to the end of a renderer's queue, numbering them after the
        /// existing rows. If the first dropped item is of a different kind (video, photo or music)
        /// from the first queued row, playback stops and the queue is cleared first. A queue that
        /// was empty, or has just been cleared, then starts playing from row 0; a non-empty queue
        /// of the same kind only grows.
        /// </summary>
        public void QueuelistDropToDmr(DMRItem dmr, ObservableCollection<LibraryContainer> contents)
        {
            int index = 1;
            if (dmr.QueueList == null)
            {
                dmr.QueueList = new ObservableCollection<PlayListItem>();
            }
            // Numbering continues after the last row: with 3 rows queued, the first dropped item
            // gets ListIndex 4.
            index = dmr.QueueList.Count + 1;

            if (dmr.QueueList.Count > 0)
            {
                // Only the first queued row and contents[0] are compared, so contents must hold at
                // least one item whenever the queue is not empty. Example: a song dropped on a
                // photo queue clears the queue; a song dropped on a music queue is appended.
                if ((dmr.QueueList[0].LibraryContainer.IsVideoItem && !contents[0].IsVideoItem)
                        || (dmr.QueueList[0].LibraryContainer.IsPhotoItem && !contents[0].IsPhotoItem)
                        || (dmr.QueueList[0].LibraryContainer.IsMusicItem && !contents[0].IsMusicItem))
                {
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToDmr(StopAction>Start) ", dmr.CurrentState.ToString());
                    dmr.PlayControlModel.StopAsync();         
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToDmr(StopAction>End) ", dmr.CurrentState.ToString());

                    // The clear sends the code into the empty-queue branch below, where the new
                    // items start playing; repeat is reset and numbering restarts at 1.
                    dmr.QueueList.Clear();

                    CurrentDmr.RepeatState = RepeatPlayState.Normal;
                    DmrMouseLeftButtonDown = false;
                    index = 1;
                }
            }

            if (dmr.QueueList.Count > 0)
            {
                foreach (LibraryContainer lib in contents)
                {
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToDmr(Adding....) ", index.ToString());
                    PlayListItem pli = new PlayListItem(lib, index++);
                    // New rows get the [ R ] marker while the renderer repeats All, matching the
                    // rows already queued.
                    if (dmr.RepeatState == RepeatPlayState.All)
                        pli.ItemStatus = "[ R ]";
                    dmr.QueueList.Add(pli);
                    // The renderer is switched to its PlayList view on each added item.
                    dmr.CurrentDmrViewType = DmrViewType.PlayList;
                    System.Windows.Forms.Application.DoEvents();                    
                }
            }

            else
            {
                foreach (LibraryContainer lib in contents)
                {
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToDmr(Adding....) ", index.ToString());
                    PlayListItem pli = new PlayListItem(lib, index++);
                    if (dmr.RepeatState == RepeatPlayState.All)
                        pli.ItemStatus = "[ R ]";
                    dmr.QueueList.Add(pli);
                    System.Windows.Forms.Application.DoEvents();
                }

                // A Ready renderer is first toggled to Active through ChangeDmrViewState, which
                // also makes it CurrentDmr; then row 0 is played and the repeat button enabled.
                if (dmr.QueueList.Count > 0)
                {
                    if (dmr.DmrViewState == DmrViewState.Ready)
                    {
                        ChangeDmrViewState(dmr);
                    }
                    dmr.CurrentPlayItemIndex = 0;
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToDmr(PlayAsync>Start) ", dmr.CurrentState.ToString());
                    dmr.PlayControlModel.PlayPhoto();
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToDmr(PlayAsync>End) ", dmr.CurrentState.ToString());
                    RepeatBottomEnabled = true;
                }
            }
            // Button state is refreshed after adding, using the new count and current index.
            dmr.PlayControlModel.PlayControlButtonEnabled(dmr.QueueList.Count, dmr.CurrentPlayItemIndex);

            SelectAllBottomEnabled = true;
            dmr.PlayControlModel.RepeatVisibleState();
            logger.LogMessage("Devon", "Action :" + "QueuelistDropToDmr(Adding End) ");
        }

        /// <summary>
        /// Handles items dropped onto the playlist area. With a target row, items are inserted at
        /// that row's position. With no target, items are appended unless QueueList.Contains
        /// already finds an equal PlayListItem. Into an empty queue, items are added and played
        /// from row 0. A kind mismatch with the first queued row first stops playback with
        /// StopAction and clears the queue.
        /// </summary>
        public void QueuelistDropToPlaylist(DMRItem dmr, PlayListItem playlistitem, ObservableCollection<LibraryContainer> contents)
        {
            int index = 1;

            if (dmr.QueueList == null)
            {
                dmr.QueueList = new ObservableCollection<PlayListItem>();
            }

            if (dmr.QueueList.Count > 0)
            {
                if ((dmr.QueueList[0].LibraryContainer.IsVideoItem && !contents[0].IsVideoItem)
                        || (dmr.QueueList[0].LibraryContainer.IsPhotoItem && !contents[0].IsPhotoItem)
                        || (dmr.QueueList[0].LibraryContainer.IsMusicItem && !contents[0].IsMusicItem))
                {
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(StopAction>Start) ", dmr.CurrentState.ToString());
                    dmr.PlayControlModel.StopAction();
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(StopAction>End) ", dmr.CurrentState.ToString());

                    dmr.QueueList.Clear();

                    CurrentDmr.RepeatState = RepeatPlayState.Normal;
                    DmrMouseLeftButtonDown = false;
                }
            }


            if (dmr.QueueList.Count > 0)
            {

                if (playlistitem != null)
                {
                    // If the target row is no longer in the queue, IndexOf returns -1 and nothing
                    // is added.
                    index = dmr.QueueList.IndexOf(playlistitem);

                    if (index >= 0)
                    {
                        // ListIndex is zeroed first and rebuilt as 1..n after the inserts, so no
                        // row keeps an old number in between.
                        for (int i = 0; i < dmr.QueueList.Count; i++)
                        {
                            dmr.QueueList[i].ListIndex = 0;
                        }
                        foreach (LibraryContainer lib in contents)
                        {
                            logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(기존 리스트 중간에 삽입 Adding....) ", index.ToString());
                            PlayListItem pli = new PlayListItem(lib, 0);
                            if (dmr.RepeatState == RepeatPlayState.All)
                                pli.ItemStatus = "[ R ]";
                            // Every item is inserted at the same index, so each one lands ahead of
                            // the one before it: dropping X then Y onto the row at index 2 gives Y
                            // at 2 and X at 3.
                            dmr.QueueList.Insert(index, pli);

                            // Dropping onto the first row makes the new row index 0 and starts it,
                            // once for each inserted item.
                            if (index == 0)
                            {
                                dmr.CurrentPlayItemIndex = 0;
                                logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(PlayAsync>Start) ", dmr.CurrentState.ToString());
                                dmr.PlayControlModel.PlayPhoto();
                                logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(PlayAsync>End) ", dmr.CurrentState.ToString());
                            }
                            System.Windows.Forms.Application.DoEvents();
                        }
                        for (int i = 0; i < dmr.QueueList.Count; i++)
                        {
                            dmr.QueueList[i].ListIndex = i + 1;
                            System.Windows.Forms.Application.DoEvents();
                            logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(Numbering....) ", dmr.QueueList[i].ListIndex.ToString());
                        }

                    }
                }
                else
                {
                    index = 1;
                    for (int i = 0; i < dmr.QueueList.Count; i++)
                    {
                        dmr.QueueList[i].ListIndex = 0;
                    }
                    foreach (LibraryContainer lib in contents)
                    {
                        PlayListItem pli = new PlayListItem(lib, 0);

                        // Contains uses PlayListItem's equality; any item it reports as already
                        // present is skipped.
                        if (!dmr.QueueList.Contains(pli))
                        {
                            if (dmr.RepeatState == RepeatPlayState.All)
                                pli.ItemStatus = "[ R ]";

                            logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(Adding....) ", index.ToString());
                            dmr.QueueList.Add(pli);
                            if (dmr.QueueList.Count == 1)
                            {
                                dmr.CurrentPlayItemIndex = 0;
                                logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(PlayAsync>Start) ", dmr.CurrentState.ToString());
                                dmr.PlayControlModel.PlayPhoto();
                                logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(PlayAsync>End) ", dmr.CurrentState.ToString());
                            }
                        }
                        System.Windows.Forms.Application.DoEvents();
                    }
                    for (int i = 0; i < dmr.QueueList.Count; i++)
                    {
                        dmr.QueueList[i].ListIndex = i + 1;
                        System.Windows.Forms.Application.DoEvents();
                        logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(Numbering....) ", dmr.QueueList[i].ListIndex.ToString());
                    }
                }
            }
            else
            {
                // Empty queue: items are numbered from 1 as they are added, with the same Contains
                // check. Then the buttons are updated, row 0 is played and the repeat button
                // enabled.
                index = 1;
                foreach (LibraryContainer lib in contents)
                {
                    PlayListItem pli = new PlayListItem(lib, index++);
                    if (!dmr.QueueList.Contains(pli))
                    {
                        dmr.QueueList.Add(pli);
                    }
                }

                if (dmr.QueueList.Count > 0)
                {
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(queuelist에 기존 아이템이 없는경우 Adding....) ", index.ToString());

                    dmr.CurrentPlayItemIndex = 0;
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(PlayAsync>Start) ", dmr.CurrentState.ToString());
                    dmr.PlayControlModel.PlayControlButtonEnabled(dmr.QueueList.Count, dmr.CurrentPlayItemIndex);
                    dmr.PlayControlModel.PlayPhoto();

                    RepeatBottomEnabled = true;
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(PlayAsync>End) ", dmr.CurrentState.ToString());
                }
            }


            SelectAllBottomEnabled = true;
            dmr.PlayControlModel.RepeatVisibleState();
            dmr.PlayControlModel.PlayControlButtonEnabled(dmr.QueueList.Count, dmr.CurrentPlayItemIndex);
        }


        /// <summary>
        /// Moves one queue row, selectedPlayItem, to the position held by the drop target, then
        /// renumbers and restores the current index from the row that was playing. The target index
        /// is read before the removal, so a row moved down ends up after the target and a row moved
        /// up ends up before it. In A B C D, dropping A on C gives B C A D, and dropping D on B
        /// gives A D B C.
        /// </summary>
        public void QueuelistDropToPlaylist(DMRItem dmr, PlayListItem playlistitem, PlayListItem selectedPlayItem)
        {
            // The playing row is kept by reference so its new index can be found after the move;
            // if it was null or is absent, IndexOf gives -1.
            PlayListItem back_playItem = CurrentDmr.CurrentPlayItem;

            if (playlistitem != null)
            {
                if (dmr.QueueList.IndexOf(playlistitem) >= 0)
                {
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(List Item Position Change ....) ");
                    for (int i = 0; i < dmr.QueueList.Count; i++)
                    {
                        dmr.QueueList[i].ListIndex = 0;
                    }
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(StopAction>Start) ", dmr.CurrentState.ToString());
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(StopAction>End) ", dmr.CurrentState.ToString());

                    // Dropping a row on itself only renumbers.
                    if (selectedPlayItem != playlistitem)
                    {
                        int index = dmr.QueueList.IndexOf(playlistitem);
                        if (index >= 0)
                        {
                            dmr.QueueList.Remove(selectedPlayItem);
                            dmr.QueueList.Insert(index, selectedPlayItem);
                        }
                    }

                    for (int i = 0; i < dmr.QueueList.Count; i++)
                    {
                        dmr.QueueList[i].ListIndex = i + 1;
                    }

                    CurrentDmr.CurrentPlayItemIndex = dmr.QueueList.IndexOf(back_playItem);

                    // After the move, the play control model's seek value is added to the
                    // renderer's current seek position.
                    CurrentDmr.CurrentPosition.SeekPosition += CurrentDmr.PlayControlModel.CurrentPosition_SeekPosition;
                    logger.LogMessage("Devon", "Action :" + "QueuelistDropToPlaylist(List Item Position Change End....) ");
                }
            }
        }

        /// <summary>
        /// Returns true when any queued row's title equals the content's title, using a
        /// case-sensitive ordinal comparison. An empty queue gives false, and a null title on a
        /// queued row throws.
        /// </summary>
        private bool IsExistContentInQueueList(LibraryContainer content, ObservableCollection<PlayListItem> queueList)
        {
            bool exist = false;
            foreach (PlayListItem pli in queueList)
            {
                if (pli.LibraryContainer.Title.Equals(content.Title))
                {
                    exist = true;
                    break;
                }
            }
            return exist;
        }


        /// <summary>
        /// Plays the row now selected in the queue list box; clicking the row that is already
        /// playing does nothing. Otherwise the current index follows the selection, the renderer is
        /// stopped, the title and duration are updated and the row is started with PlayPhoto. Under
        /// repeat One, the [ R ] marker also moves to the new row.
        /// </summary>
        public void SelectedItemChange(DMRItem dmr)
        {
            try
            {
                if (_queueListBox.SelectedItems.Count > 0 && dmr.CurrentPlayItem == (_queueListBox.SelectedItem as PlayListItem) && CurrentDmr.CurrentState == PlayState.Play)
                    return;

                // SelectedIndex is -1 when nothing is selected. Either branch then throws on the
                // missing row, and the catch ends the method after this index has already been
                // stored.
                dmr.CurrentPlayItemIndex = _queueListBox.SelectedIndex;

                if (CurrentDmr.RepeatState == RepeatPlayState.One)
                {
                    dmr.PlayControlModel.StopAsync();

                    dmr.CurrentPosition.Position = new TimeSpan(0L);
                    PlayListItem pli = _queueListBox.SelectedItem as PlayListItem;
                    for (int i = 0; i < _queueListBox.Items.Count; i++)
                    {
                        PlayListItem temp = _queueListBox.Items[i] as PlayListItem;
                        if (temp.ItemStatus != "[ X ]" && temp.ItemStatus != "[ ! ]")
                        {
                            if (pli == temp)
                            {
                                temp.ItemStatus = "[ R ]";
                            }
                            else
                            {
                                temp.ItemStatus = string.Empty;
                            }
                        }
                        System.Windows.Forms.Application.DoEvents();
                    }

                    dmr.PlayControlModel.CurrentContentTitle = pli.LibraryContainer.Title;
                    if (pli.LibraryContainer.IsPhotoItem)
                    {
                        // Photo rows show the slideshow interval as their duration, formatted
                        // h:mm:ss; other rows show the library item's Duration.
                        dmr.PlayControlModel.CurrentContentDurationTime = TimeSpan.FromSeconds(dmr.PlayControlModel.PlayPhotoTimerSeconds).ToString(@"h\:mm\:ss");
                    }
                    else
                    {
                        dmr.PlayControlModel.CurrentContentDurationTime = pli.LibraryContainer.Duration;
                    }
                    // The new current row is bolded through the renderer's own DmrModel before
                    // playback starts.
                    CurrentDmr.DmrModel.PlayItemFontWeights();
                    System.Windows.Forms.Application.DoEvents();
                    dmr.PlayControlModel.PlayPhoto();
                }
                else
                {
                    dmr.PlayControlModel.StopAsync();

                    dmr.PlayControlModel.CurrentContentTitle = CurrentDmr.QueueList[dmr.CurrentPlayItemIndex].LibraryContainer.Title;
                    if (CurrentDmr.QueueList[dmr.CurrentPlayItemIndex].LibraryContainer.IsPhotoItem)
                    {
                        dmr.PlayControlModel.CurrentContentDurationTime = TimeSpan.FromSeconds(dmr.PlayControlModel.PlayPhotoTimerSeconds).ToString(@"h\:mm\:ss");
                    }
                    else
                    {
                        dmr.PlayControlModel.CurrentContentDurationTime = CurrentDmr.QueueList[dmr.CurrentPlayItemIndex].LibraryContainer.Duration;
                    }
                    CurrentDmr.DmrModel.PlayItemFontWeights();
                    System.Windows.Forms.Application.DoEvents();
                    dmr.CurrentPosition.Position = new TimeSpan(0L);
                    dmr.PlayControlModel.PlayPhoto();
                }
            }

            catch
            {
            }
        }

        /// <summary>
        /// Show Later Dmr Setting
        /// </summary>
        /// <param name="dmr"></param>
        public void ChangeDmrViewState(DMRItem dmr)
        {
            // If a different renderer (compared by UniqueDeviceName) was current, it becomes
            // Playing when its renderer reports Play, and Ready otherwise, so it no longer shows
            // as Active.
            if (CurrentDmr != null)
            {
                if (!dmr.Renderer.UniqueDeviceName.Equals(CurrentDmr.Renderer.UniqueDeviceName))
                {
                    if (CurrentDmr.Renderer.GetCurrentState() == PlayState.Play)
                        CurrentDmr.DmrViewState = DmrViewState.Playing;
                    else
                        CurrentDmr.DmrViewState = DmrViewState.Ready;
                }  
            }

            // The chosen renderer then toggles: Ready → Active, Active → Ready, and any other
            // state, such as Playing, → Active. Choosing the active renderer again therefore sets
            // it back to Ready while it stays CurrentDmr.
            if (dmr.DmrViewState == DmrViewState.Ready)
            {
                dmr.DmrViewState = DmrViewState.Active;
            }
            else if (dmr.DmrViewState == DmrViewState.Active)
            {
                dmr.DmrViewState = DmrViewState.Ready;
            }
            else
            {
                dmr.DmrViewState = DmrViewState.Active;
            }
            // Assigned last so the comparison above still sees the previous renderer.
            CurrentDmr = dmr;
        }


        /// <summary>
        /// 플레이 아이템 스크롤 포지션
        /// </summary>
        /// <param name="index"></param>
        /// <param name="obj"></param>
        public void SetScrollViewerPosition(int index, DependencyObject obj)
        {
            // Finds the first ScrollViewer below obj by a depth-first search over each child, then
            // uses index unchanged as the vertical offset; any failure is ignored.
            try
            {
                ScrollViewer sv = null;
                int count = VisualTreeHelper.GetChildrenCount(obj);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject subele = VisualTreeHelper.GetChild(obj, i);
                    sv = this.GetChildScrollViewer(subele);
                    if (sv != null)
                    { break; }
                }

                if (sv != null)
                {
                    double doubleIndex = Convert.ToDouble(index);
                    sv.ScrollToVerticalOffset(doubleIndex);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Scrolls the queue list box so the row at playItemIndex sits near the bottom of the
        /// visible area rather than at the top.
        /// </summary>
        public void SetScrollViewerPosition(int playItemIndex)
        {

            try
            {
                ScrollViewer sv = null;
                int count = VisualTreeHelper.GetChildrenCount(QueueListBox);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject subele = VisualTreeHelper.GetChild(QueueListBox, i);
                    sv = this.GetChildScrollViewer(subele);
                    if (sv != null)
                    { break; }
                }

                if (sv != null)
                {
                    double doubleIndex = Convert.ToDouble(playItemIndex);
                    // The visible row count is ActualHeight / 30, truncated, minus one, and never
                    // below 0. Example: a height of 300 gives 9, so index 15 scrolls to offset 6,
                    // while index 4 gives 4 - 9 = -5, clamped to 0.
                    int viewItemCount = (int)(sv.ActualHeight / 30.0) - 1;

                    if (viewItemCount < 0)
                    {
                        viewItemCount = 0;
                    }

                    doubleIndex = doubleIndex - viewItemCount;

                    if (doubleIndex < 0)
                    {
                        doubleIndex = 0;
                    }
                    sv.ScrollToVerticalOffset(doubleIndex);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns parentObject if it is a ScrollViewer. Otherwise it returns the first
        /// ScrollViewer found depth-first among its descendants, or null when there is none or
        /// parentObject is null.
        /// </summary>
        private ScrollViewer GetChildScrollViewer(DependencyObject parentObject)
        {
            ScrollViewer sv = parentObject as ScrollViewer;
            if (sv == null)
            {
                if (parentObject != null)
                {
                    int count = VisualTreeHelper.GetChildrenCount(parentObject);
                    for (int i = 0; i < count; i++)
                    {
                        DependencyObject subele = VisualTreeHelper.GetChild(parentObject, i);
                        sv = this.GetChildScrollViewer(subele);

                        if (sv != null)
                            break;
                    }
                }
            }
            return sv;
        }

        public string PlayToName
        {
            get { return playToName; }
            set { playToName = value; }
        }

        /// <summary>
        /// Public field that dainView returns read-only.
        /// </summary>
        public DmrView _dmrView;
        public DmrView dainView
        {
            get { return _dmrView; }
        }

        /// <summary>
        /// Moves the bold highlight to CurrentDmr.CurrentPlayItem and shows that row's title. The
        /// loop clears only the first bold row it meets, so the code relies on at most one row
        /// being bold. If the current row is null, the old bold has already been cleared and the
        /// exception is swallowed, leaving no row bold.
        /// </summary>
        public void PlayItemFontWeights()
        {
            try
            {

                if (this._queueListBox.Items.Count > 0)
                {
                    for (int i = 0; i < this._queueListBox.Items.Count; i++)
                    {
                        PlayListItem plitem = this._queueListBox.Items[i] as PlayListItem;
                        try
                        {
                            if (plitem.PlayItemFontWeight == FontWeights.Bold)
                            {
                                plitem.PlayItemFontWeight = FontWeights.Normal;
                                break;
                            }
                        }
                        catch { }
                    }

                    {
                        PlayListItem pItem = CurrentDmr.CurrentPlayItem;
                        pItem.PlayItemFontWeight = FontWeights.Bold;
                        CurrentDmr.PlayControlModel.CurrentContentTitle = pItem.LibraryContainer.Title;
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same highlight move, but it bolds the row at itemIndex in the list box and leaves the
        /// title alone. An index out of range ends the method after the old bold has been cleared.
        /// </summary>
        public void PlayItemFontWeights(int itemIndex)
        {
            try
            {
                if (this._queueListBox.Items.Count > 0)
                {
                    for (int i = 0; i < this._queueListBox.Items.Count; i++)
                    {
                        PlayListItem plitem = this._queueListBox.Items[i] as PlayListItem;
                        try
                        {
                            System.Windows.Forms.Application.DoEvents();
                            if (plitem.PlayItemFontWeight == FontWeights.Bold)
                            {
                                plitem.PlayItemFontWeight = FontWeights.Normal;
                                break;
                            }
                        }
                        catch { }
                    }

                    {
                        PlayListItem pItem = _queueListBox.Items[itemIndex] as PlayListItem;
                        pItem.PlayItemFontWeight = FontWeights.Bold;
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enable flags for the bottom buttons; each setter raises change notice under its own
        /// property name.
        /// </summary>
        private bool _removeBottomEnabled;
        public bool RemoveBottomEnabled
        {
            get { return _removeBottomEnabled; }
            set
            {
                _removeBottomEnabled = value;
                OnPropertyChanged("RemoveBottomEnabled");
            }
        }

        private bool _selectAllBottomEnabled;
        public bool SelectAllBottomEnabled
        {
            get { return _selectAllBottomEnabled; }
            set
            {
                _selectAllBottomEnabled = value;
                OnPropertyChanged("SelectAllBottomEnabled");
            }
        }

        private bool _RepeatBottomEnabled;
        public bool RepeatBottomEnabled
        {
            get { return _RepeatBottomEnabled; }
            set
            {
                _RepeatBottomEnabled = value;
                OnPropertyChanged("RepeatBottomEnabled");
            }
        }

        /// <summary>
        /// Filled and returned by PlayListItemDisable, which replaces it with a new list on each
        /// call.
        /// </summary>
        public List<PlayListItem> _playListItemDisable;
        private bool _dmrMouseLeftButtonDown;
        /// <summary>
        /// Plain flag with no change notice. It is set to false at the start of a multi-row
        /// removal, when the queue ends empty, and when a drop clears the queue.
        /// </summary>
        public bool DmrMouseLeftButtonDown
        {
            get { return _dmrMouseLeftButtonDown; }
            set
            {
                _dmrMouseLeftButtonDown = value;

            }
        }
    }
}
