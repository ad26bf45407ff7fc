/*
 * Embedded COM view of one Windows Firewall authorized-application entry: its name, executable
 * path, IP version, scope and enabled flag. Members must keep this order because COM calls resolve
 * by vtable position.
 */
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [TypeIdentifier]
    [Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
    [ComImport]
    public interface INetFwAuthorizedApplication
    {
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(1)] get; [param: MarshalAs(UnmanagedType.BStr), In] [DispId(1)] set; }

        string ProcessImageFileName { [return: MarshalAs(UnmanagedType.BStr)] [DispId(2)] get; [DispId(2)] [param: MarshalAs(UnmanagedType.BStr), In] set; }

        NET_FW_IP_VERSION_ IpVersion { [DispId(3)] get; [DispId(3)] [param: In] set; }

        NET_FW_SCOPE_ Scope { [DispId(4)] get; [param: In] [DispId(4)] set; }

        /// <summary>
        /// Holds the slots between Scope and Enabled so that Enabled stays at its own vtable
        /// position. Removing this would misroute the call.
        /// </summary>
        void _VtblGap1_2();

        bool Enabled { [DispId(6)] get; [param: In] [DispId(6)] set; }
    }
}
