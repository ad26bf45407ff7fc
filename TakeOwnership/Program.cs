/*
 * Starts the Windows Forms UI on Windows version 6.1 or later, passing Form1 the first
 * command-line argument, or null when there is none. On older versions it shows no window. Instead
 * it appends the OS major and minor version to Powershell.txt under the common application data
 * folder, creating the folder first.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace TakeOwnership
{
    static class Program
    {
        /// <summary>
        /// 해당 응용 프로그램의 주 진입점입니다.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Version comparison is by component, so 6.1 and 10.0 pass while 6.0 compares lower
            // and falls to logging.
            if (Environment.OSVersion.Version >= new Version(6, 1))
            {
                if (args.Length > 0) {
                    Application.Run(new Form1(args[0]));
                } else {
                    Application.Run(new Form1(null));
                }
            }
            else
            {
                String strLogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Acme Software\\Acme Share\\log\\filter\\";
                String strLogFile = strLogPath + "Powershell.txt";
                // Any failure creating the folder or writing the line is swallowed, so the program
                // just exits.
                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(strLogPath);
                    if (!dirInfo.Exists)
                    {
                        dirInfo.Create();
                    }

                    // The true argument appends, so each run on an older system adds one line.
                    StreamWriter sw = new StreamWriter(strLogFile, true);
                    sw.WriteLine("window version {0}.{1}", Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
                    sw.Close();
                }
                catch
                {
                }
            }
        }
    }
}
