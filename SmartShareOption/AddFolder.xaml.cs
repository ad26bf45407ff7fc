/*
 * Shows a tree of folders, with a Desktop node, three media-library nodes and one node per usable
 * logical drive, in which folders are marked with range ALL or SINGLE; the marks are handed back
 * through the caller's own FolderData list. The constructor seeds the path lists from the incoming
 * folders. GetLoadDirectory builds the tree and replays those folders as marks. Later clicks run
 * through TreeViewItemsCheckedChaged, which updates ancestors and descendants and mirrors the
 * change to the other copy of the same folder. AddFolderList and SingleSelectedItemList hold the
 * marked paths, and btnAdd_Click normalizes them with AddFolderSort and merges them into
 * RetFolderList.
 */
using DMCStack.Common;
using libDragType;
using Microsoft.WindowsAPICodePack.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Resources;
using SmartShareOption.ViewUtils;

namespace SmartShareOption
{
    /// <summary>
    /// AddFolder.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AddFolder : Window
    {
        /// <summary>
        /// 폴더 추가 폴더 창 결과 값
        /// True : Add
        /// False : Cancel
        /// </summary>
        public bool WindowResult { get; set; }

        /// <summary>
        /// Pack URI prefix for resources compiled into the application; CreateImage appends a
        /// relative image path to it, e.g. "Images/Option/ddrive.png".
        /// </summary>
        private string iconPath = @"pack://application:,,,/";

        /// <summary>
        /// Tree items currently counted as fully checked, kept in step with AddFolderList by
        /// ChangeSelectedFolder; an item is added only when its path is not yet in AddFolderList.
        /// </summary>
        List<TreeViewWithCheckedBox> AddFolders = new List<TreeViewWithCheckedBox>();
        /// <summary>
        /// Starts as the very list object passed to the constructor, so entries that btnAdd_Click
        /// adds or changes are visible to the caller through its own reference.
        /// </summary>
        public List<FolderData> RetFolderList = new List<FolderData>();
        /// <summary>
        /// Paths marked ALL. The constructor seeds it, ChangeSelectedFolder and item_SelectedItem
        /// edit it, and AddFolderSort appends a trailing backslash to its entries in place.
        /// </summary>
        public List<string> AddFolderList = new List<string>();
        public List<FolderData> AddFolderList2 = new List<FolderData>();
        /// <summary>
        /// Paths marked SINGLE, seeded from incoming folders with that range and extended by
        /// item_SelectedItem and ParentItemUnCheckedFolder; AddFolderSort also edits its entries in
        /// place.
        /// </summary>
        public List<string> SingleSelectedItemList = new List<string>();

        /// <summary>
        /// The incoming list again; GetLoadDirectory replays every entry in it as a mark once the
        /// tree exists.
        /// </summary>
        private List<FolderData> defaultFolderList = new List<FolderData>();

        private Dictionary<TreeViewWithCheckedBox, string> selectedItems = new Dictionary<TreeViewWithCheckedBox, string>();

        /// <summary>
        /// Takes the folders already chosen; the list and its FolderData objects are modified here
        /// and later, not copied.
        /// </summary>
        public AddFolder(List<FolderData> folderPath)
        {
            InitializeComponent();

            defaultFolderList = folderPath;
            RetFolderList = folderPath;
            foreach (FolderData data in defaultFolderList)
            {
                // A path with no backslash gets one so it matches the drive headers produced by
                // GetLogicalDrives; e.g. "D:" splits into one part and becomes "D:\". This edits
                // the caller's FolderData in place.
                if (data.Path.Split('\\').Length == 1)
                {
                    data.Path += "\\";
                }
                // ALL paths go to AddFolderList and SINGLE paths to SingleSelectedItemList; any
                // other Range is kept in neither list but is still replayed by GetLoadDirectory.
                if (data.Range == RangeState.ALL)
                    AddFolderList.Add(data.Path);
                if (data.Range == RangeState.SINGLE)
                    SingleSelectedItemList.Add(data.Path);
            }

            // The language dictionary must be merged before GetLoadDirectory, because the Desktop
            // and library headers and every header comparison read Resources["str_..."]; without
            // it those lookups would give null.
            ResourceDictionary targetdictionary = new ResourceDictionary();
            targetdictionary.Source = OptionInfo.SetLanguageDictionary();
            this.Resources.MergedDictionaries.Add(targetdictionary);
            
            // Stays false unless btnAdd_Click runs, so closing by Cancel, Close or the window
            // frame reports no change.
            WindowResult = false;
            // Normal mode shows Add and Cancel; if building the tree throws, the partial tree is
            // cleared and only Close and the result message remain.
            try
            {
                GetLoadDirectory();
                btnAdd.Visibility = Visibility.Visible;
                btnCancel.Visibility = Visibility.Visible;
                btnClose.Visibility = Visibility.Hidden;
                tbResultMsg.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {
                tvMyComputer.Items.Clear();
                btnAdd.Visibility = Visibility.Hidden;
                btnCancel.Visibility = Visibility.Hidden;
                btnClose.Visibility = Visibility.Visible;
                tbResultMsg.Visibility = Visibility.Visible;
            }

            // Lets the user drag the window by moveGrid; DragMove throws when the left button is
            // no longer down, and that exception is swallowed.
            moveGrid.MouseLeftButtonDown += delegate(object s, MouseButtonEventArgs e)
            {
                try
                {
                    DragMove();
                    e.Handled = true;
                }
                catch
                {

                }
            };
            // Any maximize is undone at once, keeping the window at its normal size.
            StateChanged += delegate
            {
                if (WindowState == System.Windows.WindowState.Maximized)
                {
                    WindowState = System.Windows.WindowState.Normal;
                }
            };
        }

        /// <summary>
        /// Builds the whole tree in a fixed order: Desktop and the three library roots from
        /// SetDefaultFolder first, then one root per usable logical drive, then the incoming
        /// folders are replayed as marks. Items are only added, so a second call would add a second
        /// set of roots.
        /// </summary>
        public void GetLoadDirectory()
        {
            SetDefaultFolder();

            // Each root from GetLogicalDrives ends with a backslash, e.g. "C:\", the form that
            // DefaultTreeViewItemCheck and GetDesktopItem match against.
            foreach (string drive in Directory.GetLogicalDrives())
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(drive);
                    // The attribute flags are turned into text and split on commas; a drive whose
                    // text has a "-1" part is left out, and any exception while probing a drive
                    // skips just that drive.
                    string[] attributeStr = di.Attributes.ToString().Split(',');
                    bool isUse = true;
                    foreach (string str in attributeStr)
                    {
                        if (str.Trim() == "-1")
                        {
                            isUse = false;
                            break;
                        }
                    }
                    if (isUse)
                    {
                        TreeViewWithCheckedBox item = new TreeViewWithCheckedBox()
                        {
                            HeaderText = drive,
                            FullPath = drive,
                            SubName = GetDrivceName(drive)
                        };
                        // Drive roots can be expanded but their own checkbox is disabled, so a
                        // whole drive is not checked by clicking it.
                        item.CheckBoxEnabled = false;
                        if (GetDrivceType(drive) != DriveType.CDRom)
                        {
                            item.Icon = CreateImage("Images/Option/ddrive.png");
                        }
                        else
                        {
                            item.Icon = CreateImage("Images/Option/cdrive.png");
                        }
                        // Expanding loads the children on first use, with a wait cursor during the
                        // directory scan.
                        item.Expanded += delegate(object s, RoutedEventArgs e)
                        {
                            Mouse.SetCursor(Cursors.Wait);
                            OnItemExpanded(s);
                            Mouse.SetCursor(Cursors.Arrow);
                        };

                        item.IsCheckChanged += delegate(TreeViewWithCheckedBox e)
                        {
                            ChangeSelectedFolder(item);
                        };
                        item.Click += item_Click;
                        item.SelectedItem += item_SelectedItem;
                        // Any WPF selection is cancelled at once; marking is shown through
                        // Background and Foreground brushes instead, set in ChangeSelectedState2
                        // and item_SelectedItem.
                        item.Selected += delegate(object s, RoutedEventArgs e)
                        {
                            item.IsSelected = false;
                        };
                        // A child with an empty HeaderText is a placeholder that makes the node
                        // show an expander; OnSubDirectories recognises a lone empty-header child
                        // and replaces it with the real subfolders.
                        TreeViewWithCheckedBox drivceItem = new TreeViewWithCheckedBox();
                        item.Items.Add(drivceItem);
                        tvMyComputer.Items.Add(item);
                        // Loads the first level of the drive at once, so a folder one level down
                        // can be found by GetSubItem without expanding; deeper levels keep their
                        // own placeholders.
                        OnSubDirectories(item);
                        tvMyComputer.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(MyTreeView_SelectedItemChanged);
                        tvMyComputer.Focusable = true;
                    }
                }
                catch
                {
                }
            }
            // Each incoming folder is marked in both places it can appear: the drive tree through
            // DefaultTreeViewItemCheck and the library and Desktop sections through
            // DefaultFolderTreeViewCheck.
            foreach (FolderData folder in defaultFolderList)
            {
                DefaultTreeViewItemCheck(folder, true);
                DefaultFolderTreeViewCheck(folder, true);
            }
        }

