/*
 * View model behind an options window. It keeps an editable copy of the general settings, the
 * folders of four Windows media libraries and the per-renderer sharing flags in modifyOptionItem,
 * and writes them back only on save. StartShareFolderItems locks the window's navigation and reads
 * the Music, Pictures, Videos and Recorded TV libraries on a background thread. Each folder is
 * handed to the UI thread so ShareFolderItemAdd can fill the edit copy, and then
 * ShareFolderItemAddCompleat unlocks the window and ListFoldersLibrary rebuilds the displayed tree
 * from that copy. A lazily expanded drive tree supplies folders to add, and renderer sharing comes
 * from RendererListManager, discovery callbacks, the registry, a helper-written INI or an XML
 * file, with ConnectStatus recomputing the connect-all and disconnect-all states after changes.
 * Edits raise OptionStateChanged, and OnSaveOption, run on the thread pool, applies them only when
 * that flag is set and then closes the view through its dispatcher.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Threading;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Evravel.Models;
using Evravel.Model.Miscellaneous;
using Evravel.ViewUtils;
using Evravel.Views;
using DMCStack.MediaRenderer;
using DMCStack.SmartShare;
using DMCStack.Utils;
using DMCStack.Common;
using DMCStack;
using System.Runtime.InteropServices;
using System.Xml;
using System.Diagnostics;

namespace Evravel.ViewModels
{
    /// <summary>
    /// Implements IRendererManagerCallback so that the RendererManager created in
    /// SearchRendererList can report discovered renderers back through RendererAdded,
    /// RendererRemoved and RendererSearchComplete.
    /// </summary>
    public class OptionViewModel : ViewModelBase, IRendererManagerCallback
    {
        /// <summary>
        /// Delegate shapes used to hand work from the loader thread and the save thread to
        /// optionView's dispatcher: adding one library folder, signalling the end of loading, and
        /// closing the window.
        /// </summary>
        delegate void DelegateShareFolderItemAdd(string name, string path, string Type);
        delegate void DelegateShareFolderItemAddCompleat();
        delegate void OptionViewCloseDelegate();

        /// <summary>
        /// Reads one key from an INI file. getINI calls it on SharingInfoPath and relies on its
        /// return value being the number of characters copied into the buffer.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        /// <summary>
        /// Used only by Win_SysWOWdir. A zero return, as on 32-bit Windows where there is no WOW64
        /// system folder, becomes an empty string there.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "GetSystemWow64DirectoryA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetSystemWow64Directory(string lpBuffer, int uSize);

        //Logging
        private LoggingMessageControl logger = LoggingMessageControl.Instance;
        //for refresh OptionView
        public static bool isRepeat = false;
        public static bool isDMSBeforeStatus = false;
        public static bool isDMSAfterStatus = false;

        /// <summary>
        /// Edit buffer shared by every page of the window. Commands and bound setters change it,
        /// and OnSaveOption copies it to OptionProperties, the shell libraries and the renderers.
        /// DmrItemList reads and writes its ShareServer.DMRList directly.
        /// </summary>
        public OptionItem modifyOptionItem = new OptionItem();
        /// <summary>
        /// Dirty flag checked by OnSaveOption. While it is still false, a save does nothing except
        /// close the window.
        /// </summary>
        public bool OptionStateChanged;

        /// <summary>
        /// Path of SharingInfo.ini. GetShareingService sets it, so getINI and
        /// isShareingServiceByMacAddress must not run before that method has.
        /// </summary>
        private string SharingInfoPath;
        /// <summary>
        /// Kept in a field so the loader thread can still be reached after StartShareFolderItems
        /// returns.
        /// </summary>
        public Thread ShareFolderItemsRunner;
        private OptionView optionView;
        private ObservableCollection<ShareFolderItem> shareFolderItems = new ObservableCollection<ShareFolderItem>();
        /// <summary>
        /// Shared by GetShareFolderItems on the loader thread and by SetShareFolder,
        /// AddFolderToLibrary and RemoveFolderToLibrary during a save. Each of them loads a fresh
        /// library into this field and disposes it after use.
        /// </summary>
        public ShellLibrary shellLibrary;

        private bool _refreshOn = false;
        private bool isOnline = false;

        private int shareFolderStatus;
        private int shareServerStatus;
        private int settingStatus;
        private int generalStatus;

        /// <summary>
        /// Roots of the drive tree built by GetLoadDirectory. Deeper children are added lazily as
        /// nodes expand.
        /// </summary>
        private ObservableCollection<ShareFolderItem> myComputerItem;
        /// <summary>
        /// Each command is created on the first read of its property and cached in these fields, so
        /// the bindings always receive the same instance.
        /// </summary>
        private DelegateCommand<ShareFolderItem> _removeShareFolder;
        private DelegateCommand _clearAllItems;
        private DelegateCommand<ShareFolderItem> _addPicturesShareFolder;
        private DelegateCommand<ShareFolderItem> _addVideosShareFolder;
        private DelegateCommand<ShareFolderItem> _addMusicShareFolder;
        private DelegateCommand<RendererItem> setShareServer;
        private DelegateCommand connectALL;
        private DelegateCommand disConnectALL;
        /// <summary>
        /// Backing values for ConnectALLState and DisConnectALLState. They are recomputed through
        /// ConnectStatus after sharing flags or the renderer list change.
        /// </summary>
        private bool connectALLState = false;
        private bool disConnectALLState = false;
        /// <summary>
        /// Points at optionView.OnClose and is invoked on the UI thread. OnSaveOption adds the
        /// handler each time just before invoking it.
        /// </summary>
        private OptionViewCloseDelegate OptionViewClose;

        /// <summary>
        /// SearchRendererList replaces this instance with a new manager before discovery starts.
        /// This initial instance has no observer registered.
        /// </summary>
        private RendererManager rm = new RendererManager();

        public OptionViewModel(OptionView option)
        {
            logger.LogMessage("XYZ==", "Option =", "Start");

            optionView = option;
            // Setting IsOnline to true here also computes the initial connect button states from
            // DmrItemList, so the renderer list must already be reachable through
            // modifyOptionItem.
            IsOnline = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();

            // isUsingNetwork drops notifications that repeat the current state, so only real
            // availability changes reach the IsOnline setter.
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(isUsingNetwork);

            FileLogger.Instance.Log(LogLevel.Infomation, "Option : Show OptionView Window");
        }
        //General
        public OptionItem GetOptionData()
        {
            // Returns a fresh copy of the saved general settings and loads the same values into
            // modifyOptionItem, so edits start from what is saved. The notifications then refresh
            // the bound Sound, Title and UserTitle controls.
            OptionItem optionItem = new OptionItem();

            try
            {
                // Pumps pending Windows Forms messages before the settings are read.
                System.Windows.Forms.Application.DoEvents();

                optionItem.General.IsSound = OptionProperties.Instance.SoundStatus;
                optionItem.General.IsUserTitle = OptionProperties.Instance.UserTitleStatus;
                optionItem.General.UserTitle = OptionProperties.Instance.Title;

                modifyOptionItem.General.IsSound = OptionProperties.Instance.SoundStatus;
                modifyOptionItem.General.IsUserTitle = OptionProperties.Instance.UserTitleStatus;
                modifyOptionItem.General.UserTitle = OptionProperties.Instance.Title;

                OnPropertyChanged("Sound");
                OnPropertyChanged("Title");
                OnPropertyChanged("UserTitle");
            }
            catch
            {
                // On any failure it waits one second and fills only the returned copy again.
                // modifyOptionItem keeps whatever was assigned before the failure, and a second
                // failure is ignored, so the returned item may be only partly filled.
                Thread.Sleep(1000);

                try
                {
                    optionItem.General.IsSound = OptionProperties.Instance.SoundStatus;
                    optionItem.General.IsUserTitle = OptionProperties.Instance.UserTitleStatus;
                    optionItem.General.UserTitle = OptionProperties.Instance.Title;
                }
                catch
                {
                }
            }

            // Logged whether or not the reads succeeded.
            FileLogger.Instance.Log(LogLevel.Infomation, "Option : General");
            return optionItem;
        }

        //ShareFolder
        public void StartShareFolderItems()
        {
            // Failures while building the drive tree are swallowed so the library loader still
            // starts.
            try
            {
                // GetLoadDirectory first assigns an empty collection to MyComputerItem itself; the
                // filled collection it returns replaces that here. The private setter raises no
                // notification, hence the explicit call that follows.
                MyComputerItem = GetLoadDirectory();
                OnPropertyChanged("MyComputerItem");
            }
            catch
            {
            }

            // Navigation and OK stay disabled until ShareFolderItemAddCompleat runs on the UI
            // thread, so the user cannot switch pages or save while the edit copy is being filled.
            optionView.btnOk.IsEnabled = false;
            optionView.left_menu_general_RadioButton.IsEnabled = false;
            optionView.left_menu_setting_RadioButton.IsEnabled = false;
            optionView.left_menu_shareFolder_RadioButton.IsEnabled = false;
            optionView.left_menu_shareServer_RadioButton.IsEnabled = false;
            optionView.Cursor = System.Windows.Input.Cursors.Wait;

            FileLogger.Instance.Log(LogLevel.Infomation, "Option : ShareFolderItemsRunner");
            // The shell libraries are read on a separate thread. IsBackground lets the process end
            // without waiting for that thread.
            ThreadStart job = new ThreadStart(GetShareFolderItems);
            ShareFolderItemsRunner = new Thread(job);
            ShareFolderItemsRunner.IsBackground = true;
            ShareFolderItemsRunner.Start();
        }

        /// <summary>
        /// Reads the Music, Pictures, Videos and Recorded TV libraries in that order. Each folder
        /// goes to ShareFolderItemAdd with the tag that routes it: MUSIC, PHOTO, VIDEO or
        /// RecordedTV. Dispatcher.Invoke waits for each add, so ShareFolderItemAdd runs on the UI
        /// thread rather than here. Completion is signalled the same way, or with BeginInvoke if
        /// anything throws, so the window is unlocked after both success and a logged failure.
        /// </summary>
        void GetShareFolderItems()
        {
            try
            {
                // Releases whatever library an earlier run or a save left in shellLibrary. On the
                // first run the field is null and the resulting exception is swallowed.
                try
                {
                    shellLibrary.Dispose();
                    shellLibrary.Close();
                }
                catch
                {
                }

                // The second argument opens the library read-only, which is enough for
                // enumeration.
                shellLibrary = ShellLibrary.Load(KnownFolders.MusicLibrary, true);

                FileLogger.Instance.Log(LogLevel.Infomation, "Option : MusicLibrary");
                using (ShellLibrary MusicLibrary = shellLibrary)
                {
                    foreach (ShellFileSystemFolder ShareShellFolder in MusicLibrary)
                    {
                        try
                        {
                            // A folder that fails to be added is skipped without stopping the rest
                            // of the library.
                            DelegateShareFolderItemAdd shareFolderItemAdd = new DelegateShareFolderItemAdd(ShareFolderItemAdd);
                            optionView.Dispatcher.Invoke(shareFolderItemAdd, new object[] { ShareShellFolder.Name, ShareShellFolder.Path, "MUSIC" });
                        }
                        catch
                        {
                        }
                    }
                    shellLibrary.Dispose();
                    shellLibrary.Close();
                }

                shellLibrary = ShellLibrary.Load(KnownFolders.PicturesLibrary, true);

                FileLogger.Instance.Log(LogLevel.Infomation, "Option : PicturesLibrary");
                using (ShellLibrary PicturesLibrary = shellLibrary)
                {
                    foreach (ShellFileSystemFolder ShareShellFolder in PicturesLibrary)
                    {
                        try
                        {
                            DelegateShareFolderItemAdd shareFolderItemAdd = new DelegateShareFolderItemAdd(ShareFolderItemAdd);
                            optionView.Dispatcher.Invoke(shareFolderItemAdd, new object[] { ShareShellFolder.Name, ShareShellFolder.Path, "PHOTO" });
                        }
                        catch
                        {
                        }
                    }
                    shellLibrary.Dispose();
                    shellLibrary.Close();
                }

                shellLibrary = ShellLibrary.Load(KnownFolders.VideosLibrary, true);

                FileLogger.Instance.Log(LogLevel.Infomation, "Option : VideosLibrary");
                using (ShellLibrary VideosLibrary = shellLibrary)
                {
                    foreach (ShellFileSystemFolder ShareShellFolder in VideosLibrary)
                    {
                        try
                        {
                            DelegateShareFolderItemAdd shareFolderItemAdd = new DelegateShareFolderItemAdd(ShareFolderItemAdd);
                            optionView.Dispatcher.Invoke(shareFolderItemAdd, new object[] { ShareShellFolder.Name, ShareShellFolder.Path, "VIDEO" });
                        }
                        catch
                        {
                        }
                    }
                    shellLibrary.Dispose();
                    shellLibrary.Close();
                }

                // Loaded last; its folders use the tag RecordedTV without a space.
                // ShareFolderItemAdd matches that tag exactly, while the tree shows the header
                // Recorded TV.
                shellLibrary = ShellLibrary.Load(KnownFolders.RecordedTVLibrary, true);

                FileLogger.Instance.Log(LogLevel.Infomation, "Option : RecordedTVLibrary");
                using (ShellLibrary RecordedTVLibrary = shellLibrary)
                {
                    foreach (ShellFileSystemFolder ShareShellFolder in RecordedTVLibrary)
                    {
                        try
                        {
                            DelegateShareFolderItemAdd shareFolderItemAdd = new DelegateShareFolderItemAdd(ShareFolderItemAdd);
                            optionView.Dispatcher.Invoke(shareFolderItemAdd, new object[] { ShareShellFolder.Name, ShareShellFolder.Path, "RecordedTV" });
                        }
                        catch
                        {
                        }
                    }
                    shellLibrary.Dispose();
                    shellLibrary.Close();
                }

                // All four libraries have been read: unlock the window and build the tree from the
                // filled edit copy.
                DelegateShareFolderItemAddCompleat delegateShareFolderItemAddCompleat = new DelegateShareFolderItemAddCompleat(ShareFolderItemAddCompleat);
                optionView.Dispatcher.Invoke(delegateShareFolderItemAddCompleat, new object[] { });
            }
            catch (Exception ex)
            {
                FileLogger.Instance.Log(LogLevel.Infomation, ex.ToString());
                // BeginInvoke queues the unlock without waiting, so even after a logged failure
                // the window becomes usable again.
                optionView.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateShareFolderItemAddCompleat(ShareFolderItemAddCompleat));
            }
        }

        /// <summary>
        /// Runs on the UI thread. Undoes the locking done in StartShareFolderItems, hides the
        /// loading overlay and rebuilds the library tree from the now filled modifyOptionItem.
        /// </summary>
        public void ShareFolderItemAddCompleat()
        {
            optionView.left_menu_general_RadioButton.IsEnabled = true;
            optionView.left_menu_setting_RadioButton.IsEnabled = true;
            optionView.left_menu_shareFolder_RadioButton.IsEnabled = true;
            optionView.left_menu_shareServer_RadioButton.IsEnabled = true;
            optionView.Cursor = System.Windows.Input.Cursors.Arrow;
            optionView.LoadCanvas.Visibility = Visibility.Hidden;
            optionView.btnOk.IsEnabled = true;

            ListFoldersLibrary();
        }

        /// <summary>
        /// Wraps the folder with GetFolderItem and appends it to the list chosen by Type. Tags are
        /// compared case-sensitively, and an unknown tag adds nothing. There is no duplicate check
        /// here, so a folder that appears twice in a library is stored twice.
        /// </summary>
        public void ShareFolderItemAdd(string name, string path, string Type)
        {
            try
            {
                ShareFolderItem shareFolderItem = GetFolderItem(name, path);

                if (Type.Equals("VIDEO"))
                {
                    modifyOptionItem.ShareFolder.MovicShaerFolder.Add(shareFolderItem);
                }

                if (Type.Equals("PHOTO"))
                {
                    modifyOptionItem.ShareFolder.PhotoShaerFolder.Add(shareFolderItem);
                }

                if (Type.Equals("MUSIC"))
                {
                    modifyOptionItem.ShareFolder.MusicShaerFolder.Add(shareFolderItem);
                }

                if (Type.Equals("RecordedTV"))
                {
                    modifyOptionItem.ShareFolder.RecordedTVShaerFolder.Add(shareFolderItem);
                }
                
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a tree item for a saved folder and picks its style by what can be read. A path
        /// that does not exist, or whose files cannot be listed because access is denied, gets
        /// TreeViewItemStyle1; a readable folder gets TreeViewItemStyle2. Any other exception
        /// returns null, so callers can receive null.
        /// </summary>
        private ShareFolderItem GetFolderItem(string header, string fullPath)
        {
            ShareFolderItem retItem = new ShareFolderItem();

            try
            {
                if (!Directory.Exists(fullPath) || fullPath.Equals(null))
                {
                    retItem.Header = header;
                    retItem.FullPath = fullPath;
                    // Missing folders still keep their header and path, so they stay visible in
                    // the tree and can be removed.
                    retItem.Style = (Style)optionView.FindResource("TreeViewItemStyle1");

                    return retItem;
                }

                retItem.Header = header;
                retItem.FullPath = fullPath;
                // The result is discarded. The call only probes access and throws
                // UnauthorizedAccessException when the folder cannot be listed.
                Directory.GetFiles(fullPath);                
                retItem.Style = (Style)optionView.FindResource("TreeViewItemStyle2");
            }
            catch (UnauthorizedAccessException)
            {
                retItem.Header = header;
                retItem.Style = (Style)optionView.FindResource("TreeViewItemStyle1");
            }
            catch
            {
                // For example, a path with invalid characters makes the Directory calls throw
                // ArgumentException, and null is returned.
                return null;
            }

            // Reached after success and after an access denial, so a denied folder keeps its path
            // and can still be matched and removed by FullPath.
            retItem.FullPath = fullPath;
            return retItem;
        }

        //Network
        private void isUsingNetwork(object sender, NetworkAvailabilityEventArgs e)
        {
            logger.LogMessage("XYZ==", "Option(Network IsOnline) =", e.IsAvailable.ToString());

            // A repeated notification with the same availability is dropped, so the IsOnline
            // setter and its renderer state recomputation run only on a real change.
            if (e.IsAvailable.Equals(IsOnline))
            {
                return;
            }
            IsOnline = e.IsAvailable;
        }

        //Refresh
        public bool refreshOn
        {
            get
            {
                return this._refreshOn;
            }
            set
            {
                // Only true is stored. Once raised, the flag stays set for the life of this view
                // model, and assigning false has no effect.
                if (value)
                {
                    this._refreshOn = value;      
                }
            }
        }

        public bool IsOnline
        {
            get
            {
                return isOnline;
            }
            set
            {
                // Going online recomputes both connect button states from the current sharing
                // flags, while going offline only stores the value.
                if (value)
                {
                    isOnline = value;

                    if (!isOnline)
                    {
                        SharingService SS = new SharingService();
                        int loop = 0;
                        while (!SS.GetSharing())
                        {
                            Thread.Sleep(100);

                            if (SS.GetSharing() || loop > 50)
                            {
                                break;
                            }
                            loop++;
                        }

                        if (loop > 50)
                        {
                            this.ConnectALLState = true;

                            return;
                        }
                    }

                    ConnectALLState = ConnectStatus(true);
                    DisConnectALLState = ConnectStatus(false);
                }
                else
                {
                    isOnline = value;
                }

                // Announced after both branches, so bindings see every accepted change.
                OnPropertyChanged("IsOnline");
            }
        }

        /// <summary>
        /// Edits the same title field as Title but leaves OptionStateChanged untouched.
        /// OnSaveOption writes the title only when some edit has raised that flag.
        /// </summary>
        public string UserTitleName
        {
            get
            {
                return modifyOptionItem.General.UserTitle;
            }
            set
            {
                modifyOptionItem.General.UserTitle = value;
                OnPropertyChanged("UserTitleName");
            }
        }

        public string TitleName
        {
            get
            {
                // Reads the saved OptionProperties, not the edit copy. It shows the saved title
                // while the saved user-title switch is on and the fixed text Media otherwise, so
                // it changes only after a save, and nothing here raises a notification for it.
                if(OptionProperties.Instance.UserTitleStatus)
                    return OptionProperties.Instance.Title;
                else
                    return "Media";
            }
        }

        public int ShareFolderStatus
        {
            get
            {
                return this.shareFolderStatus;
            }
            set
            {
                shareFolderStatus = value;
                this.OnPropertyChanged("ShareFolderStatus");
            }
        }

        public int ShareServerStatus
        {
            get
            {
                return shareServerStatus;
            }
            set
            {
                shareServerStatus = value;
                OnPropertyChanged("ShareServerStatus");
            }
        }

        public int SettingStatus
        {
            get
            {
                return settingStatus;
            }
            set
            {
                settingStatus = value;
                OnPropertyChanged("SettingStatus");
            }
        }

        public int GeneralStatus
        {
            get
            {
                return generalStatus;
            }
            set
            {
                generalStatus = value;
                OnPropertyChanged("GeneralStatus");
            }
        }

        public ObservableCollection<ShareFolderItem> MyComputerItem
        {
            get
            {
                return myComputerItem;
            }
            private set
            {
                myComputerItem = value;
            }
        }

        /// <summary>
        /// Returns one root node per logical drive, each already holding its first level of visible
        /// subfolders so the tree can show an expander. Deeper levels load through OnItemExpanded.
        /// A drive whose folders cannot be listed still appears, with no children, because
        /// OnSubDirectories swallows its own errors.
        /// </summary>
        public ObservableCollection<ShareFolderItem> GetLoadDirectory()
        {
            // Empties the property before the new tree is built; the caller assigns the returned
            // collection back.
            MyComputerItem = new ObservableCollection<ShareFolderItem>();

            ObservableCollection<ShareFolderItem> retItem = new ObservableCollection<ShareFolderItem>();
            
            foreach (string drive in Directory.GetLogicalDrives())
            {
                try
                {
                    ShareFolderItem item = new ShareFolderItem { Header = drive, FullPath = drive };
                    // The handler is attached before children are loaded, so expanding the drive
                    // later fills the next level down.
                    item.Expanded += (s, e) => { OnItemExpanded(s as ShareFolderItem); };
                    retItem.Add(item);

                    OnSubDirectories(item);
                }
                catch
                {
                }
            }
            return retItem;
        }

        /// <summary>
        /// Fills itemParent with its direct subfolders once. A null item, or one that already has
        /// children, returns at once, which keeps repeated expansion cheap. Folders marked System
        /// or Hidden are left out. Any failure, such as access denied, keeps the children added so
        /// far and is swallowed.
        /// </summary>
        public void OnSubDirectories(ShareFolderItem itemParent)
        {
            try
            {
                if (itemParent == null)
                {
                    return;
                }
                if (itemParent.Items.Count != 0)
                {
                    return;
                }

                DirectoryInfo dir_info = new DirectoryInfo(itemParent.FullPath);

                foreach (DirectoryInfo dir in dir_info.GetDirectories())
                {
                    bool accept;
                    FileAttributes dirA = dir.Attributes;
                    // A flags enum prints its set flags as a comma list, for example "Hidden,
                    // System, Directory", which splits and trims to Hidden, System and Directory.
                    // Either Hidden or System rejects the folder.
                    string[] attr = dirA.ToString().Split(',');
                    accept = true;

                    foreach (string attrs in attr)
                    {
                        if (attrs.Trim() == "System")
                        {
                            accept = false;
                            break;
                        }
                        if (attrs.Trim() == "Hidden")
                        {
                            accept = false;
                            break;
                        }
                    }

                    if(accept)
                    {
                        ShareFolderItem item = new ShareFolderItem { Header = dir.Name, FullPath = dir.FullName };
                        itemParent.Items.Add(item);
                        // Every new child gets the same expansion handler, so lazy loading repeats
                        // at every level of the tree.
                        item.Expanded += (s, e) => { OnItemExpanded(s as ShareFolderItem); };
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when a node opens. Its children are already present, so this loads each child's
        /// own subfolders, keeping one level below the visible one filled so expanders appear. For
        /// example, opening C:\ fills each of its subfolders, such as C:\Users, with their
        /// subfolders.
        /// </summary>
        public void OnItemExpanded(ShareFolderItem itemParent)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(itemParent.FullPath);
                foreach (var item in itemParent.Items)
                {
                    OnSubDirectories(item as ShareFolderItem);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes a folder from the list chosen by the header of its parent tree node.
        /// ListFoldersLibrary rebuilds tree items as new objects, so each branch first swaps in the
        /// stored item with the same FullPath (the last match if there are several) and removes
        /// that instance. The header strings must stay identical to those set in
        /// ListFoldersLibrary.
        /// </summary>
        public ICommand RemoveShareFolder
        {
            get
            {
                if (this._removeShareFolder == null)
                    this._removeShareFolder = new DelegateCommand<ShareFolderItem>((temp) =>
                    {
                        if (temp == null)
                            return;
                        // The change flags are raised before the parent check, so an item whose
                        // parent is not a TreeViewItem changes no list but still marks the options
                        // as changed.
                        this.OptionStateChanged = true;

                        FileLogger.Instance.Log(LogLevel.Infomation, string.Format("Option : ShareFolder Remove Movie : {0}", temp.FullPath));

                        ShareFolderItem removeItem = (ShareFolderItem)temp;

                        if (removeItem == null)
                            return;

                        this.refreshOn = true;

                        if (removeItem.Parent is TreeViewItem)
                        {
                            TreeViewItem parentItem = (removeItem.Parent as TreeViewItem);

                            if (((string)parentItem.Header) == "MOVIE")
                            {
                                foreach (ShareFolderItem item in modifyOptionItem.ShareFolder.MovicShaerFolder)
                                {
                                    if (item.FullPath == removeItem.FullPath)
                                    {
                                        removeItem = item;
                                    }
                                }

                                modifyOptionItem.ShareFolder.MovicShaerFolder.Remove(removeItem);
                            }

                            if (((string)parentItem.Header) == "PHOTO")
                            {
                                foreach (ShareFolderItem item in modifyOptionItem.ShareFolder.PhotoShaerFolder)
                                {
                                    if (item.FullPath == removeItem.FullPath)
                                    {
                                        removeItem = item;
                                    }
                                }
                                
                                modifyOptionItem.ShareFolder.PhotoShaerFolder.Remove(removeItem);
                            }

                            if (((string)parentItem.Header) == "MUSIC")
                            {
                                foreach (ShareFolderItem item in modifyOptionItem.ShareFolder.MusicShaerFolder)
                                {
                                    if (item.FullPath == removeItem.FullPath)
                                    {
                                        removeItem = item;
                                    }
                                }
                                
                                modifyOptionItem.ShareFolder.MusicShaerFolder.Remove(removeItem);
                            }

                            if (((string)parentItem.Header) == "Recorded TV")
                            {
                                foreach (ShareFolderItem item in modifyOptionItem.ShareFolder.RecordedTVShaerFolder)
                                {
                                    if (item.FullPath == removeItem.FullPath)
                                    {
                                        removeItem = item;
                                    }
                                }

                                modifyOptionItem.ShareFolder.RecordedTVShaerFolder.Remove(removeItem);
                            }
                            // Rebuilds the whole tree so the removed node disappears and an
                            // emptied root gets its placeholder back.
                            ListFoldersLibrary();
                        }
                    });
                return this._removeShareFolder;
            }
        }

        public ICommand ShareFolderClearAllItems
        {
            get
            {
                // Empties all four lists in the edit copy. The libraries themselves change only
                // when a save runs SetShareFolder, which then removes every folder they contain.
                if (this._clearAllItems == null)
                    this._clearAllItems = new DelegateCommand(() =>
                    {
                        this.refreshOn = true;

                        this.OptionStateChanged = true;

                        FileLogger.Instance.Log(LogLevel.Infomation, "Option : ShareFolder Clear All Items");

                        this.modifyOptionItem.ShareFolder.MovicShaerFolder.Clear();
                        this.modifyOptionItem.ShareFolder.PhotoShaerFolder.Clear();
                        this.modifyOptionItem.ShareFolder.MusicShaerFolder.Clear();
                        this.modifyOptionItem.ShareFolder.RecordedTVShaerFolder.Clear();

                        ListFoldersLibrary();
                    });
                return this._clearAllItems;
            }
        }

        public ICommand AddPicturesShareFolder
        {
            get
            {
                // The command passes the selected drive-tree item itself, and
                // AddFolderToPicturesLibrary stores that same instance.
                if (this._addPicturesShareFolder == null)
                    this._addPicturesShareFolder = new DelegateCommand<ShareFolderItem>(AddFolderToPicturesLibrary);
                return this._addPicturesShareFolder;
            }
        }

        public void AddFolderToPicturesLibrary(ShareFolderItem item)
        {
            // Adds the folder unless one with the same FullPath is already in the photo list. The
            // comparison is exact and case-sensitive, so C:\Pics and c:\pics count as two folders.
            foreach (ShareFolderItem compareItem in modifyOptionItem.ShareFolder.PhotoShaerFolder)
            {
                if (compareItem.FullPath == item.FullPath)
                {
                    return;
                }
            }
            
            OptionStateChanged = true;
            modifyOptionItem.ShareFolder.PhotoShaerFolder.Add(item);
            ListFoldersLibrary();
        }

        public ICommand AddVideosShareFolder
        {
            get
            {
                if (this._addVideosShareFolder == null)
                    this._addVideosShareFolder = new DelegateCommand<ShareFolderItem>(AddFolderToVideosLibrary);
                return this._addVideosShareFolder;
            }
        }

        public void AddFolderToVideosLibrary(ShareFolderItem item)
        {
            // Same duplicate check by exact FullPath for the video list, which is shown under the
            // MOVIE root.
            foreach (ShareFolderItem compareItem in modifyOptionItem.ShareFolder.MovicShaerFolder)
            {
                if (compareItem.FullPath == item.FullPath)
                {
                    return;
                }
            }

            OptionStateChanged = true;
            modifyOptionItem.ShareFolder.MovicShaerFolder.Add(item);
            ListFoldersLibrary();
        }

        public void AddFolderToRecordedTVLibrary(ShareFolderItem item)
        {
            // Same duplicate check for the recorded TV list, followed by a tree rebuild;
            // OptionStateChanged is left as it is.
            foreach (ShareFolderItem compareItem in modifyOptionItem.ShareFolder.RecordedTVShaerFolder)
            {
                if (compareItem.FullPath == item.FullPath)
                {
                    return;
                }
            }

            modifyOptionItem.ShareFolder.RecordedTVShaerFolder.Add(item);
            ListFoldersLibrary();
        }

        public ICommand AddMusicShareFolder
        {
            get
            {
                if (this._addMusicShareFolder == null)
                    this._addMusicShareFolder = new DelegateCommand<ShareFolderItem>(AddFolderToMusicLibrary);
                return this._addMusicShareFolder;
            }
        }

        public void AddFolderToMusicLibrary(ShareFolderItem item)
        {
            // Same duplicate check for the music list before the item is stored and the tree is
            // rebuilt.
            foreach (ShareFolderItem compareItem in modifyOptionItem.ShareFolder.MusicShaerFolder)
            {
                if (compareItem.FullPath == item.FullPath)
                {
                    return;
                }
            }

            OptionStateChanged = true;
            modifyOptionItem.ShareFolder.MusicShaerFolder.Add(item);
            ListFoldersLibrary();
        }

        /// <summary>
        /// Root collection bound to the library tree. ListFoldersLibrary clears and refills it in
        /// place rather than replacing it.
        /// </summary>
        public ObservableCollection<ShareFolderItem> ShareFolderItems
        {
            get
            {
                return shareFolderItems;
            }
            private set
            {
                shareFolderItems = value;
                OnPropertyChanged("ShareFolderItems");
            }
        }

        public void ListFoldersLibrary()
        {
            // Rebuilds the library tree from modifyOptionItem. It creates four expanded roots in
            // the order MOVIE, Recorded TV, PHOTO, MUSIC, each filled with fresh items from
            // GetFolderItem so their styles reflect the current state of the disk. A root left
            // without children gets a single placeholder string child " ". The headers are the
            // keys RemoveShareFolder and InsertTreeViewItem look up.
            int InsertCount;

            try
            {
                // Clearing in place keeps the binding attached to the same collection.
                ShareFolderItems.Clear();

                ShareFolderItem insItem = new ShareFolderItem();
                insItem.Header = "MOVIE";
                insItem.IsExpanded = true;
                ShareFolderItems.Insert(0, insItem);

                ShareFolderItem insItemRecordedTV = new ShareFolderItem();
                insItemRecordedTV.Header = "Recorded TV";
                insItemRecordedTV.IsExpanded = true;
                ShareFolderItems.Insert(1, insItemRecordedTV);

                ShareFolderItem insItem2 = new ShareFolderItem();
                insItem2.Header = "PHOTO";
                insItem2.IsExpanded = true;
                ShareFolderItems.Insert(2, insItem2);

                ShareFolderItem insItem3 = new ShareFolderItem();
                insItem3.Header = "MUSIC";
                insItem3.IsExpanded = true;
                ShareFolderItems.Insert(3, insItem3);                        
            }
            catch
            {
                // If clearing or inserting fails, a new collection is assigned through the setter,
                // which raises ShareFolderItems, and the roots are built again.
                ShareFolderItems = new ObservableCollection<ShareFolderItem>();

                ListFoldersLibrary();
            }

            try
            {
                foreach (ShareFolderItem item in this.ShareFolderItems)
                {
                    if (((string)item.Header) == "MOVIE")
                    {
                        foreach (ShareFolderItem folderItem in modifyOptionItem.ShareFolder.MovicShaerFolder)
                        {
                            try
                            {
                                // A folder that fails is skipped, and the other folders of the
                                // same list are still added.
                                ShareFolderItem sfitem = GetFolderItem(folderItem.Header.ToString(), folderItem.FullPath);
                                item.Items.Add(sfitem);
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                foreach (ShareFolderItem item in this.ShareFolderItems)
                {
                    if (((string)item.Header) == "PHOTO")
                    {
                        foreach (ShareFolderItem folderItem in modifyOptionItem.ShareFolder.PhotoShaerFolder)
                        {
                            try
                            {
                                ShareFolderItem sfitem = GetFolderItem(folderItem.Header.ToString(), folderItem.FullPath);
                                item.Items.Add(sfitem);
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                foreach (ShareFolderItem item in this.ShareFolderItems)
                {
                    if (((string)item.Header) == "MUSIC")
                    {
                        foreach (ShareFolderItem folderItem in modifyOptionItem.ShareFolder.MusicShaerFolder)
                        {
                            try
                            {
                                ShareFolderItem sfitem = GetFolderItem(folderItem.Header.ToString(), folderItem.FullPath);
                                item.Items.Add(sfitem);
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                foreach (ShareFolderItem item in this.ShareFolderItems)
                {
                    if (((string)item.Header) == "Recorded TV")
                    {
                        foreach (ShareFolderItem folderItem in modifyOptionItem.ShareFolder.RecordedTVShaerFolder)
                        {
                            try
                            {
                                ShareFolderItem sfitem = GetFolderItem(folderItem.Header.ToString(), folderItem.FullPath);
                                item.Items.Add(sfitem);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
 
            // Placeholder pass: after filling, each root's children are counted, and a root with a
            // count of 0 gets one blank string child. For example, an empty PHOTO list gives PHOTO
            // a single " " child.
            InsertCount = 0;

            foreach (ShareFolderItem item in this.ShareFolderItems)
            {
                if (((string)item.Header) == "MOVIE")
                {
                    InsertCount = item.Items.Count;
                }
            }

            if(InsertCount==0)
            {
                foreach (ShareFolderItem item in this.ShareFolderItems)
                {
                    if (((string)item.Header) == "MOVIE")
                    {
                        item.Items.Add(" ");
                    }
                }
            }

            InsertCount = 0;

            foreach (ShareFolderItem item in this.ShareFolderItems)
            {
                if (((string)item.Header) == "PHOTO")
                {
                    InsertCount = item.Items.Count;
                }
            }

            if (InsertCount == 0)
            {
                foreach (ShareFolderItem item in this.ShareFolderItems)
                {
                    if (((string)item.Header) == "PHOTO")
                    {
                        item.Items.Add(" ");
                    }
                }
            }

            InsertCount = 0;

            foreach (ShareFolderItem item in this.ShareFolderItems)
            {
                if (((string)item.Header) == "MUSIC")
                {
                    InsertCount = item.Items.Count;
                }
            }

            if (InsertCount == 0)
            {
                foreach (ShareFolderItem item in this.ShareFolderItems)
                {
                    if (((string)item.Header) == "MUSIC")
                    {
                        item.Items.Add(" ");
                    }
                }
            }

            InsertCount = 0;

            foreach (ShareFolderItem item in this.ShareFolderItems)
            {
                if (((string)item.Header) == "Recorded TV")
                {
                    InsertCount = item.Items.Count;
                }
            }

            if (InsertCount == 0)
            {
                foreach (ShareFolderItem item in this.ShareFolderItems)
                {
                    if (((string)item.Header) == "Recorded TV")
                    {
                        item.Items.Add(" ");
                    }
                }
            }
        }

        /// <summary>
        /// Appends a library folder directly under the matching root without touching
        /// modifyOptionItem. Video goes under MOVIE, Image under PHOTO and Music under MUSIC; any
        /// other type adds nothing. Only the first root with that header is used.
        /// </summary>
        private void InsertTreeViewItem(ContentItemList type, ShellFileSystemFolder item)
        {
            if (type == ContentItemList.Video)
            {
                foreach (ShareFolderItem sfItem in this.ShareFolderItems)
                {
                    if (((string)sfItem.Header) == "MOVIE")
                    {
                        ShareFolderItem insItem = new ShareFolderItem();
                        insItem.Header = item.Name;
                        insItem.FullPath = item.Path;
                        sfItem.Items.Add(insItem);
                        return;
                    }
                }
            }

            if (type == ContentItemList.Image)
            {
                foreach (ShareFolderItem sfItem in this.ShareFolderItems)
                {
                    if (((string)sfItem.Header) == "PHOTO")
                    {
                        ShareFolderItem insItem = new ShareFolderItem();
                        insItem.Header = item.Name;
                        insItem.FullPath = item.Path;
                        sfItem.Items.Add(insItem);
                        return;
                    }
                }
            }

            if (type == ContentItemList.Music)
            {
                foreach (ShareFolderItem sfItem in this.ShareFolderItems)
                {
                    if (((string)sfItem.Header) == "MUSIC")
                    {
                        ShareFolderItem insItem = new ShareFolderItem();
                        insItem.Header = item.Name;
                        insItem.FullPath = item.Path;
                        sfItem.Items.Add(insItem);
                        return;
                    }
                }
            }            
        }

        //ShareServer
        public bool GetShareServerStreamingService()
        {
            // While online, returns whether sharing is on according to SharingService and
            // refreshes both connect states. Offline, it returns false and sets both states to
            // false without asking the service.
            if (IsOnline)
            {
                SharingService SS = new SharingService();
                if (SS.GetSharing())
                {
                    this.ConnectALLState = ConnectStatus(true);
                    this.DisConnectALLState = ConnectStatus(false);
                    return true;
                }
                else
                {
                    this.ConnectALLState = ConnectStatus(true);
                    this.DisConnectALLState = ConnectStatus(false);
                    return false;
                }
            }
            else
            {
                this.ConnectALLState = false;
                this.DisConnectALLState = false;
                return false;
            }
        }

        public void SearchRendererList()
        {
            // Lists the renderers already known to RendererListManager before discovery, so known
            // devices show at once. Renderers found later arrive in RendererAdded.
            foreach (RendererItem item in RendererListManager.Instance.GetRendererItems())
            {
                this.DmrItemList.Add(item);
            }

            // The resource dictionary reset and the settings save happen before discovery starts.
            ResourceDictionaryUtil.Resources = new ResourceDictionary();
            UserSettings.Instance.SaveSettings();

            // A new manager with this object as observer replaces the field, and FindRenderers
            // then starts the search whose results come back through the callback methods.
            rm = new RendererManager();
            rm.Observers.Add(this);
            rm.FindRenderers();
        }

        public void RendererAdded(Renderer renderer)
        {
            // Builds a RendererItem for a discovered device, looking up its MAC address from its
            // IP address and its display name through DmrNickName.
            RendererItem item = new RendererItem(RendererListManager.Instance.DmrNickName(renderer.ModelName, renderer.Name),
                                                renderer.Name,
                                                renderer.UniqueDeviceName, true, "", "",
                                                Helper.GetMacAddress(renderer.IPAddress.ToString()), renderer.ModelName, renderer.IPAddress.ToString());

            // The renderer is shown only when RendererListManager accepts it as new. The entry
            // added to DmrItemList is the manager's stored instance, found by MAC and UID.
            if (RendererListManager.Instance.AddRendererItem(item))
            {
                DmrItemList.Add(RendererListManager.Instance.GetRendererItem(item.MacAddress, item.UID));
            }

            // Recomputed even when the renderer was already listed.
            this.ConnectALLState = ConnectStatus(true);
            this.DisConnectALLState = ConnectStatus(false);            
        }

        public void RendererRemoved(Renderer renderer)
        {
        }

        public void RendererSearchComplete()
        {
            // When discovery ends, both connect states are recomputed from the final list.
            this.ConnectALLState = ConnectStatus(true);
            this.DisConnectALLState = ConnectStatus(false);
        }

        public ICommand SetShareServer
        {
            get
            {
                if (this.setShareServer == null)
                    this.setShareServer = new DelegateCommand<RendererItem>(OnSetShareServer);
                return this.setShareServer;
            }
            private set
            {

            }
        }

        /// <summary>
        /// Flips one renderer's sharing flag in the edit copy; devices are updated only when
        /// OnSaveOption queues SetShareService. A null item throws and is swallowed before
        /// OptionStateChanged is set.
        /// </summary>
        public void OnSetShareServer(RendererItem item)
        {
            try
            {
                item.SharingStatus = !item.SharingStatus;
                OptionStateChanged = true;

                ConnectALLState = ConnectStatus(true);
                DisConnectALLState = ConnectStatus(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the user's DmrItemList.xml and copies the SharingStatus attribute of each DMR
        /// element whose MacAddress equals a listed renderer's MAC. Renderers without a node, and
        /// values that TryParse does not accept as true or false, keep their current flag. A
        /// missing file changes nothing; load or attribute errors are logged and stop the refresh.
        /// </summary>
        public void DMRSharingStatusRefresh()
        {
            try
            {
                // The application directory plus User\<user name>\DmrItemList.xml; the same file
                // is the last fallback in isShareingServiceByMacAddress.
                string dmrFilePath = UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\DmrItemList.xml",
                    UserInfo.UserName);

                XmlDocument userSettingsXmlDocument = new XmlDocument();
                XmlNode dmrItemListXmlNode = null;
                bool sharingStatus = false;

                FileLogger.Instance.Log(LogLevel.Infomation, "Option : DMRSharingStatusRefresh Start");

                if (File.Exists(dmrFilePath))
                {
                    try
                    {
                        userSettingsXmlDocument.Load(dmrFilePath);

                        foreach (RendererItem item in this.DmrItemList)
                        {
                            // The MAC is placed into the XPath as plain text inside apostrophes,
                            // so it must not itself contain an apostrophe.
                            dmrItemListXmlNode = userSettingsXmlDocument.SelectSingleNode("//DMRList/DMR[@MacAddress='" + item.MacAddress + "']");

                            if (dmrItemListXmlNode != null &&
                                bool.TryParse(dmrItemListXmlNode.Attributes["SharingStatus"].Value.ToString(), out sharingStatus))
                                item.SharingStatus = bool.Parse(dmrItemListXmlNode.Attributes["SharingStatus"].Value.ToString());
                        }

                        // Reached only after a successful load, so the connect states reflect the
                        // refreshed flags.
                        ConnectALLState = ConnectStatus(true);
                        DisConnectALLState = ConnectStatus(false);
                        FileLogger.Instance.Log(LogLevel.Infomation, "Option : DMRSharingStatusRefresh End");
                    }
                    catch (Exception caught)
                    {
                        FileLogger.Instance.Log(LogLevel.Infomation, "Option : DMRSharingStatusRefresh Error1-" + caught.Message);
                    }
                }
            }
            catch (Exception error)
            {
                FileLogger.Instance.Log(LogLevel.Infomation, "Option : DMRSharingStatusRefresh Error2-" + error.Message);
            }
        }

        public ICommand ConnectALL
        {
            get
            {
                if (this.connectALL == null)
                    this.connectALL = new DelegateCommand(OnConnectALL);
                return this.connectALL;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Marks every listed renderer for sharing in the edit copy. Afterwards ConnectStatus(true)
        /// is false unless the list is empty, and ConnectStatus(false) is true.
        /// </summary>
        private void OnConnectALL()
        {
            try
            {
                OptionStateChanged = true;
                refreshOn = true;                

                foreach(RendererItem comparingItem in this.DmrItemList)
                {
                    comparingItem.SharingStatus = true;
                }

                FileLogger.Instance.Log(LogLevel.Infomation, "Option : Click Button ConnectALL");

                ConnectALLState = ConnectStatus(true);
                DisConnectALLState = ConnectStatus(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns an empty string, which isShareingServiceByMacAddress uses as the registry subkey
        /// name.
        /// </summary>
        string ShowUserSID()
        {
            return "";
        }

        /// <summary>
        /// Returns the first i characters of the 128-character buffer, where i is the API's return
        /// count. The caller only tests whether the result is empty, which happens exactly when the
        /// call returns 0.
        /// </summary>
        private string Win_SysWOWdir()
        {
            string lpBuffer;
            int i;

            lpBuffer = Microsoft.VisualBasic.Strings.Space(128);
            i = GetSystemWow64Directory(lpBuffer, lpBuffer.Length);

            return lpBuffer.Substring(0, i);
        }

        /// <summary>
        /// Looks up a renderer's sharing state by MAC in up to three places and stops at the first
        /// non-empty answer. It tries a registry value under the MAC access control key (subkey
        /// sUserSID, value named by the MAC), then the Sharing section of SharingInfo.ini when
        /// Win_SysWOWdir is non-empty, and then the SharingStatus attribute in DmrItemList.xml.
        /// GetShareingService treats "1" as shared and any other non-empty text as not shared.
        /// </summary>
        private string isShareingServiceByMacAddress(string sUserSID, string sMac)
        {
            string sShareing = "";

            Microsoft.Win32.RegistryKey myRegistryKey = Microsoft.Win32.Registry.LocalMachine;

            try
            {
                // Opened read-only. A missing key or value throws and is swallowed, leaving the
                // result empty for the next source.
                myRegistryKey = myRegistryKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows Media Player NSS\\3.0\\MAC Access Control", false);
                sShareing = myRegistryKey.OpenSubKey(sUserSID).GetValue(sMac).ToString();
            }
            catch (Exception)
            {
            }

            // The INI source is tried only on systems where Win_SysWOWdir returns text and only if
            // the registry gave nothing.
            if (sShareing == "" && Win_SysWOWdir() != "")
            {
                // Resolved against the current directory, not the folder of the executable.
                string fileNameMFUtility = System.IO.Path.GetFullPath(@".\MFUtility64.exe");

                if (System.IO.File.Exists(fileNameMFUtility))
                {
                    // The tool runs only while the INI is missing. GetShareingService deletes the
                    // file first, so as long as the tool writes it, one refresh runs the tool once
                    // and later renderers read the same file.
                    if (System.IO.File.Exists(SharingInfoPath) == false)
                    {
                        Process myProcess = new Process() { StartInfo = { FileName = fileNameMFUtility, Arguments = "sharinginfo", WindowStyle = ProcessWindowStyle.Hidden } };

                        myProcess.Start();
                        // Blocks the calling thread until the tool exits, so the INI is complete
                        // before it is read.
                        myProcess.WaitForExit();
                    }
                    sShareing = getINI("Sharing", sMac);
                }
            }

            if (sShareing == "")
            {
                string dmrFilePath = UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\DmrItemList.xml",
                    UserInfo.UserName);

                XmlDocument XmlDoc = new XmlDocument();
                XmlNode dmrItemListXmlNode = null;

                // Unlike the sources above, a malformed XML file throws out of this method. A
                // missing file leaves the result empty.
                if (File.Exists(dmrFilePath))
                    XmlDoc.Load(dmrFilePath);

                dmrItemListXmlNode = XmlDoc.SelectSingleNode("//DMRList/DMR[@MacAddress='" + sMac + "']");

                if (dmrItemListXmlNode != null)
                {
                    // TRUE in any letter case gives "1" and any other value gives "2"; a node
                    // without a SharingStatus attribute throws out of the method.
                    if (dmrItemListXmlNode.Attributes["SharingStatus"].Value.ToUpperInvariant() == "TRUE")
                    {
                        sShareing = "1";
                    }
                    else
                    {
                        sShareing = "2";
                    }
                }
            }

            return sShareing;
        }

        /// <summary>
        /// Reads key sValue from section sKey of SharingInfoPath. The return value is the number of
        /// characters copied, so Substring cuts the buffer to that length, and a missing key or
        /// file yields the empty default. Values longer than the 128-character buffer are cut
        /// short.
        /// </summary>
        private string getINI(string sKey, string sValue)
        {

            int RetVal;
            StringBuilder strTemp = new StringBuilder(128);

            RetVal = GetPrivateProfileString(sKey, sValue, "", strTemp, 128, SharingInfoPath);
            return strTemp.ToString().Substring(0, RetVal).Trim();
        }

        /// <summary>
        /// Refreshes every listed renderer's sharing flag from isShareingServiceByMacAddress: "1"
        /// sets the flag, any other non-empty code clears it, and an empty result keeps the current
        /// flag. Then, while online, a disabled global sharing forces every flag to false; offline,
        /// both connect states are set to false.
        /// </summary>
        public void GetShareingService()
        {
            // Must be set before the loop below, because getINI and the lookup read this path.
            SharingInfoPath = UserSettings.Instance.UserApplicationDirectory + string.Format(@"User\{0}\SharingInfo.ini", UserInfo.UserName);

            if (File.Exists(SharingInfoPath))
            {
                try
                {
                    // Deleting a stale INI forces MFUtility64.exe to write a fresh one on the
                    // first lookup that needs it. Attributes are reset first so that a read-only
                    // file can also be deleted.
                    File.SetAttributes(SharingInfoPath, FileAttributes.Normal);
                    File.Delete(SharingInfoPath);
                }
                catch (Exception)
                {
                }
            }


            string userSID = ShowUserSID();

            foreach (RendererItem item in DmrItemList)
            {
                // Called once per renderer. Each call may read the registry, the INI and the XML
                // file, and the first call that reaches the INI step may also start the helper
                // process.
                string shareserverstate = isShareingServiceByMacAddress(userSID, item.MacAddress);

                if (shareserverstate.Trim() != "")
                {
                    if (shareserverstate == "1")
                        item.SharingStatus = true;
                    else
                        item.SharingStatus = false;
                }

            }

            ConnectALLState = ConnectStatus(true);
            DisConnectALLState = ConnectStatus(false);

            // The override depends on the live service state, not on the stored flags, so
            // renderers appear unshared whenever global sharing is off.
            if (IsOnline)
            {
                SharingService SS = new SharingService();
                if (SS.GetSharing())
                {
                }
                else
                {
                    foreach (RendererItem item in DmrItemList)
                    {
                        item.SharingStatus = false;
                    }
                    ConnectALLState = ConnectStatus(true);
                    DisConnectALLState = ConnectStatus(false);
                }
            }
            else
            {
                ConnectALLState = false;
                DisConnectALLState = false;
            }
        }

        public ICommand DisConnectALL
        {
            get
            {
                if (this.disConnectALL == null)
                    this.disConnectALL = new DelegateCommand(OnDisConnectALL);
                return this.disConnectALL;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Clears every renderer's sharing flag in the edit copy. Afterwards ConnectStatus(false)
        /// is false unless the list is empty, and ConnectStatus(true) is true.
        /// </summary>
        private void OnDisConnectALL()
        {
            foreach (RendererItem item in DmrItemList)
            {
                item.SharingStatus = false;
            }

            OptionStateChanged = true;
            refreshOn = true;

            ConnectALLState = ConnectStatus(true);
            DisConnectALLState = ConnectStatus(false);
            FileLogger.Instance.Log(LogLevel.Infomation, "Option : Click Button DisConnectALL");
        }

        /// <summary>
        /// Alias for modifyOptionItem.ShareServer.DMRList, so renderer edits live in the same edit
        /// copy as the other options.
        /// </summary>
        public ObservableCollection<RendererItem> DmrItemList
        {
            get
            {
                return modifyOptionItem.ShareServer.DMRList;
            }
            private set
            {
                modifyOptionItem.ShareServer.DMRList = value;
                OnPropertyChanged("DmrItemList");
            }
        }

        public bool ConnectALLState
        {
            get
            {
                return connectALLState;
            }

            set
            {
                connectALLState = value;
                OnPropertyChanged("ConnectALLState");
            }
        }

        public bool DisConnectALLState
        {
            get
            {
                return disConnectALLState;
            }

            set
            {
                disConnectALLState = value;
                OnPropertyChanged("DisConnectALLState");
            }
        }

        /// <summary>
        /// With state true, returns whether any renderer is not yet sharing; with false, whether
        /// any renderer is sharing. An empty list returns true for both. For example, flags {true,
        /// false} give true for both calls, while {true, true} give false for state true and true
        /// for state false.
        /// </summary>
        public bool ConnectStatus(bool state)
        {
            if (state)
            {
                int tempCount = 0;
                foreach (RendererItem comparingItem in this.DmrItemList)
                {
                    if (!comparingItem.SharingStatus)
                    {
                        tempCount++;
                    }
                }

                if (DmrItemList.Count == 0)
                {
                    return true;
                }

                if (tempCount == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                int tempCount = 0;
                foreach (RendererItem comparingItem in this.DmrItemList)
                {
                    if (comparingItem.SharingStatus == true)
                    {
                        tempCount++;
                    }
                }

                if (DmrItemList.Count == 0)
                {
                    return true;
                }

                if (tempCount == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Edits the pending title, marks the options as changed and logs the new value.
        /// </summary>
        public string Title
        {
            get
            {
                return modifyOptionItem.General.UserTitle;
            }
            set
            {
                modifyOptionItem.General.UserTitle = value;
                OptionStateChanged = true;
                OnPropertyChanged("Title");
                FileLogger.Instance.Log(LogLevel.Infomation, string.Format("Option : Change Title : {0}", value));
            }
        }

        /// <summary>
        /// The bound value is the inverse of the stored IsSound: setting Sound to true stores
        /// IsSound false, and the getter inverts it back.
        /// </summary>
        public bool Sound
        {
            get
            {
                return (!modifyOptionItem.General.IsSound);
            }
            set
            {
                modifyOptionItem.General.IsSound = !value;
                OptionStateChanged = true;
                OnPropertyChanged("Sound");
                FileLogger.Instance.Log(LogLevel.Infomation, string.Format("Option : Change Sound : {0}", value));
            }
        }

        /// <summary>
        /// Switches between the custom title and the fixed text that TitleName shows once the
        /// options are saved.
        /// </summary>
        public bool UserTitle
        {
            get
            {
                return modifyOptionItem.General.IsUserTitle;
            }
            set
            {
                modifyOptionItem.General.IsUserTitle = value;
                OptionStateChanged = true;
                OnPropertyChanged("UserTitle");
                FileLogger.Instance.Log(LogLevel.Infomation, string.Format("Option : Change UserTitle : {0}", value));
            }
        }

        /// <summary>
        /// Read from the registry on every get. The setter discards values, so a two-way binding
        /// cannot change it.
        /// </summary>
        public string VersionData
        {
            get
            {
                return GetString("HKEY_USERS", @".DEFAULT\Software\GALRALIO\LG Media EvraVel\Parameters", "Version");
            }

            set
            {
            }
        }

        /// <summary>
        /// Returns the named value as a string. A missing key makes Registry.GetValue return null,
        /// which is passed on, and a missing value returns the "" default. A non-string value fails
        /// the cast, and string.Empty is returned instead.
        /// </summary>
        private string GetString(string hKey, string strPath, string strValue)
        {
            string value = string.Empty;
            try
            {
                value = (string)Microsoft.Win32.Registry.GetValue(hKey + "\\" + strPath, strValue, "");
                return value;
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// Asks the view to stop the library loader first, since both the loader and the save load
        /// and dispose shellLibrary. OnSaveOption then runs on a thread-pool thread, and the state
        /// object it receives is not used.
        /// </summary>
        public void OnSaveOptionStart()
        {
            this.optionView.ShareFolderItemsRunnerAbort();
            ThreadPool.QueueUserWorkItem(new WaitCallback(OnSaveOption), new object());
        }

        /// <summary>
        /// Runs on a thread-pool thread. With no changes, it only closes the window. Otherwise it
        /// stores the general settings, syncs the four libraries when optionView.IsGetShareFolder
        /// is true and pushes renderer sharing when optionView.IsGetShareServer is true. Errors are
        /// swallowed, and the finally block closes the window.
        /// </summary>
        public void OnSaveOption(object o)
        {
            if (OptionStateChanged == false)
            {
                OptionViewClose += new OptionViewCloseDelegate(optionView.OnClose);
                this.optionView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, OptionViewClose);
                return;
            }

            try
            {
                FileLogger.Instance.Log(LogLevel.Infomation, "Option : Option Properties Save");
                //General
                OptionProperties.Instance.SoundStatus = modifyOptionItem.General.IsSound;
                OptionProperties.Instance.UserTitleStatus = modifyOptionItem.General.IsUserTitle;
                OptionProperties.Instance.Title = modifyOptionItem.General.UserTitle;

                //ShareFolder
                if (optionView.IsGetShareFolder)
                {
                    // Each call makes one library match its list: folders only in the list are
                    // added and folders only in the library are removed.
                    SetShareFolder(KnownFolders.VideosLibrary, modifyOptionItem.ShareFolder.MovicShaerFolder);
                    SetShareFolder(KnownFolders.RecordedTVLibrary, modifyOptionItem.ShareFolder.RecordedTVShaerFolder);
                    SetShareFolder(KnownFolders.PicturesLibrary, modifyOptionItem.ShareFolder.PhotoShaerFolder);
                    SetShareFolder(KnownFolders.MusicLibrary, modifyOptionItem.ShareFolder.MusicShaerFolder);
                }

                if (optionView.IsGetShareServer)
                {
                    // Finds the first stored renderer whose MAC is 00-00-00-00-00-00 and raises
                    // refreshOn when its flag differs from the edited entry with the same MAC and
                    // UID.
                    foreach (RendererItem sfItem in RendererListManager.Instance.GetRendererItems())
                    {
                        if (sfItem.MacAddress == "00-00-00-00-00-00")
                        {
                            foreach (RendererItem modifyItem in DmrItemList)
                            {
                                if (sfItem.MacAddress == modifyItem.MacAddress && sfItem.UID == modifyItem.UID)
                                {
                                    if (sfItem.SharingStatus == modifyItem.SharingStatus)
                                    {
                                        break;
                                    }

                                    refreshOn = true;
                                    break;
                                }
                            }

                            break;
                        }
                    }

                    SharingService SS = new SharingService();

                    int tempCount = 0;

                    foreach (RendererItem comparingItem in this.DmrItemList)
                    {
                        if (comparingItem.SharingStatus == false)
                        {
                            tempCount++;
                        }
                    }

                    // All flags are off, which also holds for an empty list because 0 equals 0.
                    // Each renderer is then pushed as not shared on its own thread-pool item, and
                    // the window closes without touching global sharing. For example, three
                    // renderers that are all false give tempCount 3, equal to Count.
                    if (DmrItemList.Count == tempCount)
                    {
                        foreach (RendererItem modifyItem in DmrItemList)
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback(SetShareService), modifyItem);
                        }
                        OptionViewClose += new OptionViewCloseDelegate(optionView.OnClose);
                        this.optionView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, OptionViewClose);
                    }
                    else
                    {
                        // At least one renderer is shared, so global sharing is turned on first if
                        // it is off.
                        if (!SS.GetSharing())
                        {
                            SS.SetSharing(true);
                        }

                        // Each edited renderer that also exists in RendererListManager, matched by
                        // MAC and UID, is pushed with its edited flag on a thread-pool item.
                        // Renderers that exist only in the edit copy are not sent.
                        foreach (RendererItem sfItem in RendererListManager.Instance.GetRendererItems())
                        {
                            foreach (RendererItem modifyItem in DmrItemList)
                            {
                                if (sfItem.MacAddress == modifyItem.MacAddress && sfItem.UID == modifyItem.UID)
                                {
                                    if (sfItem.SharingStatus)
                                    {
                                        ThreadPool.QueueUserWorkItem(new WaitCallback(SetShareService), modifyItem);
                                    }
                                    else
                                    {
                                        ThreadPool.QueueUserWorkItem(new WaitCallback(SetShareService), modifyItem);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs after either branch and after a swallowed error, so the window closes on
                // every path through the try.
                OptionViewClose += new OptionViewCloseDelegate(optionView.OnClose);
                this.optionView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, OptionViewClose);
            }
        }

        /// <summary>
        /// Compares list and library by exact FullPath and Path strings to build two sets: paths to
        /// add (in the list but not the library) and paths to remove (in the library but not the
        /// list). For example, list {A, B} and library {B, C} give AddPath {A} and RemovePath {C}.
        /// The read-only library is released before any change, and each add or remove reopens it
        /// writable.
        /// </summary>
        private void SetShareFolder(IKnownFolder type, ObservableCollection<ShareFolderItem> list)
        {           
            shellLibrary = ShellLibrary.Load(type, true);

            List<string> AddPath = new List<string>();
            List<string> RemovePath = new List<string>();

            // Reset to true after every outer item, so one match affects only that item's
            // decision.
            bool AddChk = true;

            foreach (ShareFolderItem item in list)
            {
                foreach (ShellFileSystemFolder fItem in shellLibrary)
                {
                    if (item.FullPath == fItem.Path)
                    {
                        AddChk = false;
                    }
                }

                if (AddChk)
                {
                    try
                    {
                        AddPath.Add(item.FullPath);
                    }
                    catch
                    {
                    }
                }

                AddChk = true;
            }

            AddChk = true;
            
            // Second pass in the other direction: library folders with no matching list entry are
            // collected for removal.
            foreach (ShellFileSystemFolder fItem in shellLibrary)
            {
                foreach (ShareFolderItem item in list)
                {
                    if (item.FullPath == fItem.Path)
                    {
                        AddChk = false;
                    }
                }

                if (AddChk)
                {
                    try
                    {
                        RemovePath.Add(fItem.Path);
                    }
                    catch
                    {
                    }
                }

                AddChk = true;
            }
            
            shellLibrary.Dispose();
            shellLibrary.Close();
            
            // Adds run before removals, each reloading the library, so a failed add does not
            // prevent the removals.
            foreach (string path in AddPath)
            {
                AddFolderToLibrary(path, type);
            }

            foreach (string path in RemovePath)
            {
                RemoveFolderToLibrary(path, type);
            }
        }

        /// <summary>
        /// Opens the library writable (false), removes one path and releases the library in
        /// finally. A failed removal is swallowed, and the remaining paths are still processed.
        /// </summary>
        private void RemoveFolderToLibrary(string path, IKnownFolder type)
        {
            shellLibrary = ShellLibrary.Load(type, false);

            try
            {
                shellLibrary.Remove(path);
            }
            catch
            {
            }
            finally
            {
                shellLibrary.Dispose();
                shellLibrary.Close();
            }
        }

        /// <summary>
        /// Opens the library writable, adds one path and releases it in finally; a failed add, such
        /// as for a folder that no longer exists, is swallowed.
        /// </summary>
        private void AddFolderToLibrary(string path, IKnownFolder type)
        {
            shellLibrary = ShellLibrary.Load(type, false);

            try
            {
                shellLibrary.Add(path);
            }
            catch
            {
            }
            finally
            {
                shellLibrary.Dispose();
                shellLibrary.Close();
            }
        }

        /// <summary>
        /// Thread-pool worker that sends one renderer's edited flag to the device by MAC through
        /// SharingService and then stores the item in RendererListManager. Any exception, including
        /// one from a state object that is not a RendererItem, is swallowed and skips the store.
        /// </summary>
        private void SetShareService(object o)
        {
            try
            {
                RendererItem item = o as RendererItem;

                SharingService SS = new SharingService();
                SS.SharingToDevice(item.MacAddress, item.SharingStatus);

                RendererListManager.Instance.UpdataRendererItem(item);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Resolves the local host, since Dns.GetHostEntry with an empty name means this computer,
        /// and returns the MAC for its first listed address through Helper.GetMacAddress. Any
        /// failure, including an empty address list, returns "".
        /// </summary>
        public string Get_UsingMACAddress()
        {
            string macAddresses = "";
            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry("");
                string[] addresses = new string[hostEntry.AddressList.Length];
                for (int i = 0; i < hostEntry.AddressList.Length; i++)
                    addresses[i] = hostEntry.AddressList[i].ToString();
                // Only the first address is used, in whatever order the resolver returns them.
                macAddresses = Helper.GetMacAddress(IPAddress.Parse(addresses.GetValue(0).ToString()).ToString());
            }
            catch (Exception)
            {
            }

            return macAddresses;
        }
    }
}
