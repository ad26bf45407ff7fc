namespace DMCStack.Utils
{
    /// <summary>
    /// Log levels. The callers name the same levels in several spellings; each spelling is an
    /// alias of one value, so a level reads the same whichever name set it.
    /// </summary>
    public enum LogLevel
    {
        OFF = 0,
        CRITICAL = 1,
        CRITICAL_ERROR = CRITICAL,
        ERROR = 2,
        Error = ERROR,
        WARN = 3,
        INFO = 4,
        Info = INFO,
        Information = INFO,
        Infomation = INFO,
        Normal = INFO,
        DEBUG = 5,
        Debug = DEBUG,
        DBG = DEBUG,
        VERBOSE = 6,
        DebugAll1 = VERBOSE,
        DebugAll3 = VERBOSE
    }

    public interface ILog
    {
        void Log(LogLevel level, object message);
        void Log(LogLevel level, string format, params object[] args);
    }
}
