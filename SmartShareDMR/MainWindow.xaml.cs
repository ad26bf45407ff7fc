/*
 * Builds and wires the main player window. The constructor attaches handlers to the background
 * workers, the Windows Forms message filter and the power-mode event. It then restores size,
 * position and the playlist panel from config.ini, creates the renderer service control from the
 * device name and guid in config.xml, and hosts the media player control. Last it sets the
 * subtitle folder, timers, volume, mute and localized tooltips, and adds the top, bottom and
 * loading overlays. Later steps read state set by earlier ones: playlist_click sizes the player,
 * and public_language_lan feeds the tooltips and overlays. The timer tick handler starts
 * TEMP_PLAY_DOUBLECK on every second tick when multy_play_check is set.
 */
using Microsoft.Win32;
using FullscreenUser;
using LibMediaRenderer;
using MediaPlayerCtrl;
using SmartShareDMR.Control;
using SmartShareDMR.subtitledownload;
using SmartShareDMR.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Forms = System.Windows.Forms;

namespace SmartShareDMR
{
  public partial class MainWindow : Window, IComponentConnector, IStyleConnector
  {
    private regedit regedit_io = new regedit();
    private systemIO system_io = new systemIO();
    private language language_io = new language();
    private logwrite LOG = new logwrite();
    private Base64 EncodingTxt = new Base64();
    private SubTitleDownload subPath = new SubTitleDownload();
    private writePrivate writeprivate = new writePrivate();
    private Url_error_check url_error_check = new Url_error_check();
    private config_func config_read = new config_func();
    private DMRPlayList dmrplaylist_XML = new DMRPlayList();
    private Fileattribute fileatt = new Fileattribute();
    private Extension_list extension_list = new Extension_list();
    /// <summary>
    /// Each worker gets its handlers once in the constructor; RunWorkerAsync elsewhere runs the
    /// DoWork handler on a pool thread, and the completion handler runs back on the thread that
    /// started it.
    /// </summary>
    private BackgroundWorker bworker = new BackgroundWorker();
    private BackgroundWorker bworker_play = new BackgroundWorker();
    private BackgroundWorker bworker_playing = new BackgroundWorker();
    private BackgroundWorker DMRREQ_PLAYCONTENT_BW = new BackgroundWorker();
    private BackgroundWorker DMRREQ_PLAYCONTENTLIST_BW = new BackgroundWorker();
    private BackgroundWorker TEMP_PLAY_DOUBLECK = new BackgroundWorker();
    private BackgroundWorker NULL_Duration_value = new BackgroundWorker();
    /// <summary>
    /// Registered with the Windows Forms message loop in the constructor; its MessageFilterEvent is
    /// handled by filter_MessageFilterEvent.
    /// </summary>
    private MainWindow.MessageFilter filter = new MainWindow.MessageFilter();
    /// <summary>
    /// dispatchTimer, Mouse_hide_Timer and Playlist_Add_Mod_Timer get a tick handler and a
    /// one-second interval in the constructor, but none is started there.
    /// </summary>
    private DispatcherTimer dispatchTimer = new DispatcherTimer();
    private DispatcherTimer playOffTimer = new DispatcherTimer();
    private DispatcherTimer Mouse_hide_Timer = new DispatcherTimer();
    private DispatcherTimer Playlist_Add_Mod_Timer = new DispatcherTimer();
    /// <summary>
    /// The three overlay hosts go into view_video_area after the player host, aligned top, bottom
    /// and center, and start collapsed.
    /// </summary>
    private System.Windows.Forms.Integration.WindowsFormsHost host_mousermove_top = new System.Windows.Forms.Integration.WindowsFormsHost();
    private System.Windows.Forms.Integration.WindowsFormsHost host_mousermove_down = new System.Windows.Forms.Integration.WindowsFormsHost();
    private System.Windows.Forms.Integration.WindowsFormsHost host_mousermove_load = new System.Windows.Forms.Integration.WindowsFormsHost();
    public bool Matadata_value_check = true;
    private ObservableCollection<LibraryContainer> queueList = new ObservableCollection<LibraryContainer>();
    public List<string> mouse_time_list = new List<string>();
    private readonly DispatcherTimer autoScroll = new DispatcherTimer();
    private ObservableCollection<LibraryContainer> hitResultList = new ObservableCollection<LibraryContainer>();
    private ObservableCollection<LibraryContainer> hitResultList_CheckBox = new ObservableCollection<LibraryContainer>();
    public List<double> MouseMoveList = new List<double>();
    private Dmr_error_info error_info = new Dmr_error_info();

