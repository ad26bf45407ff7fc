/*
 * Starts the application and keeps it to one copy per session and executable path, then reads the
 * command line to pick the start content type (Movie, Photo or Music) and whether the main window
 * starts hidden. With only the executable path as an argument, it launches SmartShareIntro.exe,
 * passes it this process id and exits. Unhandled dispatcher exceptions are logged once a content
 * type argument is present.
 */
using DMCStack;
using DMCStack.Utils;
using Evravel.ViewModels;
using Evravel.ViewUtils;
using Localization;
using SmartShare.Properties;
using SmartShare.ViewUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Evravel
{
	public partial class App : Application
	{
		/// <summary>
		/// Windows message number for device-change notifications (0x0219).
		/// </summary>
		private const int WM_DEVICECHANGE = 537;

		/// <summary>
		/// Win32 INI reader: copies the value of a section/key from the named file into the
		/// StringBuilder, up to nSize characters, or the default if it is absent.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

		[DllImport("kernel32")]
		private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

		/// <summary>
		/// The relative DLL path is resolved when isCheckSetup is first called, not at startup, so
		/// a missing DLL only fails at that call.
		/// </summary>
		[DllImport(@"Common\DLL\CheckSetup.dll")]
		public extern static bool isCheckSetup(string iniPath);

		public App()
		{
			ViewUtils.WpfSingleInstance.Make("SmartShare", this);
		}

		private void OnStartup(object sender, StartupEventArgs e)
		{
            string[] args = System.Environment.GetCommandLineArgs();

            if (System.Environment.GetCommandLineArgs().Length == 0)
            {
                return;
            }

            // Another process counts as a duplicate only when it has a different id, the same
            // session and the same executable path; on a match this copy shuts down.
            foreach (Process t in Process.GetProcessesByName("SmartShare"))
            {
                // Reading MainModule of another user's or another bitness's process can throw, so
                // such processes are skipped and the scan continues.
                try
                {
                    if (Process.GetCurrentProcess().Id != t.Id &&
                       Process.GetCurrentProcess().SessionId == t.SessionId &&
                       Process.GetCurrentProcess().MainModule.FileName == t.MainModule.FileName)
                    {
                        App.Current.Shutdown();
                        return;
                    }
                }
                catch (Exception)
                {

                }
            }
            
			// GetCommandLineArgs includes the executable path at index 0, so more than two
			// elements means separate type and visibility words, two means one "TYPE,HIDDEN" word,
			// and one means a plain launch.
			try
			{
                Utils.DataFolderAccount();

				if (System.Environment.GetCommandLineArgs().Length > 2)
				{
					Dispatcher.UnhandledExceptionFilter += Dispatcher_UnhandledExceptionFilter;
					Dispatcher.UnhandledException += Dispatcher_UnhandledException;
                    // Example: "SmartShare.exe movie hidden" gives cmd "MOVIE", so StartType is
                    // Movie and the window is hidden; any unrecognised word falls through to
                    // Music.
                    string cmd = System.Environment.GetCommandLineArgs()[1].ToUpperInvariant();

                    if (cmd == ContentType.Movie.ToString().ToUpperInvariant())
                    {
                        Utils.StartType = ContentType.Movie;
                    }
                    else if (cmd == ContentType.Photo.ToString().ToUpper())
                    {
                        Utils.StartType = ContentType.Photo;
                    }
                    else
                    {
                        Utils.StartType = ContentType.Music;
                    }
                    if (System.Environment.GetCommandLineArgs()[2].ToUpperInvariant().Equals("HIDDEN"))
                    {
                        Utils.isMainWindowHidden = true;
                    }
                    DMSSetting.CreateDMSSetting();
				}
				else if (System.Environment.GetCommandLineArgs().Length > 1)
				{
					Dispatcher.UnhandledExceptionFilter += Dispatcher_UnhandledExceptionFilter;
					Dispatcher.UnhandledException += Dispatcher_UnhandledException;

					#region Log
                    FileLogger.Instance.Log(LogLevel.Debug, "START DMC :: " + args[0]);
                    FileLogger.Instance.Log(LogLevel.Debug, "START DMC :: " + args[1]);
					#endregion

                    // Only this branch sets the UI language, from the current culture name.
                    string LangCode = Utils.GetCurrentCultureName();
                    Utils.LANG_STRING = LangCode;
					csLang.LangCode = LangCode;
					LocalizationManager.UICulture = new CultureInfo(LangCode);

                    string cmd = args[1].ToUpperInvariant();
					string hidden = "";

					// Example: "photo,hidden" is uppercased to "PHOTO,HIDDEN" and split into cmd
					// "PHOTO" and hidden "HIDDEN"; without a comma, hidden stays "" and the window
					// is shown.
					string[] dmc = cmd.Split(',');
					if (dmc.Length > 1)
					{
						cmd = dmc[0];
						hidden = dmc[1];
					}

                    if (cmd == ContentType.Movie.ToString().ToUpperInvariant())
                    {
                        Utils.StartType = ContentType.Movie;
                    }
                    else if (cmd == ContentType.Photo.ToString().ToUpper())
                    {
                        Utils.StartType = ContentType.Photo;
                    }
                    else
                    {
                        Utils.StartType = ContentType.Music;
                    }
					if (hidden.ToUpper().Equals("HIDDEN"))
					{
                        Utils.isMainWindowHidden = true;
					}

                    DMSSetting.CreateDMSSetting();
				}
				else
				{
                    FileLogger.Instance.Log(LogLevel.Debug, "START SmartShareIntro");

					// 인트로 실행 하기
					Process intro = new Process();
					intro.StartInfo.FileName = System.Windows.Forms.Application.StartupPath + @"\SmartShareIntro.exe";
					intro.StartInfo.Arguments = Process.GetCurrentProcess().Id.ToString();
					intro.Start();
					// Exit ends the process at once, so nothing below runs for a plain launch.
					Environment.Exit(0);
				}
			}
			catch
			{
			}

			// Every exception above is swallowed, so this still runs; it lowers the default
			// animation frame rate of all timelines that set no rate of their own to 5 fps.
			Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = 5 });
		}

		/// <summary>
		/// Only logs; it leaves Handled unchanged, so the exception continues to any other
		/// handlers.
		/// </summary>
		private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			if (FileLogger.Instance != null)
			{
                FileLogger.Instance.Log(LogLevel.Debug, "KJK - UnhandledException" + e.Exception.ToString());
			}
		}

		private void Dispatcher_UnhandledExceptionFilter(object sender, DispatcherUnhandledExceptionFilterEventArgs e)
		{
			if (FileLogger.Instance != null)
			{
                FileLogger.Instance.Log(LogLevel.Debug, "KJK - Dispatcher_UnhandledExceptionFilter" + e.Exception.ToString());
			}
		}

		private void OnExit(object sender, ExitEventArgs e)
		{

		}

		private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			try
			{
				MainViewModel mainViewModel = App.Current.MainWindow.DataContext as Evravel.ViewModels.MainViewModel;
			}
			catch (Exception)
			{

			}

			// Marks every dispatcher exception as handled so the application keeps running; the
			// try above keeps a null MainWindow from throwing here.
			e.Handled = true;
		}
	}
}
