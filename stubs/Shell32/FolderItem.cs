// Stand-in for the Windows Shell COM type Shell32.FolderItem (the item type that 007's Shell32.Folder returns).
using System.Runtime.InteropServices;

namespace Shell32
{
    [ComImport, Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    public interface FolderItem
    {
    }
}
