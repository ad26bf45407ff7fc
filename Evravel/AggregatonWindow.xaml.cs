/*
 * Runs a background library aggregation pass over the media servers found on the network, then
 * closes itself. Loading the window builds a ServerManager whose callbacks fill the Servers
 * collection. When the search completes, the unique device names are checked against the saved
 * list: a match starts the daemon process and closes the window at once, otherwise the list is
 * saved and a background thread aggregates the servers one at a time. That thread and the
 * AggregationCompleted callback share serverCount and an AutoResetEvent to step through the
 * servers. A separate timer thread closes the window after about ten minutes, or once its flag is
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using System.Threading;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using DMCStack.MediaServer;
using DMCStack.MediaServerAggregation;

using Evravel.ViewUtils;
using DMCStack.Utils;

namespace Evravel
{
    /// <summary>
    /// 目錄彙總視窗
    ///       做目錄彙總動作
    /// </summary>
    /// 
    public partial class AggregationWindow : Window, IServerManagerCallback
    {
        #region Variables        
        /// <summary>
        /// Background thread running CreateLibraryXML; a new one is created only when no earlier
        /// one is alive, and it is aborted through CreateLibraryXmlRunnerAbort.
        /// </summary>
        private Thread createLibraryXmlRunner;       

        /// <summary>
        /// Servers found so far, kept unique by UniqueDeviceName; every access in this class locks
        /// on the collection because the runner thread and the server manager callbacks both use
        /// it.
        /// </summary>
        public ObservableCollection<Server> Servers
        {
            get { return _servers; }
            set { _servers = value; }
        }
        private ObservableCollection<Server> _servers = new ObservableCollection<Server>();
        private IServerManager serverManager;

        private LibraryAggregation aggregation;

        /// <summary>
        /// Handshake between the runner thread and the aggregation callback: the runner waits on it
        /// after starting one server, and each Set releases a single wait and then resets itself
        /// automatically.
        /// </summary>
        private AutoResetEvent isAggregationCompletedEvent = new AutoResetEvent(false);
        private LoggingMessageControl logger = LoggingMessageControl.Instance;  // 去記錄畫面上顯示 User 看得懂的目錄彙總進度
        /// <summary>
        /// Checked by the runner loop before each step; when true the loop sets the completion
        /// event and returns without closing the window.
        /// </summary>
        private bool b_createLibraryXmlRunnerAbort;

        /// <summary>
        /// Index of the next server in the runner's snapshot; advanced by
        /// AggregationCompleted_Callback or directly for invalid servers, and also reused as the
        /// fill index in ServerSearchComplete.
        /// </summary>
        int serverCount = 0;
        /// <summary>
        /// Latest network state, seeded in Initialization and updated by the availability callback;
        /// the runner stops aggregating once it turns false.
        /// </summary>
        private bool isNetworkAvailable;

        /// <summary>
        /// Watchdog thread running TimerThread; TimerStateus keeps it looping and Time counts its
        /// 100 ms ticks.
        /// </summary>
        private Thread timer;
        private bool TimerStateus = true;
        private Int32 Time;
        

        #endregion
        private delegate void WindowClose();

        #region Constructors
        public AggregationWindow()
        {
            InitializeComponent();

            // Created here but started only in Start, together with the server search.
            timer = new Thread(this.TimerThread);
        }

        #endregion Constructors

        #region For Aggregaton Time Out 
        /// <summary>
        /// Sleeps in 100 ms steps, so 6000 ticks is about 600 seconds, ten minutes. The loop ends
        /// either on that timeout or when another method clears TimerStateus, and in both cases the
        /// window is then closed on the UI thread.
        /// </summary>
        public void TimerThread()
        {
            while (TimerStateus) //怕出exception
            {
                Thread.Sleep(100); // 0.1秒
                Time++;

                if (Time > 6000)
                {
                    FileLogger.Instance.Log(LogLevel.DEBUG, "[AggregationWindow] Time Out");
                    break;
                }
            }

            // Close must run on the dispatcher thread, so the call is marshalled through Invoke
            // and this thread blocks until it finishes.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new AggregationWindow.WindowClose(CloseDelegate));
    
        }

        /// <summary>
        /// Sets the daemon's close event before closing so code waiting on it can resume;
        /// exceptions from Close are swallowed because this is reached from several threads and
        /// paths.
        /// </summary>
        public void CloseDelegate()
        {
            try
            {
                Daemon.isBackWindowCloseEvent.Set();
                Close();
            }
            catch { }
        }

        #endregion For Aggregaton Time Out

        /// <summary>
        /// Must run before Start, because Start uses the server manager created here; registering
        /// this window as an observer routes ServerAdded, ServerRemoved and ServerSearchComplete
        /// back to it.
        /// </summary>
        private void Initialization()
        {            
            serverManager = new ServerManager();
            serverManager.Observers.Add(this);            

            aggregation = new LibraryAggregation();
            // ItemAdded is only used to watch for a main-window request, while
            // AggregationCompleted drives the runner on to the next server.
            aggregation.ItemAdded += new EventHandler<LibraryAggregationEventArgs>(collection_ItemChanged);
            aggregation.AggregationCompleted += new AggregationCompleted(AggregationCompleted_Callback);

            isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
            // The availability event is raised off the UI thread; its handler only updates a flag
            // and calls Stop.
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkAvailabilityChanged_callback);           
        }

        /// <summary>
        /// The search reports back through the callbacks; the watchdog starts at the same time so
        /// that a search or aggregation that never finishes still ends the window.
        /// </summary>
        private void Start()
        { 
            serverManager.FindServers();    // 找 MediaServer        
            timer.Start();
        }

        /// <summary>
        /// Clearing TimerStateus lets the timer thread leave its loop and close the window; the
        /// runner thread is aborted unless Stop is being called from it.
        /// </summary>
        private void Stop()
        {
            if (timer.IsAlive)
            {
                TimerStateus = false;
            }

            CreateLibraryXmlRunnerAbort();
        }

        /// <summary>
        /// 建置線上XML
        /// </summary>
        private void CreateLibraryXML()
        { 
            // The list is copied under the lock so that servers added or removed during a long
            // aggregation do not change the set being walked.
            Server[] list;
            lock (Servers)
            {
                list = new Server[Servers.Count];
                for (int i = 0; i < Servers.Count; i++)
                {
                    // 解決讀取較慢的問題：只先copy一份Server List 做 aggregation                    
                    list[i] = Servers[i];
                }
            }

            // 快取讀檔
            int preServerCount = -1;

            // Example with three servers where the second is invalid: serverCount 0 starts server
            // 0 and waits; the callback makes it 1; server 1 is invalid, so the count becomes 2 at
            // once; server 2 is aggregated and the callback makes it 3, ending the loop.
            while (serverCount < list.Length)
            {       
                // Quit while cancel event is occured.
                if (b_createLibraryXmlRunnerAbort)
                {
                    isAggregationCompletedEvent.Set();
                    return;
                }
                else if (!isNetworkAvailable)
                {
                    // Network loss and main-window requests break out to the shared closing
                    // sequence below instead of returning.
                    isAggregationCompletedEvent.Set();
                    break;
                }
                else if (Daemon.Req_MainShowing)
                {
                    Daemon.isBackWindowCloseEvent.Set();
                    break;
                }

                // A new aggregation starts only when serverCount has moved since the last pass;
                // otherwise the loop just repeats the exit checks.
                if (preServerCount != serverCount)                             // 快取換server判斷式
                {
                    preServerCount = serverCount;
                    
                    if (serverCount >= list.Length)
                    {
                        isAggregationCompletedEvent.Set();
                        break;
                    }
                    // Server 分項

                    Server server = list[serverCount];
                    
                    if (server.IsValid())
                    {
                        aggregation.ClearServer(server, true); // 不要刪 cache xml
                        // 去讓 LibraryAggregation 做目錄彙總
                        FileLogger.Instance.Log(LogLevel.DEBUG, "Aggreageton Start : " + server.Name);
                        // Returns before aggregation finishes; completion arrives through
                        // AggregationCompleted_Callback, which advances serverCount and releases
                        // the wait below.
                        aggregation.StartAggregation(server);  // xml被寫到eventhandle, 常timeout

                        // 使目錄彙總完成再進行下一個
                        isAggregationCompletedEvent.WaitOne();
                    }
                    else
                        serverCount++;

                }

            }

            FileLogger.Instance.Log(LogLevel.DEBUG, "Aggreageton Completed");

            // Reset so that a later search starts again from the first server.
            serverCount = 0;
            Daemon.isBackWindowCloseEvent.Set();
            // Runs on this thread, so the current-thread guard in CreateLibraryXmlRunnerAbort
            // leaves it running until it reaches the close below.
            CreateLibraryXmlRunnerAbort();
            FileLogger.Instance.Log(LogLevel.DEBUG, "Aggregaton Winodw Closed");
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new AggregationWindow.WindowClose(CloseDelegate));

        }

        /// <summary>
        /// Thread.Abort raises ThreadAbortException in the target thread. A thread never aborts
        /// itself here, because this method is also called at the end of CreateLibraryXML.
        /// </summary>
        private void CreateLibraryXmlRunnerAbort()
        {
            if (createLibraryXmlRunner != null && createLibraryXmlRunner.IsAlive
                && createLibraryXmlRunner != Thread.CurrentThread)
            {
                createLibraryXmlRunner.Abort();
            }
        }

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Initialization();          // 1. 註冊 network 觀察者
            this.Start();                   // 2. Events here 開始找 MediaServer
        }

        /// <summary>
        /// On loss, the flag alone ends the runner loop at its next check, and Stop also ends the
        /// timer thread and aborts the runner.
        /// </summary>
        private void NetworkAvailabilityChanged_callback(object sender, NetworkAvailabilityEventArgs e)
        {
            isNetworkAvailable = e.IsAvailable;
            if (!isNetworkAvailable)
            {
                Stop();
            }
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
        }
        #endregion Events

        #region IServerManagerCallback members
        /// <summary>
        /// Found the server
        /// </summary>
        /// <param name="server"></param>
        public void ServerAdded(Server server) // thread not safe
        {            
            // A pending main-window request closes this window, but the server is still recorded
            // below.
            if (Daemon.Req_MainShowing)
            {
                Daemon.isBackWindowCloseEvent.Set();
                this.TimerStateus = false;                
                this.CloseDelegate();
            }
            lock (Servers)
            {
                // A server announced twice under the same UniqueDeviceName is kept only once.
                if (Servers.Where(s => s.UniqueDeviceName.Equals(server.UniqueDeviceName)).Count() == 0)
                {
                    Servers.Add(server);
                }
            }
        }
        /// <summary>
        /// Remove the server
        /// </summary>
        /// <param name="server"></param>
        public void ServerRemoved(Server server)
        {
            lock (Servers)
            {
                Server removeServer = null;
                try
                {
                    // First throws when nothing matches; the catch leaves removeServer null, so an
                    // unknown server is ignored.
                    removeServer = Servers.First(r => r.UniqueDeviceName.Equals(server.UniqueDeviceName));
                }
                catch { }
                if (removeServer != null)
                {
                    Servers.Remove(removeServer);
                }
            }
        }

        /// <summary>
        /// Server的sarch動作已完成
        /// </summary>
        public void ServerSearchComplete()
        {
            string[] originalUniqueDeviceNameList;
            string[] nameList;
            string[] ipList;
            // Any exception in the search-complete handling is swallowed, leaving the window open
            // until the watchdog closes it.
            try
            {
                if (Daemon.Req_MainShowing)
                {
                    Daemon.isBackWindowCloseEvent.Set();
                    this.TimerStateus = false;
                    this.CloseDelegate();
                }

                // 做彙總
                if (createLibraryXmlRunner == null || !createLibraryXmlRunner.IsAlive)
                {
                    // The count is used as the write index for the three arrays, so it must start
                    // at zero here, and it is reset again before the runner starts.
                    serverCount = 0;

                    lock (Servers)
                    { // 撈出所有DMS
                        originalUniqueDeviceNameList = new string[Servers.Count];
                        nameList = new string[Servers.Count];
                        ipList = new string[Servers.Count];
                        foreach (Server server in Servers)
                        {
                            originalUniqueDeviceNameList[serverCount] = server.UniqueDeviceName;  
                            nameList[serverCount] = server.Name;
                            ipList[serverCount] = server.IPAddress.ToString();
                            serverCount++;
                        }
                    }

                    // When the saved list matches these device names, no aggregation runs: the
                    // watchdog and runner are stopped, the daemon process is started and the
                    // window closes.
                    if (UserSettings.Instance.verifyDMSList(originalUniqueDeviceNameList))
                    {
                        FileLogger.Instance.Log(LogLevel.DEBUG, "[background] Cache Exist = Stopped");
                        this.TimerStateus = false;
                        Stop();
                        Daemon.isBackWindowCloseEvent.Set();
                        Daemon daemon = new Daemon();                        
                        daemon.ProcessStart();
                        this.CloseDelegate();
                        return;
                    }
                    else
                    {
                        FileLogger.Instance.Log(LogLevel.DEBUG, "[background] Cache Not Exist = Aggregation");
                        // Names and addresses are saved alongside the device names, index for
                        // index, for the next comparison.
                        UserSettings.Instance.saveDMSLIST(originalUniqueDeviceNameList, nameList, ipList);
                    }

                    serverCount = 0;
                    // to read .cache.xml and dmss' original header
                    b_createLibraryXmlRunnerAbort = false;
                    ThreadStart createLibraryXmlRunnerDelegate = new ThreadStart(this.CreateLibraryXML);
                    createLibraryXmlRunner = new Thread(createLibraryXmlRunnerDelegate);
                    // As a background thread it does not keep the process alive after the UI
                    // exits.
                    createLibraryXmlRunner.IsBackground = true;
                    createLibraryXmlRunner.Start();
                }
            }
            catch { }
        }
        #endregion IServerManagerCallback members

        /// <summary>
        /// Server's init動作完成
        /// </summary>
        /// <param name="server"></param>
        public void AggregationCompleted_Callback(Server server)    // thread not safe
        {
                // Incrementing serverCount before Set means the runner already sees the new index
                // when its wait returns.
                FileLogger.Instance.Log(LogLevel.DEBUG, "[AggregationCompleted] Server Name :" + server.Name);
                serverCount++;
                isAggregationCompletedEvent.Set();
        }

        /// <summary>
        /// Only reacts to a main-window request; if that handling throws, the daemon's close event
        /// is still set.
        /// </summary>
        private void collection_ItemChanged(object sender, LibraryAggregationEventArgs e)
        {
            try
            {
                if (Daemon.Req_MainShowing)
                {
                    Daemon.isBackWindowCloseEvent.Set();
                    this.TimerStateus = false;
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
            // Ends the watchdog loop so the timer thread finishes.
            this.TimerStateus = false;
            FileLogger.Instance.Log(LogLevel.DEBUG, "[Aggregaton Window OnClosed]");
            base.OnClosed(e);
        }

       
    }
}
