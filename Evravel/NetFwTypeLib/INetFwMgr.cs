/*
 * Firewall manager entry point; LocalPolicy leads to the policy, then to its current profile.
 */
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
    [ComImport]
    [TypeIdentifier]
    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy  { [return: MarshalAs(UnmanagedType.Interface)] [DispId(1)] get; }
    }
}
