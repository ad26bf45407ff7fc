/*
 * Firewall policy whose CurrentProfile returns the active profile, the step after
 * INetFwMgr.LocalPolicy toward the authorized-application list.
 */
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
    [TypeIdentifier]
    [ComImport]
    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile  {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
