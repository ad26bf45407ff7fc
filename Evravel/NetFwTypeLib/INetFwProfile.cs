/*
 * Firewall profile interface that exposes AuthorizedApplications, the list where application
 * entries are added.
 */
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    [ComImport]
    [TypeIdentifier]
    public interface INetFwProfile
    {
        /// <summary>
        /// Reserves the preceding vtable slots so the getter below calls the right entry.
        /// </summary>
        void _VtblGap1_13();

        INetFwAuthorizedApplications AuthorizedApplications  {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(10)]
            get;
        }
    }
}
