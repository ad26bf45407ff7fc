/*
 * Windows Firewall list of authorized applications, which can be enumerated; Add registers one
 * INetFwAuthorizedApplication entry.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [TypeIdentifier]
    [ComImport]
    [Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
    public interface INetFwAuthorizedApplications : IEnumerable
    {
        /// <summary>
        /// Keeps Add at its proper vtable slot.
        /// </summary>
        void _VtblGap1_1();

        [DispId(2)]
        void Add([MarshalAs(UnmanagedType.Interface), In] INetFwAuthorizedApplication app);
    }
}
