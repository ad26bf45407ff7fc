/*
 * Starts the WPF application and chooses how it launches from its command-line arguments.
 * OnStartup first ends this instance if another process named SmartShare runs the same executable
 * in the same session. It then reads the start content and an optional hidden flag into Utils, in
 * one of two argument shapes, and calls DMSSetting.CreateDMSSetting. With no user arguments it
 * launches SmartShareIntro.exe and exits instead. The dispatcher exception handlers only log,
 * while Current_DispatcherUnhandledException marks exceptions as handled.
 */
using System;
using System.Management;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

using DMCStack.Provide;
using Evravel.ViewUtils;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows.Threading;
using DMCStack.Utils;
using System.Security.Principal;
using System.Windows.Media.Animation;
using Microsoft.WindowsAPICodePack.ApplicationServices;
using Localization;
using SmartShare.ViewUtils;

namespace Evravel
{
	/// <summary>
	/// App.xaml에 대한 상호 작용 논리
	/// </summary>
    public partial class App : Application
    {
        const int WM_DEVICECHANGE = 537;
        [DllImport("kernel32.dll")]
        private static extern UInt32 GetPrivateProfileString(String lpAppName, String lpKeyName, string lpDefault, StringBuilder lpReturnedString, UInt32 nSize, string lpFileName);

        [DllImport("kernel32")]
        private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        [DllImport("Common\\DLL\\CheckSetup.dll")]
        public static extern bool isCheckSetup(string iniPath);

        public App()
		{
			ViewUtils.WpfSingleInstance.Make("SmartShare", this);
		}
        
