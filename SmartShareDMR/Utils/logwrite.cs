using System;
using System.IO;

namespace SmartShareDMR.Utils
{
    /// <summary>
    /// The renderer's text log: one line per entry in the file named by
    /// systemIO.logwirteApplicationDirectory (a path prefix ending in "DMR") plus ".log". Logging
    /// never throws to its caller.
    /// </summary>
    class logwrite
    {
        private systemIO system_io = new systemIO();

        public void write(string tag, string message)
        {
            write(tag + " : " + message);
        }

        public void write(string message)
        {
            try
            {
                File.AppendAllText(system_io.logwirteApplicationDirectory + ".log",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
            catch
            {
            }
        }

        public void delete()
        {
            try
            {
                File.Delete(system_io.logwirteApplicationDirectory + ".log");
            }
            catch
            {
            }
        }
    }
}