    /// <summary>
    /// Marked unsafe because the service control takes raw pointers pinned further down. The work
    /// is split into several try blocks, so a failure in one stage is logged or dropped and the
    /// later stages still run. The overlay setup at the end sits outside any try, so an exception
    /// there leaves the constructor.
    /// </summary>
    public unsafe MainWindow()
    {
        // Must run first, because every named element used below, such as play_list_grid,
        // view_video_area and the buttons, is created here.
        InitializeComponent();
        LOG.write("MainWindow ", "test Log => InitializeComponent");

        try
        {
            // The three filter calls share one try: if one throws, the calls after it are skipped,
            // the exception is logged, and worker wiring still goes ahead.
            try
            {
                MainWindow.ChangeWindowMessageFilter(3004U, 1U);
                LOG.write("MainWindow ", "test Log => ChangeWindowMessageFilter 1");
                MainWindow.ChangeWindowMessageFilter(3005U, 1U);
                LOG.write("MainWindow ", "test Log => ChangeWindowMessageFilter 2");
                MainWindow.ChangeWindowMessageFilter(3006U, 1U);
                LOG.write("MainWindow ", "test Log => ChangeWindowMessageFilter 3");
            }
            catch (Exception ex)
            {
                LOG.write("MainWindow Exception ", ex.ToString());
            }

            // The handlers are attached before any worker can be started, so the first
            // RunWorkerAsync always finds its DoWork and completion handlers in place.
            this.bworker.DoWork += new DoWorkEventHandler(this.bw_DoWork);
            LOG.write("MainWindow ", "test Log => bworker doWork");
            this.bworker.ProgressChanged += new ProgressChangedEventHandler(this.bw_ProgressChanged);
            LOG.write("MainWindow ", "test Log => bworker ProgressChanged");
            this.bworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bw_RunWorkerCompleted);
            LOG.write("MainWindow ", "test Log => bworker RunWorkerCompleted");
            this.bworker_play.DoWork += new DoWorkEventHandler(this.bw_bworker_play);
            LOG.write("MainWindow ", "test Log => bworker_play DoWork");
            this.bworker_play.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bworker_play_RunWorkerCompleted);
            LOG.write("MainWindow ", "test Log => bworker_play RunWorkerCompleted");
            this.bworker_playing.DoWork += new DoWorkEventHandler(this.bw_bworker_playing);
            LOG.write("MainWindow ", "test Log => bworker_playing DoWork");
            this.bworker_playing.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bworker_playing_RunWorkerCompleted);
            LOG.write("MainWindow ", "test Log => bworker_playing RunWorkerCompleted");
            this.DMRREQ_PLAYCONTENT_BW.DoWork += new DoWorkEventHandler(this.bw_DMRREQ_PLAYCONTENT);
            LOG.write("MainWindow ", "test Log => DMRREQ_PLAYCONTENT_BW DoWork");
            this.DMRREQ_PLAYCONTENT_BW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.DMRREQ_PLAYCONTENT_BW_RunWorkerCompleted);
            LOG.write("MainWindow ", "test Log => DMRREQ_PLAYCONTENT_BW RunWorkerCompleted");
            this.DMRREQ_PLAYCONTENTLIST_BW.DoWork += new DoWorkEventHandler(this.bw_DMRREQ_PLAYCONTENTLIST);
            LOG.write("MainWindow ", "test Log => DMRREQ_PLAYCONTENTLIST_BW DoWork");
            this.DMRREQ_PLAYCONTENTLIST_BW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.DMRREQ_PLAYCONTENTLIST_BW_RunWorkerCompleted);
            LOG.write("MainWindow ", "test Log => DMRREQ_PLAYCONTENTLIST_BW RunWorkerCompleted");
            this.TEMP_PLAY_DOUBLECK.DoWork += new DoWorkEventHandler(this.TEMP_PLAY_DOUBLECK_DoWork);
            LOG.write("MainWindow ", "test Log => TEMP_PLAY_DOUBLECK DoWork");
            this.TEMP_PLAY_DOUBLECK.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.TEMP_PLAY_DOUBLECK_RunWorkerCompleted);
            LOG.write("MainWindow ", "test Log => TEMP_PLAY_DOUBLECK RunWorkerCompleted");
            this.NULL_Duration_value.DoWork += new DoWorkEventHandler(this.NULL_Duration_value_DoWork);
            LOG.write("MainWindow ", "test Log => NULL_Duration_value RunWorkerCompleted");
            this.NULL_Duration_value.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.NULL_Duration_value_RunWorkerCompleted);
            LOG.write("MainWindow ", "test Log => NULL_Duration_value RunWorkerCompleted");
            this.filter.MessageFilterEvent += new MainWindow.MessageFilter.MessageFilterEventHandle(this.filter_MessageFilterEvent);
            LOG.write("MainWindow ", "test Log => MessageFilterEvent filter_MessageFilterEvent");
            // AddMessageFilter puts the filter into the Windows Forms message loop, so it sees
            // messages dispatched through that loop before they reach their controls.
            System.Windows.Forms.Application.AddMessageFilter(this.filter);
            LOG.write("MainWindow ", "test Log => AddMessageFilter filter");
            // PowerModeChanged is a static event, so this subscription keeps a reference to the
            // window for the life of the process unless it is removed.
            Microsoft.Win32.SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(this.SystemEvents_PowerModeChanged);
            LOG.write("MainWindow ", "test Log => SystemEvents.PowerModeChanged SystemEvents_PowerModeChanged");
        }
        catch (Exception ex)
        {
            LOG.write("MainWindow Exception ", ex.ToString());
        }

        // Screen metrics are truncated to int here, before the layout restore. dual_screen_height
        // is reused below as the Left value in the Max case: a virtual screen 1080 high gives Left
        // 540.
        dual_screen_x = (int)SystemParameters.WorkArea.X;
        LOG.write("MainWindow ", "test Log => Get SystemParameters.WorkArea.X");
        dual_screen_width = (int)SystemParameters.WorkArea.Width;
        LOG.write("MainWindow ", "test Log => Get SystemParameters.WorkArea.Width");
        dual_screen_height = (int)SystemParameters.VirtualScreenHeight;
        LOG.write("MainWindow ", "test Log => Get SystemParameters.VirtualScreenHeight");
        dual_screen_host_top_widht = (int)SystemParameters.VirtualScreenWidth;
        LOG.write("MainWindow ", "test Log => Get SystemParameters.VirtualScreenWidth");

        try
        {
            // The current monitor count is compared with the count saved in config.ini. A mismatch
            // means the saved coordinates may not fit the current screens, so the window is
            // centered at 850 wide instead.
            this.dual_screen_count = Forms.Screen.AllScreens.Length;
            LOG.write("MainWindow ", "test Log => Get System.Windows.Forms.Screen.AllScreens.Length");
            if (File.Exists(this.system_io.DmrplaylistApplicationDirectory + "\\config.ini"))
            {
                LOG.write("MainWindow ", "test Log => File.Exists(system_io.DmrplaylistApplicationDirectory + config.ini) == true");
                // All seven values come from the APPLICATION section. strRight holds PosLeft and
                // becomes Left; strTop holds PosRight and becomes Top.
                string strWinWidth = writeprivate.G_IniReadValue("APPLICATION", "PosWidth", this.system_io.DmrplaylistApplicationDirectory + "\\config.ini");
                string strWinHeight = writeprivate.G_IniReadValue("APPLICATION", "PosHeight", this.system_io.DmrplaylistApplicationDirectory + "\\config.ini");
                string strRight = writeprivate.G_IniReadValue("APPLICATION", "PosLeft", this.system_io.DmrplaylistApplicationDirectory + "\\config.ini");
                string strTop = writeprivate.G_IniReadValue("APPLICATION", "PosRight", this.system_io.DmrplaylistApplicationDirectory + "\\config.ini");
                string strPlChecked = writeprivate.G_IniReadValue("APPLICATION", "PlayListCheck", this.system_io.DmrplaylistApplicationDirectory + "\\config.ini");
                string strWinState = writeprivate.G_IniReadValue("APPLICATION", "WindowState", this.system_io.DmrplaylistApplicationDirectory + "\\config.ini");
                string strMonitorCount = writeprivate.G_IniReadValue("APPLICATION", "Dual_screen_count", this.system_io.DmrplaylistApplicationDirectory + "\\config.ini");

                // A saved Max state ignores the stored size and position: the window opens 850
                // wide with the playlist collapsed, Left at half the virtual screen height and Top
                // at 200.
                if (strWinState == "Max")
                {
                    this.Width = 850.0;
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    this.play_list_grid.Visibility = Visibility.Collapsed;
                    this.Left = this.dual_screen_height / 2;
                    this.Top = 200.0;
                }
                else if (this.dual_screen_count == int.Parse(strMonitorCount))
                {
                    // The saved width excludes the 348-pixel playlist panel, so it is added back
                    // and both view margins reserve 348 on the right. A saved width of 800 gives
                    // Width 1148 and MinWidth 848.
                    if (bool.Parse(strPlChecked))
                    {
                        this.MinWidth = 848.0;
                        this.Width = double.Parse(strWinWidth) + 348.0;
                        this.Height = double.Parse(strWinHeight);
                        this.Left = double.Parse(strRight);
                        this.Top = double.Parse(strTop);
                        this.view_bottom.Margin = new Thickness(0.0, 0.0, 348.0, 18.0);
                        this.view_center.Margin = new Thickness(0.0, 38.0, 348.0, 84.0);
                        this.playlist_view_top.Visibility = Visibility.Visible;
                        this.playlist_line.Visibility = Visibility.Visible;
                        this.play_list_grid.Visibility = Visibility.Visible;
                        this.playlist_btn_open.Visibility = Visibility.Collapsed;
                        this.playlist_btn_close.Visibility = Visibility.Visible;
                        this.playlist_click = true;
                    }
                    else
                    {
                        // With the playlist closed, the saved width is used as is and the margins
                        // reserve no right-hand space for the panel.
                        this.MinWidth = 500.0;
                        this.view_bottom.Margin = new Thickness(0.0, 0.0, 0.0, 18.0);
                        this.view_center.Margin = new Thickness(0.0, 38.0, 0.0, 84.0);
                        this.playlist_view_top.Visibility = Visibility.Collapsed;
                        this.playlist_line.Visibility = Visibility.Collapsed;
                        this.play_list_grid.Visibility = Visibility.Collapsed;
                        this.playlist_btn_open.Visibility = Visibility.Visible;
                        this.playlist_btn_close.Visibility = Visibility.Collapsed;
                        this.Width = double.Parse(strWinWidth);
                        this.Height = double.Parse(strWinHeight);
                        this.Left = double.Parse(strRight);
                        this.Top = double.Parse(strTop);
                        this.playlist_click = false;
                    }
                }
                else
                {
                    // Monitor count changed: the default layout is used, but Left and Top are not
                    // set.
                    this.Width = 850.0;
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    this.play_list_grid.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // No config.ini: default 850-wide layout at Left 500, Top 200, with the playlist
                // collapsed.
                LOG.write("MainWindow ", "test Log => File.Exists(system_io.DmrplaylistApplicationDirectory + config.ini) == false");
                this.Width = 850.0;
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                this.play_list_grid.Visibility = Visibility.Collapsed;
                LOG.write("config.ini null", "config.ini null");
                this.Left = 500.0;
                this.Top = 200.0;
            }
        }
        catch (Exception ex)
        {
            // Reached on any parse failure. Values assigned before the throw, such as MinWidth,
            // the margins or Left, keep what was set; only Width, the startup location and the
            // playlist visibility are reset.
            this.Width = 850.0;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.play_list_grid.Visibility = Visibility.Collapsed;
            LOG.write("MainWindow_remember_rewind_form_Error", ex.ToString());
        }

        try
        {
            // config_file_null runs when config.xml is missing, before DeviceName and DeviceGuid
            // are read from it.
            if (!System.IO.File.Exists(this.system_io.DmrplaylistApplicationDirectory + "\\config.xml"))
                this.config_read.config_file_null();
            m_devicename = this.config_read.DeviceName("DeviceName");
            m_guid = this.config_read.DeviceGuid("DeviceGuid");
            LOG.write("new device name", m_devicename);
            LOG.write("new m_guid name", m_guid);
            // The device name and guid go to the native constructor as UTF-8 bytes, while the log
            // folder is passed as the string's own UTF-16 characters.
            UTF8Encoding utF8Encoding = new UTF8Encoding();
            byte[] bytes1 = utF8Encoding.GetBytes(m_devicename + "\0");
            byte[] bytes2 = utF8Encoding.GetBytes(m_guid + "\0");
            string logwirteApplicationDirectory = this.system_io.logwirteApplicationDirectory;
            // The log folder is written to the registry value Logpath before the service control
            // is created.
            this.regedit_io.fctSetRegStr("GALRALIO\\SELSALIO Smart Share", "Logpath",
                this.system_io.logwirteApplicationDirectory);

            // fixed pins both arrays so the garbage collector cannot move them while the
            // constructor reads them. The pointers are valid only inside these blocks, so the
            // control must be built here.
            fixed (byte* numPtr1 = bytes1)
            fixed (byte* numPtr2 = bytes2)
            {
                // The byte arrays are passed as signed-byte pointers, each ending in the zero byte
                // that ends a C string for the constructor.
                sbyte* deviceName = (sbyte*)numPtr1;
                sbyte* guidName = (sbyte*)numPtr2;
                fixed (char* chPtr = logwirteApplicationDirectory)
                {
                    this.m_DMRServiceCtrl = new DMRServiceCtrl(deviceName, guidName, chPtr);
                    // The nine renderer requests are routed to the Renderer_ handlers. They are
                    // attached before StartService is called below.
                    this.m_DMRServiceCtrl.Play += new DMRServiceCtrl.PlayDelegate(this.Renderer_Play);
                    this.m_DMRServiceCtrl.SetAVTransportURI += new DMRServiceCtrl.SetAVTransportURIDelegate(this.Renderer_SetAVTransportURI);
                    this.m_DMRServiceCtrl.Stop += new DMRServiceCtrl.StopDelegate(this.Renderer_Stop);
                    this.m_DMRServiceCtrl.GetPositionInfo += new DMRServiceCtrl.GetPositionInfoDelegate(this.Renderer_PositionInfo);
                    this.m_DMRServiceCtrl.Pause += new DMRServiceCtrl.PauseDelegate(this.Renderer_Pause);
                    this.m_DMRServiceCtrl.SetVolume += new DMRServiceCtrl.SetVolumeDelegate(this.Renderer_SetVolume);
                    this.m_DMRServiceCtrl.GetVolume += new DMRServiceCtrl.GetVolumeDelegate(this.Renderer_GetVolume);
                    this.m_DMRServiceCtrl.Seek += new DMRServiceCtrl.SeekDelegate(this.Renderer_Seek);
                    this.m_DMRServiceCtrl.SetMute += new DMRServiceCtrl.SetMuteDelegate(this.Renderer_SetMute);
                }
            }

            System.Windows.Forms.Integration.WindowsFormsHost windowsFormsHost = new System.Windows.Forms.Integration.WindowsFormsHost();
            try
            {
                // The player gets the video area's size: window width minus the 348-pixel panel
                // when the playlist is open, and window height minus 140. A 1148x600 window with
                // the playlist open gives Player(800, 460, 50).
                double num = 0.0;
                if (this.playlist_click)
                    num = this.Width - 348.0;
                else
                    num = this.Width;
                this.m_Player = new Player((int)num, (int)(this.Height - 140.0), 50);
                this.m_Player.Dock = Forms.DockStyle.Fill;
                this.m_Player.PlayStateChange += new Player.EventHandlerPlayStateChange(this.PlayerStateChange);
                this.m_Player.PlaySystemKeyUp += new Player.EventHandlerSystemKeyUp(this.PlaySystemKeyUp);
                this.m_Player.MediaError += new Player.EventHandlerMediaError(this.MediaError);
                this.m_Player.SetLogFolderPath(this.system_io.logwirteApplicationDirectory);
                this.m_Player.DefaultAlbumArtURI = "./image/DefaultAudioAlbumArt.jpg";
                this.m_Player.SetLogoPath("./image/player_logo.png");
                this.m_Player.EnableContextMenu(false);
                this.m_Player.AutoSize = false;
                this.m_Player.AutoScaleMode = Forms.AutoScaleMode.None;
            }
            catch (Exception ex)
            {
                this.LOG.write("m_DMRServiceCtrl.m_Player_error()", ex.ToString());
            }
            // The player is the first child of view_video_area; the overlays added later follow it
            // in the same panel.
            windowsFormsHost.Child = this.m_Player;
            this.view_video_area.Children.Add(windowsFormsHost);
            this.m_Player.Initialize();
            // Only a return of 0 is logged as started. TransportState is set to STOPPED whatever
            // StartService returns.
            if (this.m_DMRServiceCtrl.StartService() == 0)
                this.LOG.write("m_DMRServiceCtrl.IsStartService()", "start");
            this.m_DMRServiceCtrl.TransportState = TRANSPORT_STATE.STOPPED;
        }
        catch
        {
        }

        try
        {
            // The window starts minimized after layout restore, so the restored size and position
            // apply when it is shown.
            WindowState = WindowState.Minimized;
            this.btnItemrepeat_single_On.Visibility = Visibility.Collapsed;
            csCommon csCommon = new csCommon();
            this.m_OsVersion = csCommon.GetOSVersion();
            this.LOG.write("OS Version : " + this.m_OsVersion + ", " + csCommon.GetPlatform().ToString() + ", " + csCommon.GetMajor().ToString() + ", " + csCommon.GetMinor().ToString());
            // On an OS version string containing "XP", the subtitle folder is built from the first
            // three characters of the common application data path, its drive root, plus a fixed
            // folder.
            if (this.m_OsVersion.Contains("XP"))
            {
                this.public_subpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                this.public_subpath = this.public_subpath.Substring(0, 3) + "\\ProgramData\\SELSALIO Software\\SELSALIO Smart Share\\subtitles";
                if (!Directory.Exists(this.public_subpath))
                {
                    Directory.CreateDirectory(this.public_subpath);
                    this.LOG.write(" Directory.CreateDirectory_subtitle", this.public_subpath);
                }
            }
            else
            {
                // On other versions the fixed folder is appended under the common application data
                // path. In both cases the directory is created only if it is missing, and the
                // creation is logged.
                this.public_subpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                this.public_subpath += "\\SELSALIO Software\\SELSALIO Smart Share\\subtitles";
                if (!Directory.Exists(this.public_subpath))
                {
                    Directory.CreateDirectory(this.public_subpath);
                    this.LOG.write(" Directory.CreateDirectory_subtitle", this.public_subpath);
                }
            }
            this.LOG.write("System Get_OSVersion : ", this.m_OsVersion);
            // The three timers get one-second intervals but are left stopped.
            this.dispatchTimer.Tick += new EventHandler(this.dispatchTimer_Tick);
            this.dispatchTimer.Interval = new TimeSpan(0, 0, 1);
            this.Mouse_hide_Timer.Tick += new EventHandler(this.Mouse_hide_Timer_Tick);
            this.Mouse_hide_Timer.Interval = new TimeSpan(0, 0, 1);
            this.Playlist_Add_Mod_Timer.Tick += new EventHandler(this.Playlist_Add_Mod_Timer_Tick);
            this.Playlist_Add_Mod_Timer.Interval = new TimeSpan(0, 0, 1);
            this.normal_btn.Visibility = Visibility.Collapsed;
            this.image_pause_btn.Visibility = Visibility.Collapsed;
            this.bottom_label_position.Visibility = Visibility.Collapsed;
            this.bottom_label_duration.Visibility = Visibility.Collapsed;
            this.btnItemrepeat_On.Visibility = Visibility.Collapsed;
            this.btnItemrandom_On.Visibility = Visibility.Collapsed;
            this.resourceDir = new ResourceDictionary();
            // The user-selected language name is run through CultureInfo before it is passed to
            // language_xml. An unknown name throws, which skips the rest of this block.
            this.public_language_lan = this.language_io.language_xml(new CultureInfo(this.system_io.g_Get_UserSelectedLanguage()).ToString());
            // Volume and mute are restored from the registry; any nonzero mute value counts as
            // muted.
            int num1 = this.regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "dmr_volume", 50);
            int num2 = this.regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "dmr_mute", 0);
            this.slider_volume.Value = num1;
            // The mute tooltip is set here from locmuteon and locmuteoff, but those are only
            // loaded in the tooltip block below, which then replaces this tooltip with locMute
            // whatever the mute state.
            if (num2 == 0)
            {
                this.m_Player.Mute = false;
                this.image_mute_btn.IsChecked = new bool?(false);
                this.image_mute_btn.ToolTip = this.locmuteon;
            }
            else
            {
                this.m_Player.Mute = true;
                this.image_mute_btn.IsChecked = new bool?(true);
                this.image_mute_btn.ToolTip = this.locmuteoff;
            }
            this.image_play_btn.IsEnabled = true;
            this.image_pause_btn.IsEnabled = true;
            this.image_stop_btn.IsEnabled = true;
            this.image_next_btn.IsEnabled = true;
            this.image_prev_btn.IsEnabled = true;
            // On XP the pin button is hidden and the window and video backgrounds are painted
            // black.
            if (this.m_OsVersion.Contains("XP"))
            {
                this.pin_btn.Visibility = Visibility.Collapsed;
                this.Main.Background = System.Windows.Media.Brushes.Black;
                this.view_video_area.Background = System.Windows.Media.Brushes.Black;
            }
            else
                this.pin_btn.Visibility = Visibility.Visible;
            // dmr_media_info is reset to 0 on every start.
            this.regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_media_info", 0);
        }
        catch
        {
        }

        try
        {
            // Every tooltip comes from the first list element. An empty list throws
            // ArgumentOutOfRangeException, which is logged below, and the later assignments in
            // this block are skipped.
            List<btnTooltip> btnTooltipList = this.language_io.Button_Tooltip_menu(this.public_language_lan);
            this.locItems = btnTooltipList[0].locItems;
            this.pin_btn.ToolTip = btnTooltipList[0].locShowPin;
            this.playlist_btn_open.ToolTip = btnTooltipList[0].locShowPl;
            this.playlist_btn_close.ToolTip = btnTooltipList[0].locHidePl;
            this.Pl_allSelect_item = btnTooltipList[0].locSelectAll;
            this.btnItemDelete.ToolTip = btnTooltipList[0].locRemove;
            this.btnItemrepeat_Off.ToolTip = btnTooltipList[0].locRepeatOff;
            this.btnItemrepeat_On.ToolTip = btnTooltipList[0].locRepeatOn;
            this.btnItemrandom_Off.ToolTip = btnTooltipList[0].locShuffleOff;
            this.btnItemrandom_On.ToolTip = btnTooltipList[0].locShuffleOn;
            this.slider_seek_video.ToolTip = btnTooltipList[0].locSeek;
            this.image_play_btn.ToolTip = btnTooltipList[0].locPlay;
            this.image_pause_btn.ToolTip = btnTooltipList[0].locPause;
            this.image_stop_btn.ToolTip = btnTooltipList[0].locStop;
            this.image_prev_btn.ToolTip = btnTooltipList[0].locPrev;
            this.image_next_btn.ToolTip = btnTooltipList[0].locNext;
            this.image_mute_btn.ToolTip = btnTooltipList[0].locMute;
            // locmuteon takes the locMute text and locmuteoff the locSound text; the mute block
            // above assigns them as tooltips depending on the mute state.
            this.locmuteon = btnTooltipList[0].locMute;
            this.locmuteoff = btnTooltipList[0].locSound;
            this.btnItemrepeat_single_On.ToolTip = btnTooltipList[0].locRepeatsingle;
        }
        catch (Exception ex)
        {
            LOG.write("main tooltip excetion", ex.ToString());
        }
        // The overlays are built after public_language_lan is set, because the top and bottom
        // controls take it in their constructors.
        this.Control_top = new UserControl_view_top(this.public_language_lan);
        this.Control_top.Dock = Forms.DockStyle.Fill;
        this.Control_top.event_top_btn += new UserControl_view_top.EventHandlerBtn(this.event_top);
        // Added after the player host and collapsed until shown.
        this.host_mousermove_top.VerticalAlignment = System.Windows.VerticalAlignment.Top;
        this.host_mousermove_top.Child = this.Control_top;
        this.view_video_area.Children.Add(this.host_mousermove_top);
        this.host_mousermove_top.Visibility = Visibility.Collapsed;
        this.Control_bottom = new UserControl_view_bottom(this.public_language_lan);
        this.Control_bottom.Dock = Forms.DockStyle.Fill;
        this.Control_bottom.event_down_btn += new UserControl_view_bottom.EventHandlerBtn(this.event_down);
        this.host_mousermove_down.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
        this.host_mousermove_down.Child = this.Control_bottom;
        this.view_video_area.Children.Add(this.host_mousermove_down);
        this.host_mousermove_down.Visibility = Visibility.Collapsed;
        // The loading overlay takes no language and raises no button event here.
        this.Control_load = new UserControl_view_load();
        this.Control_load.Dock = Forms.DockStyle.Fill;
        this.host_mousermove_load.VerticalAlignment = System.Windows.VerticalAlignment.Center;
        this.host_mousermove_load.Child = this.Control_load;
        this.view_video_area.Children.Add(this.host_mousermove_load);
        this.host_mousermove_load.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Runs once a second but acts only on every second tick. Tick one leaves playlist_add_count at
    /// 1 and returns. Tick two resets it to 0; if multy_play_check is false the timer keeps running
    /// and the cycle repeats. If it is true, the flag is cleared, the timer is stopped and
    /// TEMP_PLAY_DOUBLECK is started. Stopping the timer first keeps the next tick from starting
    /// the worker again while it is busy, since RunWorkerAsync throws InvalidOperationException on
    /// a busy worker.
    /// </summary>
    private void Playlist_Add_Mod_Timer_Tick(object sender, System.EventArgs e)
    {
            this.playlist_add_count += 1;
            if (this.playlist_add_count != 2)
                return;
            this.playlist_add_count = 0;
            if (!this.multy_play_check)
                return;
            this.multy_play_check = false;
            this.Playlist_Add_Mod_Timer.Stop();
            this.TEMP_PLAY_DOUBLECK.RunWorkerAsync();
    }

    private void NULL_Duration_value_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
    }

    private void NULL_Duration_value_DoWork(object sender, DoWorkEventArgs e)
    {
    }
    /// <summary>
    /// CancelAsync throws InvalidOperationException when WorkerSupportsCancellation is false, so
    /// the flag is set first. CancelAsync only sets CancellationPending for the worker.
    /// </summary>
    private void TEMP_PLAY_DOUBLECK_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      this.TEMP_PLAY_DOUBLECK.WorkerSupportsCancellation = true;
      this.TEMP_PLAY_DOUBLECK.CancelAsync();
    }
  }
}
