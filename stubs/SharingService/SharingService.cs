// Stand-in for Windows media sharing (the service that turns this PC's media sharing on and off).
// The sharing state is kept for the life of the process and starts off, as on a PC where sharing was never turned on.
// It sits in the global namespace, where 007 and 003 find it without a using line.
public class SharingService
{
    private static bool sharing;

    public bool GetSharing()
    {
        return sharing;
    }

    public void SetSharing(bool enable)
    {
        sharing = enable;
    }
}
