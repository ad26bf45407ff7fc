/*
 * Shuts the application down when another process with the same name is running in the current
 * session, and logs any unhandled dispatcher exception before shutting down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using SmartShareOption.ViewUtils;
using DMCStack.Utils;
using System.Windows.Threading;

namespace SmartShareOption
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // The duplicate check runs only when the argument array is non-empty.
            if (Environment.GetCommandLineArgs().Length == 0)
            {
            }
            else
            {

                //多重起動チェック
                Process[] ps = Process.GetProcessesByName("SmartShareOption");
                foreach (Process p in ps)
                {
                    // A listed process may exit before its Id or SessionId is read, which can
                    // throw, so errors are ignored and the loop continues.
                    try
                    {
                        // The current process also appears in the list, so it is excluded by Id.
                        if (Process.GetCurrentProcess().Id != p.Id)
                        {
                            // Instances in other sessions do not count as duplicates.
                            if (Process.GetCurrentProcess().SessionId == p.SessionId)
                            {
                                //多重起動中なので終了させます
                                App.Current.Shutdown();
                                break;
                            }
                        }
                    }
                    catch (Exception)//すでに終了していた場合
                    {
                    }
                }
            }
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            // Handlers are attached before base.OnStartup, so exceptions raised during startup are
            // also logged.
            this.Dispatcher.UnhandledExceptionFilter += Dispatcher_UnhandledExceptionFilter;
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            base.OnStartup(e);
        }

        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            FileLogger.Instance.Log(LogLevel.OFF, "Dispatcher_UnhandledException : " + e.Exception);
            App.Current.Shutdown();
        }
        void Dispatcher_UnhandledExceptionFilter(object sender, DispatcherUnhandledExceptionFilterEventArgs e)
        {
            FileLogger.Instance.Log(LogLevel.OFF, "Dispatcher_UnhandledExceptionFilter : " + e.Exception);
            App.Current.Shutdown();
        }
    }
}
