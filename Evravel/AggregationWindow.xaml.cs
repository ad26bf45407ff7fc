/*
 * Window that finds media servers on the network and, when the server list needs it, aggregates
 * each server's library on a background thread before closing itself. Loading the window creates
 * the ServerManager and LibraryAggregation, then starts discovery and a timeout thread. Discovery
 * callbacks fill Servers, and ServerSearchComplete either starts a new Daemon process or starts
 * the CreateLibraryXML runner. The runner walks a snapshot of Servers one server at a time,
 * waiting on isAggregationCompletedEvent until AggregationCompleted_Callback advances serverCount.
 * Exit paths such as the timeout, completion and a pending main-window request set
 * Daemon.isBackWindowCloseEvent and close the window on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DMCStack.MediaServer;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using Evravel.ViewUtils;



using DMCStack.Frameworks;
using DMCStack.MHPPlayer;
using DMCStack.MHP;
using CoverFlowLib;
using Evravel.Models;
using Evravel.ViewModels.Factory;
using Evravel.ViewModels;
using Microsoft.Windows.Shell;
using Evravel.Service;
using DMCStack.MediaDirectory;
using DMCStack.Device;
using Microsoft.WindowsAPICodePack.Shell;
using DMCStack.IO;
using DMCStack.Media;
using DMCStack.Device.Service;
using System.Windows.Media.Animation;


namespace Evravel
{
    public partial class AggregationWindow : Window, DMCStack.MediaServer.IServerManagerCallback
    {
        /// <summary>
        /// Servers found so far; the callbacks and the runner lock on this collection itself, so
        /// any new access from another thread should take the same lock.
        /// </summary>
        public ObservableCollection<Server> Servers
        {
            get { return _servers; }
            set { _servers = value; }
        }

        private ObservableCollection<Server> _servers = new ObservableCollection<Server>();

        private Thread createLibraryXmlRunner = null;
        private IServerManager serverManager;
        private LibraryAggregation aggregation;
        /// <summary>
        /// Auto-reset: each Set releases one WaitOne in CreateLibraryXML and then resets, so the
        /// runner waits once for each server it starts aggregating.
        /// </summary>
        private AutoResetEvent isAggregationCompletedEvent = new AutoResetEvent(false);
        private bool b_createLibraryXmlRunnerAbort = false;
        /// <summary>
        /// Shared counter: ServerSearchComplete uses it as the fill index for its arrays and then
        /// resets it to 0, while the runner uses it as the index of the current server, advanced by
        /// AggregationCompleted_Callback or by skipping an invalid server.
        /// </summary>
        private int serverCount = 0;
        private bool isNetworkAvailable;
        private delegate void WindowClose();
        private Thread timer;
        /// <summary>
        /// Counts 100 ms sleeps in TimerThread; the thread gives up once the count passes 6000,
        /// which is about 600 seconds, or ten minutes.
        /// </summary>
        private int Time = 0;
        private bool TimerStateus = true;
        private LoggingMessageControl logger = LoggingMessageControl.Instance;

        public AggregationWindow()
        {
            InitializeComponent();
            // Created here but started only in Start, after discovery has begun.
            timer = new Thread(TimerThread);
        }

        /// <summary>
        /// Runs until TimerStateus is cleared or the count passes 6000, and in both cases then
        /// closes the window, so clearing TimerStateus, as Stop and OnClosed do, also leads to a
        /// close.
        /// </summary>
        public void TimerThread()
        {
            while (TimerStateus)
            {
                Thread.Sleep(100);
                Time++;
                if (Time > 6000)
                {
                    FileLogger.Instance.Log(LogLevel.ERROR, "[AggregationWindow] Time Out");
                    break;
                }
            }
            // Close must run on the thread that owns the window, hence Dispatcher.Invoke from this
            // worker thread.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new WindowClose(CloseDelegate));
        }

        public void CloseDelegate()
        {
            try
            {
                // Signals waiters on the shared back-window event before closing; any exception
                // from Close, such as on a window already closed, is swallowed.
                Daemon.isBackWindowCloseEvent.Set();
                this.Close();
            }
            catch { }
        }

        private void Initialization()
        {
            // Registering as an observer must happen before Start calls FindServers, or the
            // ServerAdded and ServerSearchComplete callbacks would not reach this window.
            serverManager = new ServerManager();
            serverManager.Observers.Add(this);

            aggregation = new LibraryAggregation();
            aggregation.ItemAdded += new EventHandler<LibraryAggregationEventArgs>(collection_ItemChanged);
            aggregation.AggregationCompleted += new DMCStack.MediaServerAggregation.AggregationCompleted(AggregationCompleted_Callback);
            // Availability is read once here; afterwards only NetworkAvailabilityChanged_callback
            // updates it.
            isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkAvailabilityChanged_callback);
        }

        private void Start()
        {
            serverManager.FindServers();
            timer.Start();
        }

        private void Stop()
        {
            // Stopping is cooperative: the timer thread sees the cleared flag within one 100 ms
            // sleep and then closes the window.
            if (timer.IsAlive)
            {
                TimerStateus = false;
            }
            CreateLibraryXmlRunnerAbort();
        }

        private void CreateLibraryXML()
        {
            Server[] tempServers;
            // Copies Servers under the lock so servers added or removed during aggregation do not
            // change the list being walked.
            lock (Servers)
            {
                tempServers = new DMCStack.MediaServer.Server[Servers.Count];
                for (short idx = 0; idx < Servers.Count; idx++)
                {
                    tempServers[idx] = Servers[idx];
                }
            }
            int preServerCount = -1;
            // Example with three servers where the second is invalid: index 0 is aggregated and
            // the callback moves serverCount to 1; index 1 fails IsValid and is skipped to 2;
            // index 2 is aggregated, the callback moves it to 3 and the loop ends.
            while (serverCount < tempServers.Length)
            {
                // An abort request returns without the completion steps below, so the window is
                // not closed from here.
                if (b_createLibraryXmlRunnerAbort)
                {
                    isAggregationCompletedEvent.Set();
                    return;
                }

                // Losing the network ends the walk early but still runs the completion steps,
                // which close the window.
                if (!isNetworkAvailable)
                {
                    isAggregationCompletedEvent.Set();
                    break;
                }

                if (Daemon.Req_MainShowing)
                {
                    Daemon.isBackWindowCloseEvent.Set();
                    break;
                }

                // Acts only when serverCount has moved since the last pass, so a server is never
                // started twice; by the time WaitOne returns, the callback has already incremented
                // serverCount.
                if (preServerCount != serverCount)
                {
                    preServerCount = serverCount;
                    if (serverCount >= tempServers.Length)
                    {
                        isAggregationCompletedEvent.Set();
                        break;
                    }

                    Server server = tempServers[serverCount];
                    if (server.IsValid())
                    {
                        aggregation.ClearServer(server, true);
                        FileLogger.Instance.Log(LogLevel.ERROR, "Aggreageton Start : " + server.Name);
                        aggregation.StartAggregation(server);
                        // Blocks the runner until AggregationCompleted_Callback signals that this
                        // server is done.
                        isAggregationCompletedEvent.WaitOne();
                    }
                    else
                    {
                        serverCount++;
                    }
                }
            }
            FileLogger.Instance.Log(LogLevel.ERROR, "Aggreageton Completed");
            // Reset so a later search starts again from the first server.
            serverCount = 0;
            Daemon.isBackWindowCloseEvent.Set();
            CreateLibraryXmlRunnerAbort();
            FileLogger.Instance.Log(LogLevel.ERROR, "Aggregaton Winodw Closed");
            // Called through the dispatcher, since this runs on a worker thread.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new WindowClose(CloseDelegate));
        }

        private void CreateLibraryXmlRunnerAbort()
        {
            // The current-thread check stops the runner from aborting itself when it calls this at
            // the end of CreateLibraryXML.
            if (createLibraryXmlRunner != null && createLibraryXmlRunner.IsAlive
                && createLibraryXmlRunner != Thread.CurrentThread)
            {
                createLibraryXmlRunner.Abort();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Initialization();
            Start();
        }

        /// <summary>
        /// When the network drops, Stop ends the timer thread, which then closes the window, and
        /// aborts the runner; regaining the network only updates the flag.
        /// </summary>
        void NetworkAvailabilityChanged_callback(object sender, NetworkAvailabilityEventArgs e)
        {
            isNetworkAvailable = e.IsAvailable;
            if (isNetworkAvailable == true)
            {
                return;
            }
            Stop();
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
        }

        #region IServerManagerCallback

        /// <summary>
        /// A pending main-window request closes this window, yet the server is still recorded
        /// below; servers are keyed by UniqueDeviceName, so a repeated announcement of the same
        /// device is ignored.
        /// </summary>
        public void ServerAdded(Server server)
        {
            if (Daemon.Req_MainShowing)
            {
                Daemon.isBackWindowCloseEvent.Set();
                TimerStateus = false;
                CloseDelegate();
            }

            lock (Servers)
            {
                if (Servers.Where(s => s.UniqueDeviceName.Equals(server.UniqueDeviceName)).Count() == 0)
                {
                    Servers.Add(server);
                }
            }
        }

        public void ServerRemoved(Server server)
        {
            Server tempServer = null;
            lock (Servers)
            {
                tempServer = null;
                try
                {
                    // First throws when no server matches; the empty catch then leaves tempServer
                    // null and nothing is removed.
                    tempServer = Servers.Where(r => r.UniqueDeviceName.Equals(server.UniqueDeviceName)).First();
                }
                catch { }
                if (tempServer != null)
                {
                    Servers.Remove(tempServer);
                }
            }                
        }

        public void ServerSearchComplete()
        {
            // Arrays are sized under the lock, so a server added meanwhile cannot overflow them.
            string[] originalUniqueDeviceNameList;
            string[] nameList;
            string[] ipList;
            try
            {
                if (Daemon.Req_MainShowing)
                {
                    Daemon.isBackWindowCloseEvent.Set();
                    TimerStateus = false;
                    CloseDelegate();
                }

                // A search that completes while a runner is still alive is ignored, so at most one
                // runner exists at a time.
                if (createLibraryXmlRunner == null || !createLibraryXmlRunner.IsAlive)
                {
                    serverCount = 0;
                    lock (Servers)
                    {
                        originalUniqueDeviceNameList = new string[Servers.Count];
                        nameList = new string[Servers.Count];
                        ipList = new string[Servers.Count];
                        foreach (Server i in Servers)
                        {
                            originalUniqueDeviceNameList[serverCount] = i.UniqueDeviceName;
                            nameList[serverCount] = i.Name;
                            ipList[serverCount] = i.IPAddress.ToString();
                            serverCount++;
                        }
                    }

                    // When UserSettings accepts the current device-name list, no aggregation runs:
                    // the window stops, starts a new Daemon process and closes. Otherwise the
                    // names and IP addresses are saved and aggregation starts.
                    if (UserSettings.Instance.verifyDMSList(originalUniqueDeviceNameList) == true)
                    {
                        FileLogger.Instance.Log(LogLevel.ERROR, "[background] Cache Exist = Stopped");
                        TimerStateus = false;
                        Stop();
                        Daemon.isBackWindowCloseEvent.Set();
                        Daemon cDaemon = new Evravel.ViewUtils.Daemon();
                        cDaemon.ProcessStart();
                        CloseDelegate();
                        return;
                    }
                    else
                    {
                        FileLogger.Instance.Log(LogLevel.ERROR, "[background] Cache Not Exist = Aggregation");
                        UserSettings.Instance.saveDMSLIST(originalUniqueDeviceNameList, nameList, ipList); 
                    }

                    // The runner is started only when the list changed.
                    serverCount = 0;
                    b_createLibraryXmlRunnerAbort = false;
                    ThreadStart createLibraryXmlThreadStart = new ThreadStart(CreateLibraryXML);
                    createLibraryXmlRunner = new Thread(createLibraryXmlThreadStart);
                    createLibraryXmlRunner.IsBackground = true;
                    createLibraryXmlRunner.Start();
                }
            }
            catch { }

           
        }

        #endregion

        #region IAggregationCompletedCallback

        /// <summary>
        /// Incrementing serverCount before Set is what lets the runner move to the next server when
        /// its WaitOne returns.
        /// </summary>
        public void AggregationCompleted_Callback(Server server)
        {
            FileLogger.Instance.Log(LogLevel.ERROR, "[AggregationCompleted] Server Name :" + server.Name);
            serverCount++;
            isAggregationCompletedEvent.Set();
        }

        #endregion

        /// <summary>
        /// Each item added during aggregation rechecks for a main-window request; if closing
        /// throws, the back-window event is still set.
        /// </summary>
        private void collection_ItemChanged(object sender, LibraryAggregationEventArgs e)
        {

            try
            {
                if (Daemon.Req_MainShowing)
                {
                    Daemon.isBackWindowCloseEvent.Set();
                    TimerStateus = false;
                    CloseDelegate();
                }
            }
            catch
            {
                Daemon.isBackWindowCloseEvent.Set();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Clearing the flag ends the timer thread, so it does not outlive the window.
            TimerStateus = false;
            FileLogger.Instance.Log(LogLevel.ERROR, "[Aggregaton Window OnClosed]");
            base.OnClosed(e);
        }

    }	// END ::: PUBLIC Partial Class AggregationWindow 
}
