/*
 * Starts the renderer helper program and the media server it relies on, and signals the renderer
 * by posting messages to its window, which is found by a title built from the current user name.
 * DMRStart first checks for the server window and, if it is missing, asks the user through a
 * dialog. It then starts the server and polls once a second on the UI dispatcher until a renderer
 * window appears or the poll gives up, and only then calls DMRPlayStart. If the server is already
 * running, DMRPlayStart runs at once. Small per-user XML files under the user application
 * directory carry the playlist that is counted and the content path that is written.
 */
using DMCStack.Utils;
using Evravel.ViewUtils;
using Evravel.Views;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace SmartShare.ViewUtils
{
    /// <summary>
    /// Singleton that talks to the renderer helper program through its top-level window, which is
    /// found by its title.
    /// </summary>
    public class DMRProtocol
    {
        /// <summary>
        /// Message id sent to the renderer window (3005, the id whose wParam the renderer reads as
        /// a DMRRequestType).
        /// </summary>
        public const int WM_USER = 0x0bbd;
        public const int WM_COPYDATA = 74;
        public const int WM_CLOSE = 16;

        /// <summary>
        /// Shell flag passed in fMask that asks ShellExecuteEx to keep a handle to the launched
        /// process in the info structure.
        /// </summary>
        private const int SEE_MASK_NOCLOSEPROCESS = 0x40;

        /// <summary>
        /// Shared instance created during static initialization and returned by Instance.
        /// </summary>
        private static DMRProtocol instance = new DMRProtocol();

        [DllImport("Shell32.dll")]
        public static extern int ShellExecuteEx(SHELLEXECUTEINFO lpExecInfo);

        [DllImport("kernel32.dll")]
        private static extern uint GetExitCodeProcess(IntPtr hProcess, out int exitCode);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Binds to the ANSI PostMessage, and wParam and lParam are plain ints, which is enough for
        /// the request type cast and the zero lParam sent here.
        /// </summary>
        [DllImport("User32.Dll", EntryPoint = "PostMessageA", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        public static DMRProtocol Instance
        {
            get { return DMRProtocol.instance; }
        }

        /// <summary>
        /// Per-user title, so each signed-in user's renderer window is looked up separately.
        /// </summary>
        public string DMRTitle
        {
            get { return "SmartShareDMR_" + DMCStack.Utils.UserInfo.UserName; }
        }
        /// <summary>
        /// Same text as DMRTitle; in this file it appears only in the IsDMRStart log line, because
        /// every lookup here passes a null class name.
        /// </summary>
        public string DMRClassName
        {
            get { return "SmartShareDMR_" + DMCStack.Utils.UserInfo.UserName; }
        }


        /// <summary>
        /// True only while a window has the renderer's title.
        /// </summary>
        public bool IsDMRStart
        {
            get
            {
                // A null class name makes FindWindow accept any window class, so the title alone
                // decides the result.
                IntPtr Wind = FindWindow(null, DMRTitle);
                FileLogger.Instance.Log(LogLevel.Normal, string.Format("IsDMRStart : ClassNamee == {0}, Title == {1}", DMRClassName, DMRTitle));
                if (Wind != System.IntPtr.Zero)
                {
                    FileLogger.Instance.Log(LogLevel.Normal, "IsDMRStart : TRUE (hwnd == " + Wind.ToString() + ")");
                    return true;
                }

                FileLogger.Instance.Log(LogLevel.Normal, "IsDMRStart : FALSE (hwnd == ZERO)");
                return false;
            }
        }
        /// <summary>
        /// File name only; DMRPlayStart pairs it with the DMR subfolder of the setup path as the
        /// working directory.
        /// </summary>
        public string DmrFileName
        {
            get
            {
                return "SmartShareDMR.exe";
            }
        }

        public void DMRPostMessage(DMRRequestType type)
        {
            FileLogger.Instance.Log(LogLevel.Normal, "SET DMRPostMessage START : DMRPostMessage(DMRRequestType type, string urlPath)");
            // PostMessage does not wait, and its result is not checked, so nothing is sent and no
            // error is raised when the window is missing.
            IntPtr Wind = FindWindow(null, DMRTitle);
            if (Wind != System.IntPtr.Zero)
            {
                FileLogger.Instance.Log(LogLevel.Normal, "SET DMRPostMessage : {0}" + type);
                PostMessage(Wind, WM_USER, (int)type, 0);
            }
        }

        

        /// <summary>
        /// Must run on the UI thread: it shows a modal dialog owned by the active MainView, and its
        /// DispatcherTimer ticks on the dispatcher of the thread that created it.
        /// </summary>
        public void DMRStart()
        {
            FileLogger.Instance.Log(LogLevel.Normal, "DMRProtocol.Instance.DMRStart");

            // When no server window exists the user is asked first, and a false dialog result
            // cancels the whole start without launching anything.
            if (DMSProtocol.Instance.IsDMSStart == false )
            {
                ssMessageBox ssMsg = new ssMessageBox(Properties.Resources.resource_str_DMR_DMRMsg1 + "\r\n" +
                                                        Properties.Resources.resource_str_DMR_DMRMsg2);
                // The dialog gets an owner only when a MainView is the active window; otherwise it
                // is shown without one.
                foreach (Window window in Application.Current.Windows)
                {
                    if (window is MainView && window.IsActive)
                    {
                        ssMsg.Owner = window;
                        break;
                    }
                }
                ssMsg.ShowDialog();
                if (ssMsg.MessageBoxResult == false)
                {
                    return;
                }
            }

            // The server state is read again after the dialog, so a server that came up while the
            // dialog was open goes straight to DMRPlayStart.
            if (DMSProtocol.Instance.IsDMSStart == false)
            {
                // The DmsStart setter loads and saves Info.xml, so it is only called when that
                // file can be opened for read and write.
                if (OptionInfo.CreateInfosFile())
                {
                    OptionInfo.DmsStart = true;
                }

                DMSProtocol.Instance.StartDMSService();
                DMRStartService();
            }
            else
            {
                DMRPlayStart();
                return;
            }

            // count is checked before it is raised, so it reads 0 on the first tick and 11 on the
            // twelfth, where the timer stops about twelve seconds after Start if no renderer
            // window was found.
            int count = 0;
            DispatcherTimer timer;

            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 1);
            timer.Tick += (s, ev) =>
            {
            FileLogger.Instance.Log(LogLevel.Normal, "DMRProtocol.Instance.DMRStart Timer Check");
                // The timer is stopped before DMRPlayStart, so a found window leads to a single
                // launch.
                if (DMRProtocol.Instance.IsDMRStart == true)
                {
                    FileLogger.Instance.Log(LogLevel.Normal, "DMRProtocol.Instance.DMRStart Timer Check == TRUE");
                    timer.Stop();
                    DMRPlayStart();
                }
                else
                {
                    FileLogger.Instance.Log(LogLevel.Normal, "DMRProtocol.Instance.DMRStart Timer Check == FALSE");
                }

                if (count > 10)
                {
                    FileLogger.Instance.Log(LogLevel.Normal, "DMRProtocol.Instance.DMRStart Timer Check == (count > 10)");
                    timer.Stop();
                }
                count++;
            };

            FileLogger.Instance.Log(LogLevel.Normal, "DMRProtocol.Instance.DMRStart Timer Start");
            timer.Start();

        }
        
        /// <summary>
        /// Counts every path element in the per-user DMRPlayList.xml; the //path query is absolute,
        /// so it searches the whole document rather than only under root. A missing file, bad XML
        /// or a missing root element all end in the catch and give 0.
        /// </summary>
        public int WplPlayListCount()
        {
            try
            {
                //***********************************************
                //WPL에서 리스트를 가져옴
                //***********************************************
                string file = Path.Combine(UserSettings.Instance.UserApplicationDirectory
                    , string.Format(@"User\{0}\DMRPlayList.xml", DMCStack.Utils.UserInfo.UserName));
                XmlTextReader xmlreader = new XmlTextReader(file);
                xmlreader.WhitespaceHandling = WhitespaceHandling.None;
                // A null resolver keeps the reader from fetching external resources such as a DTD
                // while loading.
                xmlreader.XmlResolver = null;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(xmlreader);

                XmlNode node = xmldoc.SelectSingleNode("//root");
                XmlNodeList list = node.SelectNodes("//path");

                return list.Count;
            }
            catch
            {
            }

            return 0;
        }

        /// <summary>
        /// Launches the renderer through the shell with the request-play argument; nShow 1 is the
        /// normal show state.
        /// </summary>
        private void DMRPlayStart()
        {
            SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
            info.hwnd = 0;
            info.fMask = SEE_MASK_NOCLOSEPROCESS;
            info.lpVerb = "open";
            info.lpFile = DmrFileName;
            // SetupApplicationDirectory already ends with a backslash, so this gives the setup
            // path followed by DMR and a trailing separator.
            info.lpDirectory = SetupApplicationDirectory + "DMR\\";
            info.lpParameters = "-autoserviceDMC_requestplay_wplplaylist";
            info.nShow = 1;

            ShellExecuteEx(info);
        }

        private void DMRStartService()
        {
        }

        /// <summary>
        /// Setup path plus a trailing backslash, so callers can append a folder name directly.
        /// </summary>
        private static string SetupApplicationDirectory
        {
            get
            {
                return UserSettings.Instance.SmartShareSetupPath + "\\";
            }
        }

        /// <summary>
        /// Rebuilds the per-user DMRContentPath.xml with the given path as the only path element
        /// under root. The directory and file name are joined by plain concatenation, so
        /// UserApplicationDirectory has to end with a separator.
        /// </summary>
        private void DMRRequestPlayContentPath(string path)
        {
            string file = UserSettings.Instance.UserApplicationDirectory
                    + string.Format(@"User\{0}\DMRContentPath.xml", DMCStack.Utils.UserInfo.UserName);

            // The delete sits outside the try, so a failed delete reaches the caller while write
            // failures below are swallowed.
            if (File.Exists(file) == true)
            {
                File.Delete(file);
            }

            try
            {
                XmlTextWriter xmlwriter = null;
                xmlwriter = new XmlTextWriter(file, System.Text.Encoding.UTF8);

                // xmlPath 에서의 줄바꿈 문자 
                xmlwriter.Formatting = Formatting.Indented;

                // Write out Root Element
                xmlwriter.WriteStartElement("root");

                //Write comment
                xmlwriter.WriteComment("Encoding : UTF8 인코딩 처리");


                xmlwriter.WriteStartElement("path");
                // WriteString escapes characters such as & and <, so any path text stays valid
                // XML.
                xmlwriter.WriteString(path);
                xmlwriter.WriteEndElement();

                xmlwriter.WriteEndElement();

                // 화일에 쓰기 및 닫기
                xmlwriter.Flush();
                xmlwriter.Close();
                Utils.UserAccount(file);
            }
            catch
            {
            }
        }
    }
}
