using System;
using System.Runtime.InteropServices;

namespace SmartShareOption
{
    /// <summary>
    /// State of a CstCheckBox. Checked is 0, the value a new box starts with, which AddFolder reads
    /// as ticked.
    /// </summary>
    public enum CheckBoxStateEnum
    {
        Checked = 0,
        UnChecked,
        Indeterminated,
        SingleChecked
    }
}

namespace SmartShareOption.ViewUtils
{
    public delegate void CheckChanged(TreeViewWithCheckedBox item);

    public delegate void TreeViewWithIconsDelegate(TreeViewWithIcons item);

    public delegate void DmrItemsEvent(DeviceItem device);

    public delegate void ThisDelegate();

    /// <summary>
    /// Look of a menu or ON/OFF button.
    /// </summary>
    public enum ButtonStatus
    {
        Normal,
        Over,
        Check
    }

    /// <summary>
    /// The save step OK or Apply is running, shown in the progress overlay.
    /// </summary>
    public enum ApplyState
    {
        Null,
        ServiceStart,
        ServiceStop,
        NameChange,
        PlayReqMessageChange,
        RefreshStateChange,
        DeviceOnOffChange,
        TranscodeingChnage,
        ShareContentChange
    }

    /// <summary>
    /// Place of a row in the device list.
    /// </summary>
    public enum ItemPosition
    {
        CENTER,
        TOP,
        BOTTOM,
        NULL
    }

    /// <summary>
    /// One entry of DMRPlayList.xml (path element: title, size and src attributes, subtitle path as
    /// text).
    /// </summary>
    public class WPLPLAYItem
    {
        public string Path { get; set; }
        public string Title { get; set; }
        public string Size { get; set; }
        public string SubtitlePath { get; set; }
    }

    /// <summary>
    /// A content item with its title.
    /// </summary>
    public class Content
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// Argument of ShellExecuteEx. cbSize is set here; a caller fills in the rest.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class SHELLEXECUTEINFO
    {
        public int cbSize = Marshal.SizeOf(typeof(SHELLEXECUTEINFO));
        public int fMask;
        public int hwnd;
        public string lpVerb;
        public string lpFile;
        public string lpParameters;
        public string lpDirectory;
        public int nShow;
        public IntPtr hInstApp;
        public IntPtr lpIDList;
        public string lpClass;
        public IntPtr hkeyClass;
        public int dwHotKey;
        public IntPtr hIcon;
        public IntPtr hProcess;
    }

    /// <summary>
    /// Orders folders by path, ordinal and ignoring case, so a folder comes right before the
    /// folders inside it.
    /// </summary>
    public class DinoComparerToFolderData : System.Collections.Generic.IComparer<libDragType.FolderData>
    {
        public int Compare(libDragType.FolderData x, libDragType.FolderData y)
        {
            return StringComparer.OrdinalIgnoreCase.Compare(x.Path, y.Path);
        }
    }

    /// <summary>
    /// Orders paths ordinal and ignoring case, as DinoComparerToFolderData does.
    /// </summary>
    public class DinoComparerToString : System.Collections.Generic.IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return StringComparer.OrdinalIgnoreCase.Compare(x, y);
        }
    }
}