		private void OnStartup(object sender, StartupEventArgs e)
        {

 #region Test
            if (Environment.GetCommandLineArgs().Length == 0)
            {
                return;
            }

            // A process matches only if it has a different Id, the same SessionId and the same
            // MainModule path. Reading MainModule of another process can throw, for example when
            // access is denied or the process has exited, so the empty catch simply skips that
            // process.
            Process[] processes = Process.GetProcessesByName("SmartShare");
            foreach (var process in processes)
            {
                try
                {
                    if (Process.GetCurrentProcess().Id != process.Id &&
                        Process.GetCurrentProcess().SessionId == process.SessionId &&
                        Process.GetCurrentProcess().MainModule.FileName == process.MainModule.FileName)
                    {
                        App.Current.Shutdown();
                        return;
                    }
                }
                catch (Exception)
                {
                }
            }
 #endregion  
           
            #region Startup Arguments Parsing..
            // Any exception raised while parsing or setting up is swallowed, and startup goes on
            // to the frame-rate override below.
            try
            {
                Utils.DataFolderAccount();
                // Element 0 of GetCommandLineArgs is the executable path, so Length > 2 means two
                // user arguments, such as "movie hidden", while Length == 2 means a single one,
                // such as "photo,hidden".
                if (Environment.GetCommandLineArgs().Length > 2)
                {
                    // The exception handlers are attached only in the two argument branches,
                    // because the no-argument branch exits the process.
                    this.Dispatcher.UnhandledExceptionFilter += new DispatcherUnhandledExceptionFilterEventHandler(Dispatcher_UnhandledExceptionFilter);
                    this.Dispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(Dispatcher_UnhandledException);

                    // Matching is done on the upper-cased value, and anything other than MOVIE or
                    // PHOTO falls back to Music. For example "Video" becomes "VIDEO" and selects
                    // Music.
                    string startupContent = Environment.GetCommandLineArgs()[1].ToUpperInvariant();
                    if (startupContent == "MOVIE")
                        Utils.StartType = Evravel.ViewUtils.ContentType.Movie;
                    else if (startupContent == "PHOTO")
                        Utils.StartType = Evravel.ViewUtils.ContentType.Photo;
                    else
                        Utils.StartType = Evravel.ViewUtils.ContentType.Music;

                    // Only an exact case-insensitive HIDDEN sets the flag; any other second
                    // argument leaves it unchanged.
                    if (Environment.GetCommandLineArgs()[2].ToUpper().Equals("HIDDEN"))
                        Utils.isMainWindowHidden = true;

                    DMSSetting.CreateDMSSetting();
                }
                else if (Environment.GetCommandLineArgs().Length > 1)
                {
                    this.Dispatcher.UnhandledExceptionFilter += new DispatcherUnhandledExceptionFilterEventHandler(Dispatcher_UnhandledExceptionFilter);
                    this.Dispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(Dispatcher_UnhandledException);
                    FileLogger.Instance.Log(LogLevel.DEBUG, "START DMC :: " + Environment.GetCommandLineArgs()[0]);
                    FileLogger.Instance.Log(LogLevel.DEBUG, "START DMC :: " + Environment.GetCommandLineArgs()[1]);

                    // The culture name is pushed into Utils, csLang and LocalizationManager only
                    // on this single-argument path, not on the two-argument path above.
                    String tmp = Utils.GetCurrentCultureName();
                    Utils.LANG_STRING = tmp;
                    csLang.LangCode = tmp;
                    LocalizationManager.UICulture = new System.Globalization.CultureInfo(tmp);

                    string startupContent = Environment.GetCommandLineArgs()[1].ToUpperInvariant();
                    string startupParam = "";

                    // For "photo,hidden", upper-casing and splitting give startupContent "PHOTO"
                    // and startupParam "HIDDEN". Segments after the second are ignored, and
                    // without a comma startupParam stays "", so the window is not hidden.
                    string[] splitString = startupContent.Split(',');
                    if (splitString.Length > 1)
                    {
                        startupContent = splitString[0];
                        startupParam = splitString[1];
                    }

                    if (startupContent == "MOVIE")
                        Utils.StartType = Evravel.ViewUtils.ContentType.Movie;
                    else if (startupContent == "PHOTO")
                        Utils.StartType = Evravel.ViewUtils.ContentType.Photo;
                    else
                        Utils.StartType = Evravel.ViewUtils.ContentType.Music;

                    if (startupParam.ToUpper().Equals("HIDDEN"))
                        Utils.isMainWindowHidden = true;

                    DMSSetting.CreateDMSSetting();
                }
                else
                {
                    // With no user arguments, SmartShareIntro.exe is started from the startup
                    // folder with this process's id as its only argument, and this process then
                    // exits with code 0.
                    FileLogger.Instance.Log(LogLevel.DEBUG, "START SmartShareIntro");
                    Process IntroProcess = new Process();
                    IntroProcess.StartInfo.FileName = System.Windows.Forms.Application.StartupPath + "\\SmartShareIntro.exe";
                    IntroProcess.StartInfo.Arguments = Process.GetCurrentProcess().Id.ToString();
                    IntroProcess.Start();
                    System.Environment.Exit(0);
                }
            }
            catch { }

            #endregion
            // Default AnimationTimeline DesiredFrameRate 설정... 
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = 5 });
        }

        /// <summary>
        /// Logs the exception text but leaves e.Handled unchanged, so the dispatcher's default
        /// handling still applies.
        /// </summary>
        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (FileLogger.Instance != null)
                FileLogger.Instance.Log(LogLevel.DEBUG, "ABC - UnhandledException" + e.Exception.ToString());

        }

        /// <summary>
        /// Only logs; the filter arguments are not changed.
        /// </summary>
        private void Dispatcher_UnhandledExceptionFilter(object sender, DispatcherUnhandledExceptionFilterEventArgs e)
        {
            if (FileLogger.Instance != null)
                FileLogger.Instance.Log(LogLevel.DEBUG, "ABC - Dispatcher_UnhandledExceptionFilter" + e.Exception.ToString());

        }

        // Execute when the application shuts down
        private void OnExit(object sender, ExitEventArgs e)
        {
        }

        #region GlobalExceptionHandling
        /// <summary>
        /// Errors while reading the main window's DataContext, such as a null MainWindow, are
        /// swallowed, so the handler always reaches the line that marks the exception handled.
        /// </summary>
        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                var vm = App.Current.MainWindow.DataContext as ViewModels.MainViewModel;
            }
            catch (Exception)
            {
            }
            // Setting Handled to true stops WPF from treating the exception as unhandled and
            // ending the application.
            e.Handled = true;
        }
        #endregion
    }
}
