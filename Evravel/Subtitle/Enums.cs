/*
 * Subtitle request kinds and response statuses, both numbered from zero in declared order.
 */
namespace Evravel.Subtitle
{
    public enum RequestType
    {
        HasSMI,
        Play,
        Ping,
        Error
    }

    public enum ResponseStatus
    {
        SMISupported,
        NoSMISupport,
        Failed,
        Error,
        Alive
    }
}
