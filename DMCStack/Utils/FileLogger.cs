using System;
using System.Diagnostics;
using System.IO;

namespace DMCStack.Utils
{
    /// <summary>
    /// Writes one line per call to &lt;data&gt;log\&lt;user&gt;\&lt;process&gt;_&lt;yyyyMMdd&gt;.log. A failure to
    /// write is swallowed, so logging never breaks the caller.
    /// </summary>
    public class FileLogger : ILog
    {
        private static readonly FileLogger instance = new FileLogger();
        private readonly object sync = new object();

        public static FileLogger Instance { get { return instance; } }

        private FileLogger() { }

        /// <summary>The per-user log folder; created when missing.</summary>
        public string LogFolder
        {
            get
            {
                string folder = UserSettings.Instance.UserApplicationDirectory + "log\\" + UserInfo.UserName + "\\";
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public void Log(LogLevel level, object message)
        {
            Write(level, Convert.ToString(message));
        }

        /// <summary>
        /// With no arguments the text is written as it is, so braces in a plain message are kept.
        /// Arguments that the text has no place for, such as an exception, are appended.
        /// </summary>
        public void Log(LogLevel level, string format, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                Write(level, format);
                return;
            }
            string text;
            try
            {
                text = string.Format(format, args);
            }
            catch (FormatException)
            {
                text = format;
            }
            Write(level, text == format ? format + string.Join(" ", args) : text);
        }

        private void Write(LogLevel level, string text)
        {
            try
            {
                string file = LogFolder + Process.GetCurrentProcess().ProcessName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, text, Environment.NewLine);
                lock (sync)
                {
                    File.AppendAllText(file, line);
                }
            }
            catch { }
        }
    }
}