        /// <summary>
        /// Applies a folder's mark to its copies outside the drive tree: first under the three
        /// library roots, then under the Desktop root. Each search loads children on the way down,
        /// and a missing name on the way ends the whole method.
        /// </summary>
        private void DefaultFolderTreeViewCheck(FolderData folder, bool state)
        {
            foreach (TreeViewWithCheckedBox item in tvMyComputer.Items)
            {
                // Only the library roots are scanned here; their direct children are the library
                // folders, compared with folder.Path in three ways: equal, ancestor or descendant.
                if (item.HeaderText == Resources["str_VideoLibrary"] as string || item.HeaderText == Resources["str_PhotoLibrary"] as string || item.HeaderText == Resources["str_MusicLibrary"] as string)
                {
                    foreach (TreeViewWithCheckedBox subItem in item.Items)
                    {
                        // Exact match: the library folder itself gets the ALL or SINGLE mark, and
                        // the search in this library stops.
                        if (subItem.FullPath == folder.Path)
                        {
                            if (folder.Range == RangeState.ALL)
                            {
                                subItem.IsChecked = state;
                                TreeViewItemsCheckedChaged(subItem);
                            }
                            else if (folder.Range == RangeState.SINGLE)
                            {
                                subItem.IsSingleSelected = state;
                                TreeViewItemsCheckedChaged(subItem);
                            }
                            break;
                        }
                        else if ((subItem.FullPath + "\\").Contains(folder.Path + "\\") && folder.Range == RangeState.ALL)
                        {
                            // folder.Path is an ancestor of this library folder and is marked ALL,
                            // so the library folder is covered and gets checked; e.g. folder
                            // "C:\Users\Me" and library folder "C:\Users\Me\Videos" give
                            // "C:\Users\Me\Videos\" containing "C:\Users\Me\". The added
                            // backslashes keep "C:\Me" from matching "C:\Media".
                            subItem.IsChecked = state;
                            TreeViewItemsCheckedChaged(subItem);
                            break;
                        }
                        else if ((folder.Path + "\\").Contains(subItem.FullPath + "\\") && folder.Range == RangeState.ALL)
                        {
                            // folder.Path lies inside this library folder; the part after it is
                            // split into names, e.g. library folder "D:\Clips" and folder
                            // "D:\Clips\Trips\Beach" give ["Trips", "Beach"].
                            string[] folderPath = folder.Path.Substring((subItem.FullPath + "\\").Length, folder.Path.Length - (subItem.FullPath + "\\").Length).Split('\\');
                            TreeViewWithCheckedBox parentSubItem = subItem;
                            for (int i = 0; i < folderPath.Length; i++)
                            {
                                OnSubDirectories(subItem);
                                TreeViewWithCheckedBox folderSubItem = this.GetSubItem(parentSubItem, folderPath[i]);
                                if (folderSubItem != null)
                                {
                                    parentSubItem = folderSubItem;
                                    // The found node's children are loaded before the next name is
                                    // looked up in it; OnSubDirectories does nothing on a node
                                    // that is already loaded, so the repeated calls are cheap.
                                    OnSubDirectories(parentSubItem);
                                    // Only the node reached by the last name gets the mark; the
                                    // nodes in between are just walked through.
                                    if (i == folderPath.Length - 1 && parentSubItem.HeaderText == folderPath[folderPath.Length - 1] && folder.Range == RangeState.ALL)
                                    {
                                        folderSubItem.IsChecked = state;
                                        TreeViewItemsCheckedChaged(folderSubItem);
                                    }
                                    else if (i == folderPath.Length - 1 && parentSubItem.HeaderText == folderPath[folderPath.Length - 1] && folder.Range == RangeState.SINGLE)
                                    {
                                        folderSubItem.IsSingleSelected = state;
                            folderSubItem.Background = Brushes.LightBlue;
                            folderSubItem.Foreground = Brushes.Black;
                                        TreeViewItemsCheckedChaged(folderSubItem);
                                    }
                                }
                                else
                                {
                                    // A name not in the tree, such as a hidden, system or removed
                                    // folder, ends the whole method, including the Desktop part
                                    // below.
                                    return;
                                }
                            }
                            break;
                        }
                    }
                }
            }

            // The Desktop part only applies to folders strictly below the Desktop directory, since
            // the test needs the Desktop path followed by a backslash.
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            if (!folder.Path.Contains(desktopPath + "\\"))
                return;
            // Strips the Desktop prefix, e.g. Desktop "C:\Users\Me\Desktop" and folder
            // "C:\Users\Me\Desktop\Proj\Docs" give "Proj\Docs" and the names ["Proj", "Docs"].
            string path = folder.Path.Substring((desktopPath + "\\").Length, folder.Path.Length - (desktopPath + "\\").Length);
            string[] pathArray = path.Split('\\');
            int idx = 0;
            foreach (TreeViewWithCheckedBox item in tvMyComputer.Items)
            {
                if (item.HeaderText == Resources["str_Desktop"] as string)
                {
                    foreach (TreeViewWithCheckedBox subItem in item.Items)
                    {
                        // Finds the Desktop child named by the first name; the walk then starts at
                        // that child, and for i = 0 GetSubItem returns the child itself because
                        // its header equals that name.
                        if (subItem.HeaderText == pathArray[idx])
                        {
                            TreeViewWithCheckedBox parentItem = subItem;
                            for (int i = 0; i < pathArray.Length; i++)
                            {
                                OnSubDirectories(subItem);
                                TreeViewWithCheckedBox pathSubItem = this.GetSubItem(parentItem, pathArray[i]);
                                if (pathSubItem != null)
                                {
                                    parentItem = pathSubItem;
                                    OnSubDirectories(parentItem);
                                    if (i == pathArray.Length - 1 && parentItem.HeaderText == pathArray[pathArray.Length - 1] && folder.Range == RangeState.ALL)
                                    {
                                        // This part sets the mark to true instead of to state, so
                                        // it adds marks but does not remove them.
                                        pathSubItem.IsChecked = true;
                                        TreeViewItemsCheckedChaged(pathSubItem);
                                    }
                                    else if (i == pathArray.Length - 1 && parentItem.HeaderText == pathArray[pathArray.Length - 1] && folder.Range == RangeState.SINGLE)
                                    {
                                        pathSubItem.IsSingleSelected = true;
                            pathSubItem.Background = Brushes.LightBlue;
                            pathSubItem.Foreground = Brushes.Black;
                                        TreeViewItemsCheckedChaged(pathSubItem);
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True for any path that contains the Desktop path plus a backslash, whether the node sits
        /// under the Desktop root or under a drive; the Desktop directory itself gives false.
        /// </summary>
        private bool IsDesktopFolder(TreeViewWithCheckedBox item)
        {
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            if (item.FullPath.Contains(desktopPath + "\\"))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Climbs the logical Parent chain and is true if the item or an ancestor is the Desktop
        /// root, which tells the Desktop-section copy of a folder from its drive-tree copy.
        /// </summary>
        private bool IsDefaultDesktopFolder(TreeViewWithCheckedBox item)
        {
            if (item.HeaderText == Resources["str_Desktop"] as string)
                return true;
            else if (item.Parent != null && item.Parent is TreeViewWithCheckedBox)
            {
                return IsDefaultDesktopFolder(item.Parent as TreeViewWithCheckedBox);
            }
            else
                return false;
        }

        /// <summary>
        /// Adds the Desktop root and the Video, Photo and Music roots in that order, each with the
        /// same handlers as a drive root and with its first level loaded at once. The library roots
        /// then get library folders from WMPLibFolder as children, or fixed paths on the two named
        /// older systems.
        /// </summary>
        private void SetDefaultFolder()
        {
            string desktopFullPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            // The Desktop root's FullPath is the real Desktop directory, so its children come
            // straight from disk.
            TreeViewWithCheckedBox desktopItem = new TreeViewWithCheckedBox() { HeaderText = Resources["str_Desktop"] as string, FullPath = desktopFullPath, SubName = ""};
            desktopItem.Icon = CreateImage("Images/share_list_computer.png");
            desktopItem.Expanded += delegate(object s, RoutedEventArgs e)
            {
                Mouse.SetCursor(Cursors.Wait);
                OnItemExpanded(s);
                Mouse.SetCursor(Cursors.Arrow);
            };
            desktopItem.IsCheckChanged += delegate(TreeViewWithCheckedBox e)
            {
                ChangeSelectedFolder(desktopItem);
            };
            desktopItem.Click += item_Click;
            desktopItem.SelectedItem += item_SelectedItem;
            desktopItem.Selected += delegate(object s, RoutedEventArgs e)
            {
                desktopItem.IsSelected = false;
            };
            TreeViewWithCheckedBox desktopMyComputerItem = new TreeViewWithCheckedBox();
            desktopItem.Items.Add(desktopMyComputerItem);
            tvMyComputer.Items.Add(desktopItem);
            OnSubDirectories(desktopItem);

            // The library root's FullPath comes from GetDefaultOSFolder; outside the two named
            // systems it is the localized library name rather than a directory, and btnAdd_Click
            // later expands that name into the library folders.
            TreeViewWithCheckedBox videoItem = new TreeViewWithCheckedBox() { HeaderText = Resources["str_VideoLibrary"] as string, FullPath = GetDefaultOSFolder(TreeViewType.Video), SubName = "" };
            videoItem.Icon = CreateImage("Images/share_list_folder_video.png");
            videoItem.Expanded += delegate(object s, RoutedEventArgs e)
            {
                Mouse.SetCursor(Cursors.Wait);
                OnItemExpanded(s);
                Mouse.SetCursor(Cursors.Arrow);
            };
            videoItem.IsCheckChanged += delegate(TreeViewWithCheckedBox e)
            {
                ChangeSelectedFolder(videoItem);
            };
            videoItem.Click += item_Click;
            videoItem.SelectedItem += item_SelectedItem;
            videoItem.Selected += delegate(object s, RoutedEventArgs e)
            {
                videoItem.IsSelected = false;
            };
            TreeViewWithCheckedBox videoDefaultItem = new TreeViewWithCheckedBox();
            videoItem.Items.Add(videoDefaultItem);
            tvMyComputer.Items.Add(videoItem);
            OnSubDirectories(videoItem);

            TreeViewWithCheckedBox photoItem = new TreeViewWithCheckedBox() { HeaderText = Resources["str_PhotoLibrary"] as string, FullPath = GetDefaultOSFolder(TreeViewType.Photo), SubName = "" };
            photoItem.Icon = CreateImage("Images/share_list_folder_picture.png");
            photoItem.Expanded += delegate(object s, RoutedEventArgs e)
            {
                Mouse.SetCursor(Cursors.Wait);
                OnItemExpanded(s);
                Mouse.SetCursor(Cursors.Arrow);
            };
            photoItem.IsCheckChanged += delegate(TreeViewWithCheckedBox e)
            {
                ChangeSelectedFolder(photoItem);
            };
            photoItem.Click += item_Click;
            photoItem.SelectedItem += item_SelectedItem;
            photoItem.Selected += delegate(object s, RoutedEventArgs e)
            {
                photoItem.IsSelected = false;
            };
            TreeViewWithCheckedBox photoDefaultItem = new TreeViewWithCheckedBox();
            photoItem.Items.Add(photoDefaultItem);
            tvMyComputer.Items.Add(photoItem);
            OnSubDirectories(photoItem);

            TreeViewWithCheckedBox musicItem = new TreeViewWithCheckedBox() { HeaderText = Resources["str_MusicLibrary"] as string, FullPath = GetDefaultOSFolder(TreeViewType.Music), SubName = "" };
            musicItem.Icon = CreateImage("Images/share_list_folder_music.png");
            musicItem.Expanded += delegate(object s, RoutedEventArgs e)
            {
                Mouse.SetCursor(Cursors.Wait);
                OnItemExpanded(s);
                Mouse.SetCursor(Cursors.Arrow);
            };
            musicItem.IsCheckChanged += delegate(TreeViewWithCheckedBox e)
            {
                ChangeSelectedFolder(musicItem);
            };
            musicItem.Click += item_Click;
            musicItem.SelectedItem += item_SelectedItem;
            musicItem.Selected += delegate(object s, RoutedEventArgs e)
            {
                musicItem.IsSelected = false;
            };
            TreeViewWithCheckedBox musicDefaultItem = new TreeViewWithCheckedBox();
            musicItem.Items.Add(musicDefaultItem);
            tvMyComputer.Items.Add(musicItem);
            OnSubDirectories(musicItem);

            // On these systems the three roots get Documents and Settings paths after their first
            // level was already loaded from GetDefaultOSFolder's path, and no library folders are
            // added as children.
            if (SmartShareInfo.OsVersion.Contains("XP") || SmartShareInfo.OsVersion.Contains("VS"))
            {
                // The system drive is taken as the first two characters of the Program Files path,
                // e.g. "C:\Program Files" gives "C:".
                string drv = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Substring(0, 2);
                videoItem.FullPath = string.Format(@"{0}\Documents and Settings\{1}\My Documents\My Videos", drv, SmartShareInfo.UserName);
                photoItem.FullPath = string.Format(@"{0}\Documents and Settings\{1}\My Documents\My Pictures", drv, SmartShareInfo.UserName);
                musicItem.FullPath = string.Format(@"{0}\Documents and Settings\{1}\My Documents\My Music", drv, SmartShareInfo.UserName);
            }
            else
            {
                // Each video library folder becomes a child of the Video root, headed by its last
                // path segment, e.g. "D:\Media\Clips" gives "Clips"; the photo and music loops
                // below do the same for their roots.
                foreach (FolderData data in WMPLibFolder.Instance.GetVideoShareFolder())
                {
                    string[] strArr = data.Path.Split('\\');
                    TreeViewWithCheckedBox item = new TreeViewWithCheckedBox() { HeaderText = strArr[strArr.Length - 1], FullPath = data.Path, SubName = "" };
                    item.Icon = CreateImage("Images/Option/share_list_folder.png");
                    item.Expanded += delegate(object s, RoutedEventArgs e)
                    {
                        Mouse.SetCursor(Cursors.Wait);
                        OnItemExpanded(s);
                        Mouse.SetCursor(Cursors.Arrow);
                    };
                    item.IsCheckChanged += delegate(TreeViewWithCheckedBox e)
                    {
                        ChangeSelectedFolder(item);
                    };
                    item.Click += item_Click;
                    item.SelectedItem += item_SelectedItem;
                    item.Selected += delegate(object s, RoutedEventArgs e)
                    {
                        item.IsSelected = false;
                    };
                    // A placeholder is added only when the folder has a visible subfolder, and
                    // OnSubDirectories then loads the first level at once, replacing it.
                    if (IsSubDirectories(item))
                    {
                        TreeViewWithCheckedBox childItem = new TreeViewWithCheckedBox();
                        item.Items.Add(childItem);
                    }
                    OnSubDirectories(item);
                    videoItem.Items.Add(item);
                }

                foreach (FolderData data in WMPLibFolder.Instance.GetPhotoShareFolder())
                {
                    string[] strArr = data.Path.Split('\\');
                    TreeViewWithCheckedBox item = new TreeViewWithCheckedBox() { HeaderText = strArr[strArr.Length - 1], FullPath = data.Path, SubName = "" };
                    item.Icon = CreateImage("Images/Option/share_list_folder.png");
                    item.Expanded += delegate(object s, RoutedEventArgs e)
                    {
                        Mouse.SetCursor(Cursors.Wait);
                        OnItemExpanded(s);
                        Mouse.SetCursor(Cursors.Arrow);
                    };
                    item.IsCheckChanged += delegate(TreeViewWithCheckedBox e)
                    {
                        ChangeSelectedFolder(item);
                    };
                    item.Click += item_Click;
                    item.SelectedItem += item_SelectedItem;
                    item.Selected += delegate(object s, RoutedEventArgs e)
                    {
                        item.IsSelected = false;
                    };
                    if (IsSubDirectories(item))
                    {
                        TreeViewWithCheckedBox childItem = new TreeViewWithCheckedBox();
                        item.Items.Add(childItem);
                    }
                    OnSubDirectories(item);
                    photoItem.Items.Add(item);
                }

                foreach (FolderData data in WMPLibFolder.Instance.GetMusicShareFolder())
                {
                    string[] strArr = data.Path.Split('\\');
                    TreeViewWithCheckedBox item = new TreeViewWithCheckedBox() { HeaderText = strArr[strArr.Length - 1], FullPath = data.Path, SubName = "" };
                    item.Icon = CreateImage("Images/Option/share_list_folder.png");
                    item.Expanded += delegate(object s, RoutedEventArgs e)
                    {
                        Mouse.SetCursor(Cursors.Wait);
                        OnItemExpanded(s);
                        Mouse.SetCursor(Cursors.Arrow);
                    };
                    item.IsCheckChanged += delegate(TreeViewWithCheckedBox e)
                    {
                        ChangeSelectedFolder(item);
                    };
                    item.Click += item_Click;
                    item.SelectedItem += item_SelectedItem;
                    item.Selected += delegate(object s, RoutedEventArgs e)
                    {
                        item.IsSelected = false;
                    };
                    if (IsSubDirectories(item))
                    {
                        TreeViewWithCheckedBox childItem = new TreeViewWithCheckedBox();
                        item.Items.Add(childItem);
                    }
                    OnSubDirectories(item);
                    musicItem.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Gives the path a library root stands for: Video, Photo and any other type map to the
        /// videos, pictures and music folders, with the first two characters of the Program Files
        /// path as drive and SmartShareInfo.UserName as user name.
        /// </summary>
        private string GetDefaultOSFolder(TreeViewType type)
        {
            string drv = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Substring(0, 2);
            // The "XP" test runs first, so an OsVersion containing both strings takes the
            // Documents and Settings form.
            if (SmartShareInfo.OsVersion.Contains("XP"))
            {
                if (type == TreeViewType.Video)
                {
                    return string.Format(@"{0}\Documents and Settings\{1}\My Documents\My Videos", drv, SmartShareInfo.UserName);
                }
                else if (type == TreeViewType.Photo)
                {
                    return string.Format(@"{0}\Documents and Settings\{1}\My Documents\My Pictures", drv, SmartShareInfo.UserName);
                }
                else
                {
                    return string.Format(@"{0}\Documents and Settings\{1}\My Documents\My Music", drv, SmartShareInfo.UserName);
                }
            }
            else if (SmartShareInfo.OsVersion.Contains("VS"))
            {
                if (type == TreeViewType.Video)
                {
                    return string.Format(@"{0}\Users\{1}\Videos", drv, SmartShareInfo.UserName);
                }
                else if (type == TreeViewType.Photo)
                {
                    return string.Format(@"{0}\Users\{1}\Pictures", drv, SmartShareInfo.UserName);
                }
                else
                {
                    return string.Format(@"{0}\Users\{1}\Music", drv, SmartShareInfo.UserName);
                }
            }
            else
            {
                // On other systems the localized library name itself is returned, so the root's
                // FullPath equals its HeaderText and btnAdd_Click can recognise it by that string.
                if (type == TreeViewType.Video)
                {
                    return Resources["str_VideoLibrary"] as string;
                }
                else if (type == TreeViewType.Photo)
                {
                    return Resources["str_PhotoLibrary"] as string;
                }
                else
                {
                    return Resources["str_MusicLibrary"] as string;
                }
            }
        }

        /// <summary>
        /// Returns the volume label in brackets for the drive whose name equals the given root,
        /// e.g. "[Data]", and "" when nothing matches or the label is empty. VolumeLabel throws for
        /// a drive that is not ready, which makes GetLoadDirectory skip that drive.
        /// </summary>
        private string GetDrivceName(string paht)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.Name == paht)
                {
                    if (drive.VolumeLabel != "")
                    {
                        return string.Format("[{0}]", drive.VolumeLabel);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Looks up the drive by its root name, e.g. "E:\", and returns DriveType.Unknown when none
        /// matches; used only to choose the CD-ROM icon.
        /// </summary>
        private DriveType GetDrivceType(string paht)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.Name == paht)
                {
                    return drive.DriveType;
                }
            }
            return DriveType.Unknown;
        }

        /// <summary>
        /// Handles a checkbox click: re-applies the item's own check state, propagates it through
        /// the tree, and for folders below the Desktop keeps the Desktop-section copy and the
        /// drive-tree copy in agreement.
        /// </summary>
        private void item_Click(TreeViewWithCheckedBox item)
        {
            // The state is read first so the deselect pass over selectedItems cannot change what
            // gets re-applied to this item.
            bool state = item.IsChecked;
            // 트리뷰에서 선택된 폴더, 파일의 값을 초기화 시킴
            List<TreeViewWithCheckedBox> list = new List<TreeViewWithCheckedBox>();
            foreach (TreeViewWithCheckedBox key in selectedItems.Keys)
            {
                list.Add(key);
            }
            foreach (TreeViewWithCheckedBox key in list)
            {
                Deselect(key);
            }
            // 체크 & 체크 상태 변경 이벤트 발생
            item.IsChecked = state;
            TreeViewItemsCheckedChaged(item);

            // Folders below the Desktop exist twice in the tree, so a change on one copy is sent
            // to the other; which helper is used depends on the copy that was clicked.
            if (IsDesktopFolder(item))
            {
                if (IsDefaultDesktopFolder(item))
                {
                    // ALL when the checkbox is fully checked, SINGLE otherwise; when checked, the
                    // Desktop-section copy's mark is pushed into the drive tree.
                    FolderData _folder = new FolderData()
                    {
                        Flag = AddFlag.Normal,
                        Path = item.FullPath,
                        Range = item.State == CheckBoxStateEnum.Checked ? RangeState.ALL : RangeState.SINGLE
                    };
                    if (item.IsChecked)
                    {
                        DefaultTreeViewItemCheck(_folder, true);
                    }
                    else
                    {
                        // On uncheck, the drive-tree copy is found and, if its state differs, set
                        // and clicked through this same method; that nested call finds the two
                        // states already equal and stops there.
                        TreeViewWithCheckedBox deskTopItem = GetDesktopItem(item);
                        if (deskTopItem != null && deskTopItem.IsChecked != item.IsChecked)
                        {
                            deskTopItem.IsChecked = item.IsChecked;
                            item_Click(deskTopItem);
                        }
                    }
                }
                else
                {
                    // A drive-tree copy below the Desktop: when checked,
                    // DefaultFolderTreeViewCheck marks its Desktop-section copy.
                    FolderData _folder = new FolderData()
                    {
                        Flag = AddFlag.Normal,
                        Path = item.FullPath,
                        Range = item.State == CheckBoxStateEnum.Checked ? RangeState.ALL : RangeState.SINGLE
                    };

                    if (item.IsChecked)
                    {
                        DefaultFolderTreeViewCheck(_folder, true);
                    }
                    else
                    {
                        // GetDesktopItem returns the Desktop-section copy here, which receives the
                        // same uncheck through a nested call.
                        TreeViewWithCheckedBox deskTopItem = GetDesktopItem(item);
                        if (deskTopItem != null && deskTopItem.IsChecked != item.IsChecked)
                        {
                            deskTopItem.IsChecked = item.IsChecked;
                            item_Click(deskTopItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the other copy of a folder below the Desktop: for a Desktop-section item its
        /// drive-tree node, for a drive-tree item its Desktop-section node. Returns null when the
        /// folder is not below the Desktop or a name on the way is missing.
        /// </summary>
        private TreeViewWithCheckedBox GetDesktopItem(TreeViewWithCheckedBox folder)
        {
            if (IsDesktopFolder(folder))
            {
                if (IsDefaultDesktopFolder(folder))
                {
                    string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

                    // The full path is split, e.g. "C:\Users\Me\Desktop\Proj" gives ["C:",
                    // "Users", "Me", "Desktop", "Proj"]; the first part plus a backslash matches
                    // the drive root header "C:\", and the walk continues from index 1.
                    string[] pathArr = folder.FullPath.Split('\\');
                    int idx = 0;
                    foreach (TreeViewWithCheckedBox item in tvMyComputer.Items)
                    {
                        if (item.HeaderText == pathArr[idx] + "\\")
                        {
                            TreeViewWithCheckedBox parentItem = item;
                            // Each name is looked up one level below the last node found, loading
                            // children on the way; the node at the last name is returned.
                            for (int i = 1; i < pathArr.Length; i++)
                            {
                                OnSubDirectories(item);
                                TreeViewWithCheckedBox pathItem = this.GetSubItem(parentItem, pathArr[i]);
                                if (pathItem != null)
                                {
                                    parentItem = pathItem;
                                    OnSubDirectories(parentItem);
                                    if (i == pathArr.Length - 1 && parentItem.HeaderText == pathArr[pathArr.Length - 1])
                                    {
                                        return pathItem;
                                    }
                                }
                                else
                                {
                                    return null;
                                }
                            }
                            break;
                        }
                    }
                }
                else
                {
                    string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

                    // For a drive-tree copy only the part after the Desktop path is walked,
                    // starting under the Desktop root.
                    string path = folder.FullPath.Substring((desktopPath + "\\").Length, folder.FullPath.Length - (desktopPath + "\\").Length);

                    string[] pathArr = path.Split('\\');
                    int idx = 0;
                    foreach (TreeViewWithCheckedBox item in tvMyComputer.Items)
                    {
                        if (item.HeaderText == Resources["str_Desktop"] as string)
                        {
                            foreach (TreeViewWithCheckedBox subItem in item.Items)
                            {
                                // As in DefaultFolderTreeViewCheck, the walk starts at the
                                // matching Desktop child, and GetSubItem returns that child itself
                                // for index 0.
                                if (subItem.HeaderText == pathArr[idx])
                                {
                                    TreeViewWithCheckedBox parentItem = subItem;
                                    for (int i = 0; i < pathArr.Length; i++)
                                    {
                                        OnSubDirectories(subItem);
                                        TreeViewWithCheckedBox pathItem = this.GetSubItem(parentItem, pathArr[i]);
                                        if (pathItem != null)
                                        {
                                            parentItem = pathItem;
                                            OnSubDirectories(parentItem);
                                            if (i == pathArr.Length - 1 && parentItem.HeaderText == pathArr[pathArr.Length - 1])
                                            {
                                                return pathItem;
                                            }
                                        }
                                        else
                                        {
                                            return null;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The central step after a mark changes: ancestors are updated, the other copy is synced
        /// through FolderSync, and then the item's IsChecked is pushed down. A SINGLE item has
        /// IsChecked false, so its children are unchecked.
        /// </summary>
        private void TreeViewItemsCheckedChaged(TreeViewWithCheckedBox item)
        {
            if (item.IsChecked || item.IsSingleSelected)
            {
                //체크상태가 아니면 상위 폴더를 내부폴더 체크상태로 변경 시킴.
                ParentItemCheckedFolder(item);
                // folder data에 등록함
                FolderSync(item, true);
            }
            else
            {
                // 상위 폴더의 체크를 비활성상태로 변경
                ParentItemUnCheckedFolder(item);
                // folder data에서 제거함
                FolderSync(item, false);
            }
            // Runs last and recurses through TreeViewItemsCheckedChaged for every loaded
            // descendant; folders not yet loaded pick up the parent's IsChecked later in
            // OnSubDirectories.
            subItemCheckedChnage(item, item.IsChecked);
        }


        /// <summary>
        /// Only the left Ctrl key counts; while it is down, item_SelectedItem ignores the click.
        /// </summary>
        private bool CtrlPressed
        {
            get
            {
                return Keyboard.IsKeyDown(Key.LeftCtrl);
            }
        }

        /// <summary>
        /// Unchecks the item, updates the path lists and unchecks every loaded descendant, without
        /// updating ancestors.
        /// </summary>
        public void Deselect(TreeViewWithCheckedBox item)
        {
            item.IsChecked = false;
            ChangeSelectedFolder(item);
            subItemCheckedChnage(item, false);
        }

        /// <summary>
        /// For each loaded child: set the state, update lists and colours, then recurse through
        /// TreeViewItemsCheckedChaged, which also syncs the other copy and updates the parent.
        /// </summary>
        private void subItemCheckedChnage(TreeViewWithCheckedBox item, bool state)
        {
            foreach (TreeViewWithCheckedBox subItem in item.Items)
            {
                subItem.IsChecked = state;
                ChangeSelectedFolder(subItem);
                TreeViewItemsCheckedChaged(subItem);
            }
        }

        private void ChangeSelectedState(TreeViewWithCheckedBox item)
        {
        }

        /// <summary>
        /// Mirrors an item's change to its other copy: an item in a library or Desktop section is
        /// marked in the drive tree, a drive-tree item in the library and Desktop sections.
        /// DefaultTreeViewItemCheck acts on ALL and SINGLE only when the target's mark differs from
        /// the new state, which ends the back-and-forth between two copies.
        /// </summary>
        private void FolderSync(TreeViewWithCheckedBox item, bool addFlag)
        {
            FolderData selectedFolder = ChangedDataType(item, addFlag);
            // Nodes whose FullPath is null are ignored.
            if (selectedFolder.Path == null)
                return;

            // 01. item이 내부 폴더인지 최상위 폴더인지 확인함
            if (IsLibRootFolder(item))
            {
                // .... 최상위 폴더인 경우 그냥 추가함
                DefaultTreeViewItemCheck(selectedFolder, addFlag);
            }
            else
            {
                DefaultFolderTreeViewCheck(selectedFolder, addFlag);
            }
        }

        /// <summary>
        /// Climbs the logical Parent chain to the top-level node, whose Parent is the TreeView
        /// itself, and is true only when that node is the Desktop or a library root, false for
        /// every drive root.
        /// </summary>
        private bool IsLibRootFolder(TreeViewWithCheckedBox item)
        {
            TreeViewWithCheckedBox libFolder = item;
            while (true)
            {
                if (libFolder.Parent != null && libFolder.Parent is TreeViewWithCheckedBox)
                {
                    libFolder = libFolder.Parent as TreeViewWithCheckedBox;
                }
                else
                    break;
            }
            if (libFolder.HeaderText == Resources["str_VideoLibrary"] as string 
                || libFolder.HeaderText == Resources["str_PhotoLibrary"] as string 
                || libFolder.HeaderText == Resources["str_MusicLibrary"] as string
                || libFolder.HeaderText == Resources["str_Desktop"] as string)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds the FolderData for FolderSync; SINGLE wins over ALL if both flags are set, NONE
        /// means neither, and Flag records whether the change adds or removes.
        /// </summary>
        private FolderData ChangedDataType(TreeViewWithCheckedBox item, bool addFlag)
        {
            FolderData _data = new FolderData();
            _data.Path = item.FullPath;
            if (item.IsSingleSelected)
            {
                _data.Range = RangeState.SINGLE;
            }
            else if (item.IsChecked)
            {
                _data.Range = RangeState.ALL;
            }
            else
            {
                _data.Range = RangeState.NONE;
            }
            if (addFlag)
                _data.Flag = AddFlag.AddItem;
            else
                _data.Flag = AddFlag.DeleteItem;
            return _data;
        }

        /// <summary>
        /// Handles a plain click on the item (ignored while left Ctrl is down): an unmarked item is
        /// marked, ALL if every loaded child is checked and SINGLE otherwise, and a marked item is
        /// cleared. Ancestors are updated afterwards.
        /// </summary>
        private void item_SelectedItem(TreeViewWithCheckedBox item)
        {
            if (item == null)
                return;
            item.IsSelected = false;
            item.Focus();
            if (!CtrlPressed)
            {
                // Marking happens when the item is neither Checked nor SingleChecked, or shows
                // Checked while IsChecked is false; every other case goes to the clearing branch.
                if (!(item.State == CheckBoxStateEnum.Checked ||
                    item.State == CheckBoxStateEnum.SingleChecked) ||
                    (item.State == CheckBoxStateEnum.Checked && item.IsChecked == false))
                {
                    if (item.IsChecked || item.IsSingleSelected)
                    {
                        item.IsChecked = false;
                        AddFolderList.Remove(item.FullPath);
                    }
                    // Counts checked loaded children: with three children all checked the item
                    // becomes ALL, with two of three it becomes SINGLE, and with no children 0
                    // equals 0 and it becomes ALL.
                    int count = 0;
                    foreach (TreeViewWithCheckedBox child in item.Items)
                    {
                        if (child.IsChecked)
                            count++;
                    }
                    if (item.Items.Count == count)
                    {
                        item.IsSingleSelected = false;
                        item.IsChecked = true;
                        item.Background = Brushes.LightBlue;
                        item.Foreground = Brushes.Black;
                        AddFolderList.Add(item.FullPath);
                        ParentItemCheckedFolder(item);
                    }
                    else
                    {
                        item.IsChecked = false;
                        item.IsSingleSelected = true;
                        item.Background = Brushes.LightBlue;
                        item.Foreground = Brushes.Black;
                        SingleSelectedItemList.Add(item.FullPath);
                        ParentItemCheckedFolder(item);
                    }
                }
                else 
                {
                    // Clearing removes the path from both lists; the item still shows
                    // indeterminate if any loaded child is marked or indeterminate.
                    item.IsChecked = false;
                    item.IsSingleSelected = false;
                    item.Background = Brushes.White;
                    item.Foreground = Brushes.Black;
                    AddFolderList.Remove(item.FullPath);
                    SingleSelectedItemList.Remove(item.FullPath);
                    foreach (TreeViewWithCheckedBox child in item.Items)
                    {
                        if (child.IsChecked || child.IsSingleSelected || child.State == CheckBoxStateEnum.Indeterminated)
                        {
                            item.Indeterminated();
                            break;
                        }
                    }
                    // ParentItemUnCheckedFolder then reworks the ancestors' states and lists.
                    ParentItemUnCheckedFolder(item);
                }
            }
        }

        /// <summary>
        /// Cancels WPF selection so only the brush highlighting shows marked folders.
        /// </summary>
        private void MyTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewWithCheckedBox item = tvMyComputer.SelectedItem as TreeViewWithCheckedBox;
            if (item == null)
                return;
            item.IsSelected = false;
            item.Focus();
        }

        /// <summary>
        /// Finds the drive-tree node for data.Path and applies the mark. A root path such as "C:\"
        /// splits into ["C:", ""] and marks the drive root; other paths are walked name by name
        /// from the drive root. Any exception, including the one from a path with no backslash at
        /// all, leaves the tree unchanged.
        /// </summary>
        private void DefaultTreeViewItemCheck(FolderData data, bool state)
        {
            try
            {
                string[] pathArr = data.Path.Split('\\');
                int idx = 0;
                // For "C:\" the first part is replaced by the whole path, so the root header "C:\"
                // equals it and GetSubItem returns the root itself.
                if (pathArr[1] == null || pathArr[1] == "")
                {
                    pathArr[0] = data.Path;
                    foreach (TreeViewWithCheckedBox item in tvMyComputer.Items)
                    {
                        if (item.HeaderText == pathArr[idx])
                        {
                            TreeViewWithCheckedBox subItem = this.GetSubItem(item, pathArr[0]);
                            if (subItem != null)
                            {
                                // ALL and SINGLE act only when the mark differs from state, which
                                // stops repeated mirroring between two copies.
                                if (data.Range == RangeState.ALL && subItem.IsChecked != state)
                                {
                                    subItem.IsChecked = state;
                                    TreeViewItemsCheckedChaged(subItem);
                                }
                                else if (data.Range == RangeState.SINGLE && subItem.IsSingleSelected != state)
                                {
                                    subItem.IsSingleSelected = state;
                                    subItem.Background = Brushes.LightBlue;
                                    subItem.Foreground = Brushes.Black;
                                    TreeViewItemsCheckedChaged(subItem);
                                }
                            }
                        }
                    }
                    return;
                }
                foreach (TreeViewWithCheckedBox item in tvMyComputer.Items)
                {
                    if (item.HeaderText == pathArr[idx] + "\\")
                    {
                        TreeViewWithCheckedBox parentItem = item;
                        // E.g. "C:\Users\Me\Docs" gives ["C:", "Users", "Me", "Docs"]; the root
                        // "C:\" is matched above, then "Users", "Me" and "Docs" are looked up one
                        // level at a time, loading each node's children first.
                        for (int i = 1; i < pathArr.Length; i++)
                        {
                            OnSubDirectories(item);
                            TreeViewWithCheckedBox pathItem = this.GetSubItem(parentItem, pathArr[i]);
                            if (pathItem != null)
                            {
                                parentItem = pathItem;
                                OnSubDirectories(parentItem);
                                // Only the node at the last name gets the mark.
                                if (i == pathArr.Length - 1 && parentItem.HeaderText == pathArr[pathArr.Length - 1] && data.Range == RangeState.ALL && pathItem.IsChecked != state)
                                {
                                    pathItem.IsChecked = state;
                                    TreeViewItemsCheckedChaged(pathItem);
                                }
                                else if (i == pathArr.Length - 1 && parentItem.HeaderText == pathArr[pathArr.Length - 1] && data.Range == RangeState.SINGLE && pathItem.IsSingleSelected != state)
                                {
                                    pathItem.IsSingleSelected = state;
                        pathItem.Background = Brushes.LightBlue;
                        pathItem.Foreground = Brushes.Black;
                                    TreeViewItemsCheckedChaged(pathItem);
                                }
                                else if (i == pathArr.Length - 1 && parentItem.HeaderText == pathArr[pathArr.Length - 1] && data.Range == RangeState.NONE && state == false)
                                {
                                    // A NONE range with state false unchecks the node; FolderSync
                                    // sends this when a mark is removed.
                                    pathItem.IsChecked = state;
                                    TreeViewItemsCheckedChaged(pathItem);
                                }
                            }
                            else
                            {
                                // A missing name stops the search without any change.
                                return;
                            }
                        }
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks one level only: returns the node itself when its header equals name, otherwise the
        /// first direct child whose header equals name or name plus a backslash (the drive root
        /// form, so "C:" matches "C:\"), or null.
        /// </summary>
        private TreeViewWithCheckedBox GetSubItem(TreeViewWithCheckedBox item, string name)
        {
            if (item.HeaderText == name)
                return item;
            else
            {
                foreach (TreeViewWithCheckedBox subItem in item.Items)
                {
                    if (subItem.HeaderText.Equals(name) || subItem.HeaderText.Equals(name + "\\"))
                    {
                        return subItem;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Replaces a node's placeholder with its real subfolders. It acts only when the node has
        /// exactly one child with an empty header, so a later call on a loaded node, or on one with
        /// no children, returns at once; callers rely on this to call it freely while walking
        /// paths.
        /// </summary>
        public void OnSubDirectories(object parent)
        {
            try
            {
                TreeViewWithCheckedBox item = parent as TreeViewWithCheckedBox;
                if (item == null)
                    return;
                if (item.Items.Count != 1)
                    return;
                if ((item.Items[0] as TreeViewWithCheckedBox).HeaderText != "")
                    return;

                // The placeholder is removed before the scan, so if GetDirectories throws, e.g.
                // for access denied, the node is left with no children and is not scanned again.
                item.Items.Clear();
                DirectoryInfo di = new DirectoryInfo(item.FullPath);
                foreach (DirectoryInfo _d in di.GetDirectories())
                {
                    // Folders whose attribute text contains System or Hidden are left out, the
                    // same rule IsSubDirectories uses.
                    string[] attributeStr = _d.Attributes.ToString().Split(',');
                    bool isUse = true;
                    foreach (string str in attributeStr)
                    {
                        if (str.Trim() == "System")
                        {
                            isUse = false;
                            break;
                        }
                        if (str.Trim() == "Hidden")
                        {
                            isUse = false;
                            break;
                        }
                    }
                    if (isUse)
                    {
                        TreeViewWithCheckedBox _tvParent = new TreeViewWithCheckedBox()
                        {
                            HeaderText = _d.Name,
                            FullPath = _d.FullName,
                            Icon = CreateImage("Images/Option/share_list_folder.png"),
                        };

                        // The new node gets its own placeholder only if it has a visible
                        // subfolder, so leaf folders show no expander.
                        if (IsSubDirectories(_tvParent))
                        {
                            TreeViewWithCheckedBox childItem = new TreeViewWithCheckedBox();
                            _tvParent.Items.Add(childItem);
                        }
                        item.Items.Add(_tvParent);

                        // Subfolders expand without the wait cursor used on the roots.
                        _tvParent.Expanded += (s, e) => OnItemExpanded(s);
                        _tvParent.Click += item_Click;
                        _tvParent.SelectedItem += item_SelectedItem;

                        // 추가, 제거이벤트가 발생한 폴더의 하위 폴더들을 같이 처리해야될 경우
                        // ex) 내 PC에 체크를 클릭하면 모든 폴더가 같이 체크
                        _tvParent.IsCheckChanged += delegate(TreeViewWithCheckedBox e)
                        {
                            ChangeSelectedFolder(_tvParent);
                        };
                        // A newly loaded child of a checked node starts checked, which is how an
                        // ALL mark reaches folders that were not loaded when it was set.
                        if (item.IsChecked)
                            _tvParent.IsChecked = true;
                    }
                }
                // Children are shown sorted by HeaderText ascending.
                item.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("HeaderText", System.ComponentModel.ListSortDirection.Ascending));
            }
            catch (System.Exception)
            {
                
            }
        }

        /// <summary>
        /// True when the folder has at least one subfolder that is neither System nor Hidden; false
        /// when it has none or the scan throws.
        /// </summary>
        private bool IsSubDirectories(object parent) 
        {
            try
            {
                TreeViewWithCheckedBox item = parent as TreeViewWithCheckedBox;

                DirectoryInfo di = new DirectoryInfo(item.FullPath);
                foreach (DirectoryInfo _d in di.GetDirectories())
                {
                    string[] attributeStr = _d.Attributes.ToString().Split(',');
                    bool isUse = true;
                    foreach (string str in attributeStr)
                    {
                        if (str.Trim() == "System")
                        {
                            isUse = false;
                            break;
                        }
                        if (str.Trim() == "Hidden")
                        {
                            isUse = false;
                            break;
                        }
                    }
                    if (isUse)
                    {
                        return true;
                    }
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Updates the highlight and the path lists for one item's current state; placeholders,
        /// with an empty header, are skipped.
        /// </summary>
        private void ChangeSelectedFolder(TreeViewWithCheckedBox item)
        {
            if (item.HeaderText == "")
                return;
            ChangeSelectedState2(item);
            // Checked: the path is added to AddFolders and AddFolderList unless AddFolderList
            // already has it, and one entry for it is removed from SingleSelectedItemList, since
            // ALL replaces SINGLE.
            if (item.IsChecked)
            {
                bool isFind = false;
                foreach (string f in AddFolderList)
                {
                    if (f == item.FullPath)
                    {
                        isFind = true;
                    }
                }
                if (!isFind)
                {
                    if (item.FullPath != null)
                    {
                        AddFolders.Add(item);
                        AddFolderList.Add(item.FullPath);
                    }
                }
                bool findSingle = false;

                foreach (string folder in SingleSelectedItemList)
                {
                    if (item.FullPath.Equals(folder))
                    {
                        findSingle = true;
                    }
                }
                if (findSingle.Equals(true))
                {
                    SingleSelectedItemList.Remove(item.FullPath);
                }
            }
            else
            {
                // Unchecked: matching items and paths are collected first and removed afterwards,
                // because a List cannot be changed while it is being enumerated; every entry with
                // the same path goes, and SingleSelectedItemList is left as it is.
                List<TreeViewWithCheckedBox> listValues = new List<TreeViewWithCheckedBox>();
                List<string> listKeys = new List<string>();
                foreach (TreeViewWithCheckedBox sf in AddFolders)
                {
                    if (sf.FullPath == item.FullPath)
                    {
                        listValues.Add(sf);
                    }
                }
                foreach (string f in AddFolderList)
                {
                    if (f == item.FullPath)
                    {
                        listKeys.Add(f);
                    }
                }
                foreach (TreeViewWithCheckedBox sf in listValues)
                {
                    if (sf.FullPath == item.FullPath)
                    {
                        AddFolders.Remove(sf);
                    }
                }
                foreach (string f in listKeys)
                {
                    if (f == item.FullPath)
                    {
                        AddFolderList.Remove(f);
                    }
                }
                UnCheckedFolderItem(item);
            }
        }

        private void UnCheckedFolderItem(TreeViewWithCheckedBox item)
        {
        }

        /// <summary>
        /// Paints marked items, checked or SINGLE, LightBlue and unmarked ones White.
        /// </summary>
        private void ChangeSelectedState2(TreeViewWithCheckedBox item)
        {
            if (item.IsChecked || item.IsSingleSelected)
            {
                item.Background = Brushes.LightBlue;
                item.Foreground = Brushes.Black;
                if (!selectedItems.ContainsKey(item)) 
                    selectedItems.Remove(item);
            }
            else
            {
                item.Background = Brushes.White;
                item.Foreground = Brushes.Black;
                selectedItems.Remove(item);
            }
            List<TreeViewWithCheckedBox> removeItems = new List<TreeViewWithCheckedBox>();
            foreach (TreeViewWithCheckedBox _item in selectedItems.Keys)
            {
                if (!item.IsChecked)
                {
                    removeItems.Add(_item);
                }
            }
            foreach (TreeViewWithCheckedBox _item in removeItems)
            {
                selectedItems.Remove(_item);
                AddFolders.Remove(item);
                AddFolderList.Remove(item.HeaderText);
            }
        }

        /// <summary>
        /// Walks up from item, recomputing each ancestor from its children and updating its lists,
        /// until the top-level node, whose Parent is not a TreeViewWithCheckedBox.
        /// </summary>
        private void ParentItemCheckedFolder(TreeViewWithCheckedBox item)
        {
            if (item.Parent != null && item.Parent is TreeViewWithCheckedBox)
            {
                bool isChecked = true;
                bool containsIndeterminated = false;
                int matchCnt = 0;
                // matchCnt counts unchecked siblings; any sibling that is indeterminate or
                // SingleChecked sets containsIndeterminated.
                foreach (TreeViewWithCheckedBox parentItem in (item.Parent as TreeViewWithCheckedBox).Items)
                {
                    if (!parentItem.IsChecked)
                    {
                        isChecked = false;
                        matchCnt++;
                    }

                    if (parentItem.CheckBoxState == CheckBoxStateEnum.Indeterminated)
                    {
                        containsIndeterminated = true;
                    }
                    if (parentItem.CheckBoxState == CheckBoxStateEnum.SingleChecked)
                    {
                        containsIndeterminated = true;
                    }
                }

                // An unchecked parent is set indeterminate unless it is SingleChecked. E.g.
                // children A checked, B and C not: matchCnt 2 of 3 gives indeterminate; all three
                // checked gives 0 of 3 and also indeterminate.
                if ((matchCnt != (item.Parent as TreeViewWithCheckedBox).Items.Count && !(item.Parent as TreeViewWithCheckedBox).IsChecked) || (containsIndeterminated && !(item.Parent as TreeViewWithCheckedBox).IsChecked))
                {
                    if ((item.Parent as TreeViewWithCheckedBox).State != CheckBoxStateEnum.SingleChecked) 
                    {
                        (item.Parent as TreeViewWithCheckedBox).ChangedEventState = false;
                        (item.Parent as TreeViewWithCheckedBox).Indeterminated();
                        (item.Parent as TreeViewWithCheckedBox).ChangedEventState = true;
                    }
                }

                // A parent is promoted to checked only when all children are checked and it was
                // already SINGLE.
                if (isChecked && (item.Parent as TreeViewWithCheckedBox).IsSingleSelected)
                {
                    (item.Parent as TreeViewWithCheckedBox).ChangedEventState = false;
                    (item.Parent as TreeViewWithCheckedBox).IsChecked = true;
                    (item.Parent as TreeViewWithCheckedBox).ChangedEventState = true;
                }
                // The parent's lists and colours are updated before moving one level up.
                ChangeSelectedFolder(item.Parent as TreeViewWithCheckedBox);

                ChangeSelectedFolder(item.Parent as TreeViewWithCheckedBox);
                ParentItemCheckedFolder(item.Parent as TreeViewWithCheckedBox);
            }
        }

        /// <summary>
        /// Walks up after an uncheck: a checked parent is demoted to SINGLE and added to
        /// SingleSelectedItemList, and a parent left with marked or indeterminate children shows
        /// indeterminate. Recursion stops at the top-level node.
        /// </summary>
        private void ParentItemUnCheckedFolder(TreeViewWithCheckedBox item)
        {
            if (item.Parent != null && item.Parent is TreeViewWithCheckedBox)
            {
                bool isChecked = true;
                bool containsIndeterminated = false;
                int matchCnt = 0;
                foreach (TreeViewWithCheckedBox parentItem in (item.Parent as TreeViewWithCheckedBox).Items)
                {
                    // Here SingleChecked siblings are not counted as unmarked, unlike in
                    // ParentItemCheckedFolder.
                    if (!parentItem.IsChecked && parentItem.State != CheckBoxStateEnum.SingleChecked)
                    {
                        isChecked = false;
                        matchCnt++;
                    }

                    if (parentItem.CheckBoxState == CheckBoxStateEnum.Indeterminated)
                    {
                        containsIndeterminated = true;
                    }
                    if (parentItem.CheckBoxState == CheckBoxStateEnum.SingleChecked)
                    {
                        containsIndeterminated = true;
                    }
                }

                if ((item.Parent as TreeViewWithCheckedBox).State != CheckBoxStateEnum.SingleChecked) // SingleSelected
                {
                    // E.g. parent P checked with children A, B and C; unchecking A turns P into
                    // SINGLE. Its path leaves AddFolderList when ChangeSelectedFolder runs on P
                    // below, since P is no longer checked.
                    if ((item.Parent as TreeViewWithCheckedBox).IsChecked == true)
                    {
                        (item.Parent as TreeViewWithCheckedBox).IsChecked = false;
                        (item.Parent as TreeViewWithCheckedBox).IsSingleSelected = true;
                        (item.Parent as TreeViewWithCheckedBox).Background = Brushes.LightBlue;
                        (item.Parent as TreeViewWithCheckedBox).Foreground = Brushes.Black;
                        SingleSelectedItemList.Add((item.Parent as TreeViewWithCheckedBox).FullPath);
                    }
                    else
                    {
                        (item.Parent as TreeViewWithCheckedBox).ChangedEventState = false;
                        (item.Parent as TreeViewWithCheckedBox).IsChecked = true;
                        (item.Parent as TreeViewWithCheckedBox).IsChecked = false;
                        (item.Parent as TreeViewWithCheckedBox).ChangedEventState = true;
                    }
                }

                // Indeterminate when some children are still marked, or any child is indeterminate
                // or SingleChecked, and the parent is not SingleChecked.
                if ((!isChecked && matchCnt != (item.Parent as TreeViewWithCheckedBox).Items.Count && !(item.Parent as TreeViewWithCheckedBox).IsChecked) || containsIndeterminated)
                {
                    if ((item.Parent as TreeViewWithCheckedBox).State != CheckBoxStateEnum.SingleChecked)
                    {
                        (item.Parent as TreeViewWithCheckedBox).ChangedEventState = false;
                        (item.Parent as TreeViewWithCheckedBox).Indeterminated();
                        (item.Parent as TreeViewWithCheckedBox).ChangedEventState = true;
                    }
                }
                ChangeSelectedFolder(item.Parent as TreeViewWithCheckedBox);
                ParentItemUnCheckedFolder(item.Parent as TreeViewWithCheckedBox);
            }
        }

        /// <summary>
        /// Loads an image from the application's resources by relative path; on failure an empty
        /// BitmapImage is returned so the tree can still be built.
        /// </summary>
        private BitmapImage CreateImage(string path)
        {
            try
            {
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(iconPath + path);
                bmp.EndInit();

                return bmp;
            }
            catch
            {
            }
            return new BitmapImage();
        }

        /// <summary>
        /// Expansion handler; the work is done by OnSubDirectories, which loads children only on
        /// the first expansion. Exceptions, such as one from a null parent, are swallowed.
        /// </summary>
        public void OnItemExpanded(object parent)
        {
            try
            {
                TreeViewWithCheckedBox item = parent as TreeViewWithCheckedBox;
                DirectoryInfo di = new DirectoryInfo(item.FullPath);
                
                foreach (TreeViewWithCheckedBox child in item.Items)
                {
                }
                OnSubDirectories(item);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns the two path lists into the result: SINGLE entries first, then ALL entries not
        /// covered by an ALL entry already present, with ParentPath linking nested entries. Paths
        /// get a trailing backslash so containment checks compare whole names, and it is removed
        /// again at the end. Both lists are edited in place, so a second call would append another
        /// backslash.
        /// </summary>
        private List<FolderData> AddFolderSort()
        {
            List<FolderData> retList = new List<FolderData>();
            //0 Single 1 All
            for (int i = 0; i < SingleSelectedItemList.Count; i++)
            {
                // Every path except a three-character drive root gets a backslash, e.g. "C:\Music"
                // becomes "C:\Music\" while "C:\" stays; now "C:\Musicals\" no longer contains
                // "C:\Music\".
                if (SingleSelectedItemList[i].Length != 3)
                    SingleSelectedItemList[i] = SingleSelectedItemList[i] + "\\";
            }
            for (int i = 0; i < AddFolderList.Count; i++)
            {
                if (!AddFolderList[i].Length.Equals(3))
                    AddFolderList[i] = AddFolderList[i] + "\\";
            }
            // Each SINGLE path enters the result once; a path equal to one already present is
            // skipped.
            foreach (string singleFolder in SingleSelectedItemList)
            {
                bool isExist = false;
                foreach (FolderData folder in retList)
                {
                    if (singleFolder.Contains(folder.Path) && folder.Range != RangeState.SINGLE)
                    {
                        isExist = true;
                        break;
                    }
                    else if (singleFolder.Equals(folder.Path))
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist)
                {
                    retList.Add(new FolderData() { Path = singleFolder, Range = RangeState.SINGLE });
                }
            }

            // DinoComparerToFolderData sets the order used by the ParentPath pass below.
            retList.Sort(new DinoComparerToFolderData());
            // For each pair where one path contains another, the inner entry's ParentPath becomes
            // the outer entry's ParentPath, or the outer path itself if that is empty; e.g.
            // "C:\A\" and "C:\A\B\" give B the ParentPath "C:\A\". Later matches overwrite earlier
            // ones.
            foreach (FolderData item in retList)
            {
                foreach (FolderData item2 in retList)
                {
                    if (item.Path.Contains(item2.Path) && !item.Path.Equals(item2.Path))
                    {
                        if (item2.ParentPath == "" || item2.ParentPath == null)
                        {
                            item.ParentPath = item2.Path;
                        }
                        else
                        {
                            item.ParentPath = item2.ParentPath;
                        }
                    }
                }
            }
            AddFolderList.Sort(new DinoComparerToString());

            // An ALL path is dropped when it lies inside an ALL entry already in the result, e.g.
            // "C:\A\B\" once "C:\A\" is there; a path equal to a SINGLE entry turns that entry
            // into ALL instead of adding a second one.
            foreach (string folder in AddFolderList)
            {
                bool isExist = false;
                foreach (FolderData item in retList)
                {
                    if (folder.Contains(item.Path) && item.Range != RangeState.SINGLE)
                    {
                        isExist = true;
                    }
                    if (folder.Equals(item.Path))
                    {
                        item.Range = RangeState.ALL;
                        isExist = true;
                    }
                }

                if (!isExist)
                {
                    retList.Add(new FolderData() { Path = folder, Range = RangeState.ALL });
                }
            }
            // Entries inside a SINGLE folder get ParentPath from that folder's entry: its own
            // ParentPath if set, else its path. GetFolderData gives an empty FolderData when the
            // path is not found.
            foreach (string singltFolder in SingleSelectedItemList)
            {
                foreach (FolderData item2 in retList)
                {
                    FolderData retItem = GetFolderData(retList, singltFolder);
                    if (item2.Path.Contains(singltFolder) && !item2.Path.Equals(retItem.Path))
                    {
                        if (retItem.ParentPath == "" || retItem.ParentPath == null)
                        {
                            item2.ParentPath = retItem.Path;
                        }
                        else
                        {
                            item2.ParentPath = retItem.ParentPath;
                        }
                    }
                }
            }
            // Removes the trailing backslash added above; a drive root "C:\" becomes "C:".
            for (int i = 0; i < retList.Count; i++)
            {
                retList[i].Path = retList[i].Path.Substring(0, retList[i].Path.Length - 1);
            }
            return retList;
        }

        /// <summary>
        /// Returns the entry with exactly this path, or a new FolderData rather than null when none
        /// matches.
        /// </summary>
        private FolderData GetFolderData(List<FolderData> list, string path)
        {
            foreach (FolderData folder in list)
            {
                if (folder.Path.Equals(path))
                {
                    return folder;
                }
            }
            return new FolderData();
        }

        /// <summary>
        /// Closes with WindowResult still false.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
           this.Close();
        }

        /// <summary>
        /// Merges the result of AddFolderSort into RetFolderList, then reports success and closes.
        /// Entries are only added or have their Range changed; none is removed here.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            foreach (FolderData _folder in AddFolderSort())
            {
                // A result equal to a library's display name means its root was checked while it
                // stood for the library itself; it expands into that library's folders from
                // WMPLibFolder, adding each path not yet present.
                if ((Resources["str_VideoLibrary"] as string) == _folder.Path)
                {
                    List<FolderData> data = WMPLibFolder.Instance.GetVideoShareFolder();
                    foreach (FolderData folderData in data)
                    {
                        bool isExist = false;
                        foreach (FolderData folder in RetFolderList)
                        {
                            if (folderData.Path == folder.Path)
                            {
                                isExist = true;
                            }
                        }
                        if (!isExist)
                        {
                            RetFolderList.Add(folderData);
                        }
                    }
                }
                else if ((Resources["str_PhotoLibrary"] as string) == _folder.Path)
                {
                    List<FolderData> data = WMPLibFolder.Instance.GetPhotoShareFolder();
                    foreach (FolderData folderData in data)
                    {
                        bool isExist = false;
                        foreach (FolderData folder in RetFolderList)
                        {
                            if (folderData.Path == folder.Path)
                            {
                                isExist = true;
                            }
                        }
                        if (!isExist)
                        {
                            RetFolderList.Add(folderData);
                        }
                    }
                }
                else if ((Resources["str_MusicLibrary"] as string) == _folder.Path)
                {
                    List<FolderData> data = WMPLibFolder.Instance.GetMusicShareFolder();
                    foreach (FolderData folderData in data)
                    {
                        bool isExist = false;
                        foreach (FolderData folder in RetFolderList)
                        {
                            if (folderData.Path == folder.Path)
                            {
                                isExist = true;
                            }
                        }
                        if (!isExist)
                        {
                            RetFolderList.Add(folderData);
                        }
                    }
                }
                else
                {
                    // A plain folder: an entry with the same path and range counts as present, and
                    // one with the same path and another range takes the new Range.
                    bool isExist = false;
                    foreach (FolderData folder in RetFolderList)
                    {
                        if (_folder.Path == folder.Path && _folder.Range == folder.Range)
                        {
                            isExist = true;
                        }
                        if (_folder.Path == folder.Path && (_folder.Range != folder.Range))
                        {
                            folder.Range = _folder.Range;
                        }
                    }
                    if (!isExist)
                    {
                        RetFolderList.Add(_folder);
                    }
                }
            }
            // Set just before Close so the caller can tell Add from Cancel after the window
            // closes.
            WindowResult = true;
            this.Close();
        }

        private void Run_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Opens one of two help pages, chosen by Option.IsDMCSetup.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Option.IsDMCSetup)
                Option.ShowHelp("/html/h3_2.htm");
            else
                Option.ShowHelp("/html/h2_2.htm");
        }

        /// <summary>
        /// Same help page choice as Button_Click, for a click on the text.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Option.IsDMCSetup)
                Option.ShowHelp("/html/h3_2.htm");
            else
                Option.ShowHelp("/html/h2_2.htm");
        }
    }
}
