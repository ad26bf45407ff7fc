using DMCStack.Utils;

namespace Evravel.ViewUtils
{
    /// <summary>
    /// Writes the views' trace messages (a tag, a text and any values) to the program's log file.
    /// </summary>
    public class LoggingMessageControl
    {
        private static LoggingMessageControl instance = new LoggingMessageControl();

        public static LoggingMessageControl Instance
        {
            get { return instance; }
        }

        public void LogMessage(string tag, string message, params object[] values)
        {
            FileLogger.Instance.Log(LogLevel.DEBUG, "[" + tag + "] " + message + " " + string.Join(" ", values));
        }
    }
}
