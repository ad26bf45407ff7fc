/*
 * Shell32 folder interface with two members. ParseName looks up an item by name within the folder,
 * and GetDetailsOf returns the text of that item's detail column, chosen by column index.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace Shell32
{
    [Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [DefaultMember("Title")]
    [ComImport]
    [TypeIdentifier]
    public interface Folder
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1610743817)]
        string GetDetailsOf([MarshalAs(UnmanagedType.Struct), In] object vItem, [In] int iColumn);

        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1610743813)]
        FolderItem ParseName([MarshalAs(UnmanagedType.BStr), In] string bName);
    }
}
