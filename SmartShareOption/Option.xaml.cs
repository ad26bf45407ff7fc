namespace SmartShareOption
{
    using DMCStack.MediaRenderer;
    using libDragType;
    using Microsoft.Win32;
    using SmartShareOption.ViewUtils;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Net.NetworkInformation;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.Linq;
#if UPNPLIB
    using UPNPLib;
#endif
    using DMCStack.MediaServerAggregation;
    using DMCStack.Common;
    using DMCStack.Utils;

    public partial class Option : Window, IRendererManagerCallback
    {
        public static Option MainWindow = null;
        /// <summary>
        /// Button look states are dependency properties so XAML can bind to them; tbServerName
        /// binds to ServiceName.
        /// </summary>
        public static readonly DependencyProperty ServiceOnButtonStateProperty = DependencyProperty.Register("ServiceOnButtonState", typeof(ButtonStatus), typeof(Option));
        public static readonly DependencyProperty ServiceOffButtonStateProperty = DependencyProperty.Register("ServiceOffButtonState", typeof(ButtonStatus), typeof(Option));
        public static readonly DependencyProperty MyContentStatusProperty = DependencyProperty.Register("MyContentStatus", typeof(ButtonStatus), typeof(Option));
        public static readonly DependencyProperty MyDeviceSettingStatusProperty = DependencyProperty.Register("MyDeviceSettingStatus", typeof(ButtonStatus), typeof(Option));
        public static readonly DependencyProperty DeviceOnOffStatusProperty = DependencyProperty.Register("DeviceOnOffStatus", typeof(ButtonStatus), typeof(Option));
        public static readonly DependencyProperty ServiceStatusProperty = DependencyProperty.Register("ServiceStatus", typeof(ButtonStatus), typeof(Option));
        public static readonly DependencyProperty ServiceNameProperty = DependencyProperty.Register("ServiceName", typeof(string), typeof(Option));
        private ResourceDictionary resourceDir;
        private bool isOnline;
        private TreeViewWithIcons hitResult;

        /// <summary>
        /// EmptyWorkingSet trims this process's working set; it is called after loading and after
        /// page changes.
        /// </summary>
        [DllImport("psapi")]
        public static extern int EmptyWorkingSet(IntPtr handle);

        [DllImport("user32")]
        public static extern bool ChangeWindowMessageFilter(uint msg, ChangeWindowMessageFilterFlags flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        /// <summary>
        /// Values passed to ChangeWindowMessageFilter: 1 adds a message to the allowed set, 2
        /// removes it.
        /// </summary>
        public enum ChangeWindowMessageFilterFlags : uint
        {
            Add = 1,
            Remove = 2,
        }

        public Option()
        {
            this.InitializeComponent();
            Option.MainWindow = this;
            this.IsOnline = true;

            // Process-exit watching starts before the window shows, so Refresh and Add are
            // disabled as soon as the server process ends.
            this.SmartShareDMSCloseEvent();

            // ChangeWindowMessageFilter exists from Windows Vista on. It lets messages 3004 and
            // 3005 through User Interface Privilege Isolation from lower-integrity senders. XP has
            // no such filter and no such function.
            if (!SmartShareInfo.OsVersion.Equals("XP"))
            {
                ChangeWindowMessageFilter(DMSProtocol.WM_USER, ChangeWindowMessageFilterFlags.Add);
                ChangeWindowMessageFilter(DMRProtocol.WM_USER, ChangeWindowMessageFilterFlags.Add);
                this.Closing += (s, ev) =>
                    {
                        ChangeWindowMessageFilter(DMRProtocol.WM_USER, ChangeWindowMessageFilterFlags.Remove);
                        ChangeWindowMessageFilter(DMSProtocol.WM_USER, ChangeWindowMessageFilterFlags.Remove);
                    };
            }
            this.RendererManager.Observers.Add(this);
            // The title carries the user name, like the server window title looked up in
            // DeletionArrived, so each user's windows are told apart.
            this.Title = "SmartShareOption_" + SmartShareInfo.UserName;
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("Title : {0}", this.Title));

            this.lbTitle.MouseLeftButtonDown += (s, e) => this.Image_MouseLeftButtonDown(s, e);

            this.resourceDir = new ResourceDictionary();
            csCommon cCommon = new csCommon();
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(cCommon.g_Get_UserSelectedLanguage());
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            this.resourceDir.Source = OptionInfo.SetLanguageDictionary();
            this.Resources.MergedDictionaries.Add(resourceDir);
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("Language : {0}", cCommon.g_Get_UserSelectedLanguage()));

            // The window has a fixed layout, so any maximize is undone at once.
            this.StateChanged += (s, e) =>
                {
                    if (this.WindowState == WindowState.Maximized)
                        this.WindowState = WindowState.Normal;
                };

            // The last power mode is kept so WndProc can ignore messages while suspending.
            SystemEvents.PowerModeChanged += (s, e) =>
                {
                    this.powerMode = e.Mode;
                    FileLogger.Instance.Log(LogLevel.OFF, string.Format("PowerModeChanged : {0}", e.Mode));
                };

            // The share list starts from the stored roots. Later edits are compared against the
            // database by IsCheckedChangeMyShareContent.
            this.ShareFolderList = DMSSQLControl.Instance.ProcGetRootFoldreList();

            // Starts in the OFF state; Window_Loaded sets the real state once the server has been
            // asked.
            this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_OFF);

            // List<Content> OldItems = ChangedXml.GetMetaDataItems();
        }

        public void LoadingStart()
        {
        }

        public bool DMSServiceStart { get; set; }

        private string dmsWindowName = "echoServer";
        private string iconPath = @"pack://application:,,,/";
        /// <summary>
        /// Holds the edited share roots; OK and Apply compare it with the database and save the
        /// differences.
        /// </summary>
        public List<libDragType.FolderData> ShareFolderList = new List<libDragType.FolderData>();
        private bool DMSServiceStatus = false;

        /// <summary>
        /// Starts as Resume. A Suspend notice makes WndProc ignore all messages until the next mode
        /// change.
        /// </summary>
        private PowerModes powerMode = PowerModes.Resume;

        /// <summary>
        /// Set by Stop; the save steps check it after each call.
        /// </summary>
        private bool applyStopState = false;

        private bool isCancelButtonClick = false;

        #region IRendererManagerCallback 멤버
        RendererManager RendererManager = new RendererManager();

        /// <summary>
        /// Set when a save step expects a reply. WndProc clears it when the reply arrives, which
        /// ends RespondWaitting.
        /// </summary>
        bool respondWaittingStatus = false;

        /// <summary>
        /// True while OK or Apply runs; it keeps status replies from hiding the progress overlay.
        /// </summary>
        bool isButtonOkClick = false;

        /// <summary>
        /// Set while OK or Apply wait for the server start reply; a STARTSERVICE reply clears it.
        /// </summary>
        bool isServiceStart = false;

        int WM_CLOSE = 0x0010;
        int WM_NCACTIVATE2 = 0x843;
        int WM_NCACTIVATE = 0x842;

        /// <summary>
        /// Set by a REFRESH_BUSY reply; OK and Apply then restart the server.
        /// </summary>
        bool IsDmsRspBusy = false;

        ApplyState CurrentApplyState = ApplyState.Null;

        List<DeviceItem> DMRItems = new List<DeviceItem>();

        /// <summary>
        /// Sets up the menu visuals, loads settings and the share tree, hooks the message handler
        /// and asks the server for its state.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs eve)
        {
            FileLogger.Instance.Log(LogLevel.OFF, "OPTION Loaded START");

            this.left_menu_service_RadioButton.IsChecked = true;
            this.ServiceStatus = ButtonStatus.Check;
            this.MyContentStatus = ButtonStatus.Normal;
            this.MyDeviceSettingStatus = ButtonStatus.Normal;
            this.DeviceOnOffStatus = ButtonStatus.Normal;


            // Hover shows the Over look only on an unchecked item. Each Checked handler resets the
            // others, so exactly one menu item is in the Check state.
            this.left_menu_service_RadioButton.MouseEnter += (s, e) =>
                {
                    if ((s as RadioButton).IsChecked.Equals(true)) return;
                    this.ServiceStatus = ButtonStatus.Over;
                };

            this.left_menu_service_RadioButton.MouseLeave += (s, e) =>
                {
                    if ((s as RadioButton).IsChecked.Equals(false)) this.ServiceStatus = ButtonStatus.Normal;
                };

            this.left_menu_service_RadioButton.Checked += (s, e) =>
            {
                this.ServiceStatus = ButtonStatus.Check;
                this.MyContentStatus = ButtonStatus.Normal;
                this.MyDeviceSettingStatus = ButtonStatus.Normal;
                this.DeviceOnOffStatus = ButtonStatus.Normal;
            };

            this.left_menu_myContent_RadioButton.MouseEnter += (s, e) =>
            {
                if ((s as RadioButton).IsChecked.Equals(true)) return;
                this.MyContentStatus = ButtonStatus.Over;
            };

            this.left_menu_myContent_RadioButton.MouseLeave += (s, e) =>
            {
                if ((s as RadioButton).IsChecked.Equals(false)) this.MyContentStatus = ButtonStatus.Normal;
            };

            this.left_menu_myContent_RadioButton.Checked += (s, e) =>
            {
                this.ServiceStatus = ButtonStatus.Normal;
                this.MyContentStatus = ButtonStatus.Check;
                this.MyDeviceSettingStatus = ButtonStatus.Normal;
                this.DeviceOnOffStatus = ButtonStatus.Normal;
            };

            this.left_menu_myDeviceSetting_RadioButton.MouseEnter += (s, e) =>
            {
                if ((s as RadioButton).IsChecked.Equals(true)) return;
                this.MyDeviceSettingStatus = ButtonStatus.Over;
            };

            this.left_menu_myDeviceSetting_RadioButton.MouseLeave += (s, e) =>
            {
                if ((s as RadioButton).IsChecked.Equals(false)) this.MyDeviceSettingStatus = ButtonStatus.Normal;
            };

            this.left_menu_myDeviceSetting_RadioButton.Checked += (s, e) =>
            {
                this.ServiceStatus = ButtonStatus.Normal;
                this.MyContentStatus = ButtonStatus.Normal;
                this.MyDeviceSettingStatus = ButtonStatus.Check;
                this.DeviceOnOffStatus = ButtonStatus.Normal;
            };

            this.left_menu_deviceOnOff_RadioButton.Checked += (s, e) =>
            {
                this.ServiceStatus = ButtonStatus.Normal;
                this.MyContentStatus = ButtonStatus.Normal;
                this.MyDeviceSettingStatus = ButtonStatus.Normal;
                this.DeviceOnOffStatus = ButtonStatus.Check;
            };

            this.left_menu_deviceOnOff_RadioButton.MouseEnter += (s, e) =>
            {
                if ((s as RadioButton).IsChecked.Equals(true)) return;
                this.DeviceOnOffStatus = ButtonStatus.Over;
            };

            this.left_menu_deviceOnOff_RadioButton.MouseLeave += (s, e) =>
            {
                if ((s as RadioButton).IsChecked.Equals(false)) this.DeviceOnOffStatus = ButtonStatus.Normal;
            };

            // Hovering an unchecked ON/OFF button previews its message. Leaving puts back the look
            // of the current state.
            this.btnAllServiceStop.MouseEnter += (s, e) =>
            {
                if (this.btnAllServiceStop.IsChecked == true) return;
                this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg2"] as string;
                this.ServiceOffButtonState = ButtonStatus.Over;
            };

            this.btnAllServiceStop.MouseLeave += (s, e) =>
            {
                if (this.btnAllServiceStop.IsChecked == true) return;
                this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg"] as string;
                this.ServiceOffButtonState = ButtonStatus.Normal;
                this.ServiceOnButtonState = ButtonStatus.Check;
            };

            this.btnAllServiceStop.PreviewMouseLeftButtonDown += (s, e) =>
                {
                    this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg2"] as string;
                    this.ServiceOffButtonState = ButtonStatus.Check;
                    this.ServiceOnButtonState = ButtonStatus.Normal;
                };

            this.btnAllServiceStop.Checked += (s, e) =>
                {
                    this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg2"] as string;
                    this.ServiceOffButtonState = ButtonStatus.Check;
                    this.ServiceOnButtonState = ButtonStatus.Normal;
                };

            this.btnAllServiceStart.MouseEnter += (s, e) =>
            {
                if (this.btnAllServiceStart.IsChecked == true) return;
                this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg"] as string;
                this.ServiceOnButtonState = ButtonStatus.Over;
            };

            this.btnAllServiceStart.MouseLeave += (s, e) =>
            {
                if (this.btnAllServiceStart.IsChecked == true) return;
                this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg2"] as string;
                this.ServiceOnButtonState = ButtonStatus.Normal;
                this.ServiceOffButtonState = ButtonStatus.Check;
            };

            this.btnAllServiceStart.PreviewMouseLeftButtonDown += (s, e) =>
            {
                this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg"] as string;
                this.ServiceOffButtonState = ButtonStatus.Normal;
                this.ServiceOnButtonState = ButtonStatus.Check;
            };

            this.btnAllServiceStart.Checked += (s, e) =>
            {
                this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg"] as string;
                this.ServiceOffButtonState = ButtonStatus.Normal;
                this.ServiceOnButtonState = ButtonStatus.Check;
            };

            OptionInfo.CreateInfosFile();
            RendererListManager.Instance.CreateRendererListXmlFile();

            // List<Content> newItems = MetaData.GetMetaDataItems();
            this.Activate();

            NetworkChange.NetworkAvailabilityChanged += (s, e) =>
            {
                IsOnline = e.IsAvailable;
            };

            // Reads the current state once; later changes arrive through the event above. A false
            // value here already shows the offline dialog.
            IsOnline = NetworkInterface.GetIsNetworkAvailable();

            this.SetShareFolderTreeView();

            this.myDeviceName.Text = OptionInfo.DeviceName;
            this.cbPlayRequestMessage.IsChecked = OptionInfo.PlayRequestMessage;
            this.tbMainVersion.Text = SmartShareInfo.MainVersion;
            this.cbTranscodingState.IsChecked = OptionInfo.TranscodingState;
            this.ServiceName = OptionInfo.OrgDeviceName;

            // The hook needs the window handle, which exists once the window has loaded.
            WindowInteropHelper wih = new WindowInteropHelper(this);
            HwndSource hs = HwndSource.FromHwnd(wih.Handle);
            hs.AddHook(new HwndSourceHook(WndProc));

            if (DMSProtocol.Instance.IsDMSStart && IsOnline)
            {
                // OFF then ON runs both branches and leaves ON as the final state. The ALIVE
                // request confirms it, and the wait panel stays until WndProc gets an ALIVE or
                // STARTSERVICE reply.
                this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_OFF);
                this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_ON);
                DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_ALIVE);
                ServiceOnWaitPanel.Visibility = Visibility.Visible;
            }
            else
            {
                // Without a running server, Refresh and Add stay off. ON then OFF leaves OFF as
                // the final state.
                this.btnRefresh.IsEnabled = false;
                this.btnAddContent.IsEnabled = false;
                this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_ON);
                this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_OFF);
            }

            FileLogger.Instance.Log(LogLevel.OFF, "OPTION Loaded Complete");
            this.Activate();
            csCommon clang = new csCommon();
            if (clang.g_Get_UserSelectedLanguage().Equals("de-DE"))
            {
                this.cbPlayRequestMessage.FontSize = 10.5;
                this.cbTranscodingState.FontSize = 10.5;
            }

            // Trims this process's working set after loading.
            EmptyWorkingSet(Process.GetCurrentProcess().Handle);
            // Remove stays disabled until a live root is selected in
            // tvShareFolder_SelectedItemChanged.
            this.btnRemoveContent.IsEnabled = false;
        }

        public ButtonStatus ServiceOnButtonState
        {
            set { SetValue(ServiceOnButtonStateProperty, value); }
            get { return (ButtonStatus)GetValue(ServiceOnButtonStateProperty); }
        }

        public ButtonStatus ServiceOffButtonState
        {
            set { SetValue(ServiceOffButtonStateProperty, value); }
            get { return (ButtonStatus)GetValue(ServiceOffButtonStateProperty); }
        }

        public ButtonStatus MyContentStatus
        {
            set { SetValue(MyContentStatusProperty, value); }
            get { return (ButtonStatus)GetValue(MyContentStatusProperty); }
        }

        public ButtonStatus MyDeviceSettingStatus
        {
            set { SetValue(MyDeviceSettingStatusProperty, value); }
            get { return (ButtonStatus)GetValue(MyDeviceSettingStatusProperty); }
        }

        public ButtonStatus DeviceOnOffStatus
        {
            set { SetValue(DeviceOnOffStatusProperty, value); }
            get { return (ButtonStatus)GetValue(DeviceOnOffStatusProperty); }
        }

        public ButtonStatus ServiceStatus
        {
            set { SetValue(ServiceStatusProperty, value); }
            get { return (ButtonStatus)GetValue(ServiceStatusProperty); }
        }

        public string ServiceName
        {
            set { SetValue(ServiceNameProperty, value); }
            get { return (string)GetValue(ServiceNameProperty); }
        }

        /// <summary>
        /// Shows the chosen page and collapses the others. Clicking the page already shown does
        /// nothing.
        /// </summary>
        private void left_menu_RadioButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as RadioButton).Name == "left_menu_service_RadioButton")
            {
                if (this.Service_Panel.Visibility == Visibility.Visible) return;

                this.Service_Panel.Visibility = Visibility.Visible;
                this.MyShareContent_Pnael.Visibility = Visibility.Collapsed;
                this.MyDeviceSetting_Pnael.Visibility = Visibility.Collapsed;
                this.DeviceOnOff_Pnael.Visibility = Visibility.Collapsed;

                FileLogger.Instance.Log(LogLevel.OFF, string.Format("Page Changed : Service"));
            }
            else if ((sender as RadioButton).Name == "left_menu_myContent_RadioButton")
            {
                if (this.MyShareContent_Pnael.Visibility == Visibility.Visible) return;

                this.Service_Panel.Visibility = Visibility.Collapsed;
                this.MyShareContent_Pnael.Visibility = Visibility.Visible;
                this.MyDeviceSetting_Pnael.Visibility = Visibility.Collapsed;
                this.DeviceOnOff_Pnael.Visibility = Visibility.Collapsed;

                FileLogger.Instance.Log(LogLevel.OFF, string.Format("Page Changed : myContent"));

            }
            else if ((sender as RadioButton).Name == "left_menu_myDeviceSetting_RadioButton")
            {
                if (this.MyDeviceSetting_Pnael.Visibility == Visibility.Visible) return;

                this.Service_Panel.Visibility = Visibility.Collapsed;
                this.MyShareContent_Pnael.Visibility = Visibility.Collapsed;
                this.MyDeviceSetting_Pnael.Visibility = Visibility.Visible;
                this.DeviceOnOff_Pnael.Visibility = Visibility.Collapsed;

                FileLogger.Instance.Log(LogLevel.OFF, string.Format("Page Changed : myDeviceSetting"));

                // Entering this page drops unapplied edits of the name and play-request prompt by
                // reloading them. The transcoding box is not reset here.
                OptionInfo.DeviceName = OptionInfo.DMSName;
                OptionInfo.PlayRequestMessage = OptionInfo.OrgPlayRequestMessage;
                this.myDeviceName.Text = OptionInfo.DeviceName;
                this.cbPlayRequestMessage.IsChecked = OptionInfo.PlayRequestMessage;
            }
            else if ((sender as RadioButton).Name == "left_menu_deviceOnOff_RadioButton")
            {
                if (this.DeviceOnOff_Pnael.Visibility == Visibility.Visible) return;

                this.DeviceOnOff_Pnael.Visibility = Visibility.Visible;
                this.Service_Panel.Visibility = Visibility.Collapsed;
                this.MyShareContent_Pnael.Visibility = Visibility.Collapsed;
                this.MyDeviceSetting_Pnael.Visibility = Visibility.Collapsed;

                // Devices are searched only while the list is empty; Refresh or F5 search again.
                if (this.DmrItemList.Children.Count == 0)
                {
                    this.StartDeviceFind();
                }

                FileLogger.Instance.Log(LogLevel.OFF, string.Format("Page Changed : deviceOnOff"));
            }
            EmptyWorkingSet(Process.GetCurrentProcess().Handle);
        }

        private void btnDeviceRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.StartDeviceFind();
        }

#if UPNPLIB
        /// <summary>
        /// Runs the blocking UPnP search on a worker thread. The completed handler runs on the UI
        /// thread and merges the results into DmrItemList by MAC address.
        /// </summary>
        private void SetDeviceList()
        {
            this.loading_Back.Visibility = Visibility.Hidden;
            this.loadProgressBar.Visibility = Visibility.Visible;

            BackgroundWorker worker = new BackgroundWorker();
            List<DeviceItem> items = new List<DeviceItem>();

            worker.DoWork += (s, e) =>
                {
                    items = this.GetRendererDeivces();
                };

            worker.RunWorkerCompleted += (s, e) =>
                {
                    foreach (DeviceItem item in items)
                    {
                        bool Find = false;

                        foreach (DmrItems dmrItem in this.DmrItemList.Children)
                        {
                            if (dmrItem.Device.MacAddress == item.MacAddress)
                            {
                                Find = true;
                            }
                        }

                        // Devices are skipped when their MAC is already shown, equals
                        // 00-00-00-00-00-00, or belongs to one of this computer's adapters, and
                        // when their IP contains 127.0.0.1. This keeps the local PC out of the
                        // player list.
                        if (!Find && item.MacAddress != "00-00-00-00-00-00" && !item.IPAddress.Contains("127.0.0.1"))
                        {
                            bool mymac = false;

                            foreach (string adapter in GetMacAddress())
                            {
                                if (item.MacAddress == adapter)
                                {
                                    mymac = true;
                                }
                            }

                            if (!mymac)
                            {


                                DmrItems dmrItems = new DmrItems(item, items);
                                dmrItems.Position = ItemPosition.CENTER;
                                dmrItems.IpAddressAndState = item.IPAddress;
                                dmrItems.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                                dmrItems.ShareStateChanged += se => this.ShareFolderButtonState();
                                this.DmrItemList.Children.Add(dmrItems);
                            }
                        }
                    }

                    // Shown devices missing from this search are removed.
                    List<DmrItems> RemoveElement = new List<DmrItems>();

                    foreach (DmrItems dmrItem in this.DmrItemList.Children)
                    {
                        bool Remove = true;
                        foreach (DeviceItem item in items)
                        {
                            if (dmrItem.Device.MacAddress == item.MacAddress)
                            {
                                Remove = false;
                            }
                        }

                        if (Remove)
                        {
                            RemoveElement.Add(dmrItem);
                        }
                    }

                    foreach (DmrItems item in RemoveElement)
                    {
                        this.DmrItemList.Children.Remove(item);
                    }

                    if (DmrItemList.Children.Count == 0)
                    {
                        myComIcon.Visibility = Visibility.Hidden;
                    }


                    // With two or more items, the first is marked BOTTOM and the last TOP; the
                    // rest keep CENTER from creation. A single item gets NULL.
                    if (DmrItemList.Children.Count > 1)
                    {
                        DeviceOnOff_Pnael.Visibility = Visibility.Visible;
                        myComIcon.Visibility = Visibility.Visible;
                        (DmrItemList.Children[0] as DmrItems).Position = ItemPosition.BOTTOM;
                        (DmrItemList.Children[DmrItemList.Children.Count - 1] as DmrItems).Position = ItemPosition.TOP;
                    }
                    else if (DmrItemList.Children.Count == 1)
                    {
                        DeviceOnOff_Pnael.Visibility = Visibility.Visible;
                        myComIcon.Visibility = Visibility.Visible;
                        (DmrItemList.Children[0] as DmrItems).Position = ItemPosition.NULL;
                    }
                    else
                    {
                        DeviceOnOff_Pnael.Visibility = Visibility.Visible;
                        myComIcon.Visibility = Visibility.Visible;
                    }

                    this.ShareFolderButtonState();

                    this.loadProgressBar.Visibility = Visibility.Hidden;
                    this.loading_Back.Visibility = Visibility.Visible;
                };

            worker.RunWorkerAsync();
        }
#endif

        public void DMSStartToPlay(TreeViewWithIcons hitResult)
        {
            if (hitResult.Type != libDragType.TreeViewType.Folder && hitResult.Type != libDragType.TreeViewType.VirtualFolder)
            {
                // With the server off, the user must agree to start it. Declining returns without
                // playing.
                if (!DMSProtocol.Instance.IsDMSStart)
                {
                    ssMessageBox2 msgbox = new ssMessageBox2(this.resourceDir["str_DMRStartMessage"].ToString() + "\n" + this.resourceDir["str_DMRStartMessage2"].ToString());
                    msgbox.Width = 580;
                    msgbox.Owner = Option.MainWindow;
                    msgbox.ShowDialog();
                    if (!msgbox.MessageBoxResult) return;
                }

                if (!DMSProtocol.Instance.IsDMSStart)
                {
                    OptionInfo.DmsStart = true;
                    DMSProtocol.Instance.StartDMSService();
                }

                int count = 0;
                // Checks once a second for the renderer side to come up. Once it runs, writes the
                // playlist and posts the play request. count passes 10 on the 12th tick, so after
                // about 12 s it gives up without playing.
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 1);
                timer.Tick += (s, ev) =>
                    {
                        if (DMRProtocol.Instance.IsDMRStart)
                        {
                            this.CreatWPLFile();
                            timer.Stop();
                            DMRProtocol.Instance.DMRPostMessage(DMRRequestType.DMRREQ_PLAYCONTENT);
                        }

                        if (count > 10)
                        {
                            timer.Stop();
                        }

                        count++;
                    };

                timer.Start();
            }
        }

        /// <summary>
        /// Lists the MAC addresses WMI reports for network adapters, skipping adapters without one.
        /// WMI separates bytes with colons; they become dashes to match DeviceItem.MacAddress.
        /// </summary>
        private List<string> GetMacAddress()
        {
            ObjectQuery myObjectQuery = new ObjectQuery("SELECT * FROM Win32_NetworkAdapter");

            //wmi에 질의를 날리기 위한 query 
            ManagementObjectSearcher mySearcherForNetworkAdapter = new ManagementObjectSearcher(myObjectQuery);
            List<string> adapterMac = new List<string>();

            foreach (ManagementObject networkAdapter in mySearcherForNetworkAdapter.Get())
            {
                if (networkAdapter["MACAddress"] != null)
                {
                    adapterMac.Add(networkAdapter["MACAddress"].ToString().Replace(':', '-'));
                }
            }
            return adapterMac;
        }

#if UPNPLIB
        /// <summary>
        /// Blocking search for UPnP devices offering the ConnectionManager:1 service. Each device
        /// found is also registered with RendererListManager.
        /// </summary>
        private List<DeviceItem> GetRendererDeivces()
        {
            List<DeviceItem> items = new List<DeviceItem>();

            IUPnPDeviceFinder deviceFinder = new UPnPDeviceFinder();
            foreach (UPnPDevice device in deviceFinder.FindByType("urn:schemas-upnp-org:service:ConnectionManager:1", 0))
            {
                DeviceItem item = new DeviceItem()
                {
                    DeviceName = device.FriendlyName,
                    IPAddress = csHelper.GetDeviceIPAddress(device).ToString(),
                    ModelName = device.ModelName,
                    UID = device.UniqueDeviceName,
                    SharingStatus = true,
                    MacAddress = csHelper.GetMacAddress(csHelper.GetDeviceIPAddress(device).ToString()),
                };

                RendererListManager.Instance.AddRendererItem(item);
                items.Add(item);
            }

            return items;
        }
#endif

        /// <summary>
        /// Rebuilds the tree from the database: first the roots, then each root's files matched by
        /// exact SharePath. Only files directly in a root are attached here; ADDFolderContent also
        /// attaches files from subfolders of OnlyTop roots.
        /// </summary>
        private void SetShareFolderTreeView()
        {
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("SetShareFolderTreeView"));

            this.tvShareFolder.Items.Clear();

            foreach (var item in DMSSQLControl.Instance.ProcGetRootFoldreList())
                this.AddFolder(item, Colors.Black);

            foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
            {
                List<ContentData> contentDatas = new List<ContentData>();

                foreach (ContentData cItem in DMSSQLControl.Instance.ProcGetContentList())
                {
                    if ((cItem.SharePath + "\\").Equals(item.HeaderText + "\\"))
                    {
                        contentDatas.Add(cItem);
                    }
                }

                foreach (ContentData iCItem in contentDatas)
                {
                    this.AddContent(item, iCItem);
                }
            }

            // Roots sort by path. Children sort by type descending, then by name, so files of one
            // type stay together.
            this.tvShareFolder.Items.SortDescriptions.Add(
new SortDescription("HeaderText", ListSortDirection.Ascending));

         
            foreach (System.Windows.Controls.TreeViewItem parentItem in this.tvShareFolder.Items)
            {
                parentItem.Items.SortDescriptions.Add(
    new SortDescription("ContentType", ListSortDirection.Descending));
                parentItem.Items.SortDescriptions.Add(
    new SortDescription("HeaderText", ListSortDirection.Ascending));
            }
            SetShareItemsCount();
        }

        /// <summary>
        /// Counts only direct children of roots, which are the file items.
        /// </summary>
        private void SetShareItemsCount()
        {
            int movieCounts = 0;
            int photoCounts = 0;
            int musicCounts = 0;

            foreach (TreeViewWithIcons parentItem in this.tvShareFolder.Items)
            {
                foreach (TreeViewWithIcons childItem in parentItem.Items)
                {
                    if (childItem.Type == libDragType.TreeViewType.Video) movieCounts += 1;
                    if (childItem.Type == libDragType.TreeViewType.Photo) photoCounts += 1;
                    if (childItem.Type == libDragType.TreeViewType.Music) musicCounts += 1;
                }
            }

            this.movieCount.Text = movieCounts.ToString();
            this.photoCount.Text = photoCounts.ToString();
            this.musicCount.Text = musicCounts.ToString();
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("MovieCount {0}, PhotoCount {1}, MusicCount {2}", this.movieCount.Text, this.photoCount.Text, this.musicCount.Text));
        }

        private struct ShareIcon
        {
            public Image Icon;
            public string Path;
        }

        /// <summary>
        /// Adds a root unless one with the same path, or with this folder's parent path, is already
        /// listed. A folder missing on disk is still listed, with the deleted-folder icon.
        /// </summary>
        private void AddFolder(FolderData newItem, Color color)
        {
            foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
            {
                if (item.HeaderText.Equals(newItem.Path) || item.HeaderText.Equals(newItem.ParentPath))
                    return;
            }

            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);

            TreeViewWithIcons treeViewItem = new TreeViewWithIcons();
            if (desktopPath == newItem.Path)
            {
                treeViewItem.CurrentFolderData = newItem;
                treeViewItem.HeaderText = newItem.Path;

                if (newItem.Range == RangeState.ALL)
                {
                    treeViewItem.Icon = this.CreateImage(@"Images/Option/share_list_folder.png");
                    treeViewItem.Range = newItem.Range;
                }
                else
                {
                    treeViewItem.Icon = this.CreateImage(@"Images/Option/share_list_folder.png");
                    treeViewItem.Range = newItem.Range;
                }

                treeViewItem.TextColor = new SolidColorBrush(color);
                treeViewItem.Type = libDragType.TreeViewType.Folder;
            }
            else
            {
                treeViewItem.CurrentFolderData = newItem;
                treeViewItem.HeaderText = newItem.Path;

                if (newItem.Range == RangeState.ALL)
                {
                    treeViewItem.Icon = this.CreateImage(@"Images/Option/share_list_folder.png");
                    treeViewItem.Range = newItem.Range;
                }
                else
                {
                    treeViewItem.Icon = this.CreateImage(@"Images/Option/share_list_folder.png");
                    treeViewItem.Range = newItem.Range;
                }

                treeViewItem.TextColor = new SolidColorBrush(color);
                treeViewItem.Type = libDragType.TreeViewType.Folder;
            }

            if (!Directory.Exists(newItem.Path))
            {
                treeViewItem.Icon = this.CreateImage(@"Images/Option/share_list_folder_del.png");
            }
            this.tvShareFolder.Items.Add(treeViewItem);
        }

        /// <summary>
        /// Skips a file already listed under the same full path. Types other than Video, Image and
        /// Audio get no icon.
        /// </summary>
        private void AddContent(TreeViewWithIcons item, ContentData content)
        {
            foreach (TreeViewWithIcons citem in item.Items)
            {
                if (citem.FilePath.Equals(content.StoragePath + "\\" + content.FileName))
                {
                    return;
                }
            }

            TreeViewWithIcons fileItem = new TreeViewWithIcons();
            fileItem.HeaderText = content.FileName;
            fileItem.FilePath = content.StoragePath + "\\" + content.FileName;
            fileItem.ContentID = content.ID;

            if (content.Type == libDragType.TreeViewType.Video)
            {
                fileItem.Type = libDragType.TreeViewType.Video;
                fileItem.Icon = this.CreateImage(@"Images/Option/share_list_fileicon_video.png");
            }

            if (content.Type == libDragType.TreeViewType.Photo)
            {
                fileItem.Type = libDragType.TreeViewType.Photo;
                fileItem.Icon = this.CreateImage(@"Images/Option/share_list_fileicon_picture.png");
            }

            if (content.Type == libDragType.TreeViewType.Music)
            {
                fileItem.Type = libDragType.TreeViewType.Music;
                fileItem.Icon = this.CreateImage(@"Images/Option/share_list_fileicon_music.png");
            }

            item.Items.Add(fileItem);
        }

        /// <summary>
        /// Loads an image from the application's resources by pack URI. On failure it returns an
        /// empty bitmap, so callers never get null.
        /// </summary>
        private ImageSource CreateImage(string path)
        {
            try
            {
                BitmapImage logo = new BitmapImage();
                logo.BeginInit();
                logo.UriSource = new Uri(this.iconPath + path);
                logo.EndInit();
                return logo;
            }
            catch
            {
                return new BitmapImage();
            }
        }

        /// <summary>
        /// Moves the borderless window. DragMove works only while the left button is down, which
        /// this handler guarantees. Marking the event handled keeps the click from reaching
        /// controls below.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
            e.Handled = true;
        }

        private void btnDeviceNameChange_Click(object sender, RoutedEventArgs e)
        {
            OptionInfo.DeviceName = this.myDeviceName.Text;
        }

        private void cbPlayRequestMessageHelp_Click(object sender, RoutedEventArgs e)
        {
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("PlayRequestMessageHelp Click"));
            if (IsDMCSetup)
                ShowHelp("/html/h3_3.htm");
            else
                ShowHelp(@"/html/h2_3.htm");
        }

        private void cbTranscodingStateHelp_Click(object sender, RoutedEventArgs e)
        {
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("cbTranscodingStateHelp Click"));
            if (IsDMCSetup)
                ShowHelp("/html/h3_3.htm");
            else
                ShowHelp(@"/html/h2_3.htm");
        }

        /// <summary>
        /// Runs on both check and uncheck. OK and Apply detect the change by comparing with
        /// OrgPlayRequestMessage.
        /// </summary>
        private void cbPlayRequestMessage_Checked(object sender, RoutedEventArgs e)
        {
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("cbPlayRequestMessage Checked"));
            OptionInfo.PlayRequestMessage = this.cbPlayRequestMessage.IsChecked.Value;
        }

        private void cbTranscodingState_Checked(object sender, RoutedEventArgs e)
        {
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("cbTranscodingState Checked"));
            OptionInfo.TranscodingState = this.cbTranscodingState.IsChecked.Value;
        }

        #region Share Folder TreeView Control
        /// <summary>
        /// Remove is enabled only for a root folder not marked deleted, and only while the server
        /// runs.
        /// </summary>
        private void tvShareFolder_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = sender as TreeView;
            TreeViewWithIcons item = treeView.SelectedValue as TreeViewWithIcons;

            if (DMSProtocol.Instance.IsDMSStart && item != null && item.Type == libDragType.TreeViewType.Folder && !item.IsDelete)
            {
                this.btnRemoveContent.IsEnabled = true;
            }
            else
            {
                this.btnRemoveContent.IsEnabled = false;
            }
        }
        #endregion

        #region Content Setting Control
        private void AllServiceStart_Click(object sender, RoutedEventArgs e)
        {
            this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_ON);
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("AllServiceStart : TRUE"));
        }

        private void AllServiceStop_Click(object sender, RoutedEventArgs e)
        {
            this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_OFF);
        }

        #endregion

        #region Device On Off Control
        /// <summary>
        /// Changes only the shown switches; SaveDeviceOnOFF stores them on OK or Apply.
        /// </summary>
        private void btnAllShareTrue_Click(object sender, RoutedEventArgs e)
        {
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("AllServiceStart : TRUE"));
            foreach (DmrItems item in this.DmrItemList.Children)
            {
                item.Device.SharingStatus = true;
            }
            this.ShareFolderButtonState();
        }

        private void btnAllShareFalse_Click(object sender, RoutedEventArgs e)
        {
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("AllShare : FALSE"));
            foreach (DmrItems item in this.DmrItemList.Children)
            {
                item.Device.SharingStatus = false;
            }
            this.ShareFolderButtonState();
        }

        #endregion

        #region My Share Folder Control

        private void addContent_Click(object sender, RoutedEventArgs e)
        {
            this.ShowAddFolder();
        }

        private void ShowAddFolder()
        {
            try
            {
                // Folders can be edited only while the server runs.
                if (!DMSProtocol.Instance.IsDMSStart) return;

                List<libDragType.FolderData> AddFolderlist = new List<libDragType.FolderData>();

                foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
                {
                    if (!item.IsDelete) AddFolderlist.Add(item.CurrentFolderData);
                    foreach (var ShareItems in this.ShareFolderList)
                    {
                        if (ShareItems.ParentPath != null || ShareItems.ParentPath != "")
                        {
                            if (item.HeaderText.Equals(ShareItems.ParentPath))
                            {
                                AddFolderlist.Add(ShareItems);
                            }
                        }
                    }
                }
                System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
                AddFolder folder = new AddFolder(AddFolderlist);
                folder.Owner = this;

                folder.Closed += (s, ev) =>
                    {
                        try
                        {
                            if (folder.WindowResult)
                            {
                                List<libDragType.FolderData> folderList = new List<libDragType.FolderData>();

                                foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
                                {
                                    if (!item.IsDelete) folderList.Add(item.CurrentFolderData);
                                    foreach (var items in this.ShareFolderList)
                                    {
                                        if (items.ParentPath != null || items.ParentPath != "")
                                        {
                                            if (item.HeaderText.Equals(items.ParentPath))
                                            {
                                                folderList.Add(items);
                                            }
                                        }
                                    }
                                }

                                //+++ Item Check & New Add +++
                                foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
                                {
                                    bool findIn = false;
                                    foreach (string path in folder.AddFolderList)
                                    {
                                        // AddFolderList pairs with OnlyTop roots and
                                        // SingleSelectedItemList with AllInAll roots. Paths from
                                        // the dialog end in a backslash, hence HeaderText + "\\".
                                        if (item.HeaderText + "\\" == path && item.Range == RangeState.ALL)
                                        {
                                            item.IsDelete = false;
                                            item.TextColor = new SolidColorBrush(Colors.Black);
                                            findIn = true;
                                        }
                                    }

                                    foreach (string path in folder.SingleSelectedItemList)
                                    {
                                        if (item.HeaderText + "\\" == path && item.Range == RangeState.SINGLE)
                                        {
                                            item.IsDelete = false;
                                            item.TextColor = new SolidColorBrush(Colors.Black);
                                            findIn = true;
                                        }
                                    }

                                    // A root not picked again, but still in RetFolderList with the
                                    // same path and range, is marked deleted and dropped from that
                                    // list.
                                    if (!findIn)
                                    {
                                        libDragType.FolderData fData = null;
                                        foreach (libDragType.FolderData cItem in folder.RetFolderList)
                                        {
                                            if (cItem.Path == item.HeaderText && cItem.Range == item.Range)
                                            {
                                                fData = cItem;
                                            }
                                        }

                                        if (fData != null)
                                        {
                                            item.IsDelete = true;
                                            folder.RetFolderList.Remove(fData);
                                        }
                                    }

                                    findIn = false;
                                }
                                //--- Item Check & New Add ---

                                this.ShareFolderList = folder.RetFolderList;

                                // true keeps roots marked deleted visible in grey until Apply or
                                // OK.
                                this.ADDFolderContent(true);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    };
                folder.ShowDialog();
                System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.OFF, string.Format("ShowAddFolder Exception : {0}", e.Message));
            }
        }

        /// <summary>
        /// Rebuilds the tree from ShareFolderList and the database. With isRemoveItemView true,
        /// roots marked deleted stay in grey; with false they leave the tree. It first collects
        /// deleted roots, then adds new roots unless an OnlyTop root covers them. Then it attaches
        /// content, greys deleted or covered roots, and drops roots covered by a new OnlyTop entry.
        /// </summary>
        private void ADDFolderContent(bool isRemoveItemView)
        {
            List<libDragType.FolderData> removeFolderlist = new List<libDragType.FolderData>();
            List<libDragType.FolderData> removeFolderlist2 = new List<libDragType.FolderData>();

            foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
            {
                if (item.IsDelete)
                {
                    removeFolderlist.Add(item.CurrentFolderData);
                }
            }

            // An empty list, as SaveMyShareContent leaves it, is refilled from the database.
            if (this.ShareFolderList.Count == 0)
            {
                this.ShareFolderList = DMSSQLControl.Instance.ProcGetRootFoldreList();
            }

            //Folder Add
            foreach (var item in this.ShareFolderList)
            {
                bool isAdd = false;
                bool isNotCheck = false;
                foreach (TreeViewWithIcons treeView in this.tvShareFolder.Items)
                {
                    // Same path with a different range: the existing root takes the new range
                    // instead of being added twice.
                    if (treeView.HeaderText.Equals(item.Path) && treeView.Range == item.Range) isNotCheck = true;
                    else if (treeView.HeaderText.Equals(item.Path) && treeView.Range != item.Range)
                    {
                        treeView.Range = item.Range;
                        isNotCheck = true;
                    }
                    else if ((item.Path + "\\").Contains(treeView.HeaderText + "\\") && treeView.Range == RangeState.ALL)
                    {
                        // A list entry lying under an OnlyTop root is covered by it and goes to
                        // the removal list.
                        removeFolderlist.Add(item);
                    }
                }

                if (!isNotCheck)
                {
                    foreach (TreeViewWithIcons treeItem in this.tvShareFolder.Items)
                    {
                        if (!treeItem.IsDelete)
                        { 
                                // An existing root lying under a new OnlyTop entry is dropped from
                                // the tree later. For example, adding "D:\Media" as OnlyTop drops
                                // a root "D:\Media\Photos".
                                if ((treeItem.HeaderText + "\\").Contains(item.Path + "\\") && item.Range == RangeState.ALL)
                                {
                                    removeFolderlist2.Add(treeItem.CurrentFolderData);
                                }
 
                            // A new entry under a live OnlyTop root is not added as a root of its
                            // own.
                            if ((item.Path + "\\").Contains(treeItem.HeaderText + "\\") && treeItem.Range == RangeState.ALL)
                            {
                                isNotCheck = true; 
                            }
                        }
                    }
                }

                if (!isNotCheck)
                {
                    TreeViewWithIcons treeViewItem = new TreeViewWithIcons();
                    string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
                    if (desktopPath == item.Path)
                    {
                        treeViewItem.CurrentFolderData = item;
                        treeViewItem.HeaderText = item.Path;
                        treeViewItem.Type = libDragType.TreeViewType.Folder;
                    }
                    else
                    {
                        treeViewItem.CurrentFolderData = item;
                        treeViewItem.HeaderText = item.Path;
                        treeViewItem.Type = libDragType.TreeViewType.Folder;
                    }

                    if (item.Range == RangeState.ALL)
                    {
                        treeViewItem.Icon = this.CreateImage(@"Images/Option/share_list_folder.png");
                        treeViewItem.Range = item.Range;
                    }
                    else
                    {
                        treeViewItem.Icon = this.CreateImage(@"Images/Option/share_list_folder.png");
                        treeViewItem.Range = item.Range;
                    }

                    if (!isAdd)
                    {
                        this.tvShareFolder.Items.Add(treeViewItem);
                    }
                }
            }

            //+++  Content AddList Update +++

            this.tvShareFolder.Items.SortDescriptions.Add(
new SortDescription("HeaderText", ListSortDirection.Ascending));

            List<ContentData> contentDatas = DMSSQLControl.Instance.ProcGetContentList();

            foreach (ContentData cData in contentDatas)
            {
                foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
                {
                    // Matching ignores case. Files directly in a root always attach; deeper files
                    // attach only to OnlyTop roots. The appended backslash keeps "D:\Media" from
                    // claiming "D:\Media2".
                    if ((cData.SharePath + "\\").ToUpper() == (item.HeaderText + "\\").ToUpper())
                    {
                        this.AddContent(item, cData);
                    }
                    else if ((cData.SharePath + "\\").ToUpper().Contains((item.HeaderText + "\\").ToUpper()) && item.Range == RangeState.ALL)
                    {
                        this.AddContent(item, cData);
                    }
                }
            }

            foreach (System.Windows.Controls.TreeViewItem parentItem in this.tvShareFolder.Items)
            {
                parentItem.Items.SortDescriptions.Add(
    new SortDescription("ContentType", ListSortDirection.Descending));
                parentItem.Items.SortDescriptions.Add(
    new SortDescription("HeaderText", ListSortDirection.Ascending));
            }
            //--- Content AddList Update ---

            //+++  Remove Content Control (DelFlag Selected) +++
            foreach (FolderData folder in removeFolderlist)
            {
                // Deleted or covered roots are greyed here, not removed.
                foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
                {
                    if (folder.Path == item.HeaderText)
                    {
                        RemoveContent(item);
                    }
                }
            }
            //--- Remove Content Control (DelFlag Selected) ---

            // subFolder 에 task된 폴더들 remove
            foreach (FolderData folder in removeFolderlist2)
            {
                // Roots covered by a newly added OnlyTop entry leave the tree entirely.
                TreeViewWithIcons findresult = null;
                foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
                {
                    if (folder.Path == item.HeaderText)
                    {
                        findresult = item;
                    } 
                }

                if (findresult != null)
                { 
                    this.tvShareFolder.Items.Remove(findresult);
                }
            }
     
        //+++  Remove Content Control (DelFlag Selected x) +++
            if (!isRemoveItemView)
            {
                foreach (FolderData folder in removeFolderlist)
                {
                    TreeViewWithIcons findresult = null;
                    foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
                    {
                        if (folder.Path == item.HeaderText)
                        {
                            findresult = item;
                        }
                    }

                    if (findresult != null)
                    {
                        this.tvShareFolder.Items.Remove(findresult);
                    }
                }
            }
            //--- Remove Content Control (DelFlag Selected x) ---

            this.SetShareItemsCount();

            this.LoadingValue = 0;
            this.FileCountValue = 0;
        }

        private int SortContainerByName(Content a, Content b)
        {
            return a.Title.CompareTo(b.Title);
        }

        /// <summary>
        /// Only marks a root deleted and greys it; the database changes when saving. A file item is
        /// left unchanged. A folder missing on disk gets the deleted-and-missing icon.
        /// </summary>
        private void RemoveContent(TreeViewWithIcons item)
        {
            if (item == null) return;

            if (item.Type == libDragType.TreeViewType.Folder)
            {
                item.TextColor = new SolidColorBrush(Colors.LightGray);

                if (item.Range == RangeState.ALL)
                {
                    item.Icon = this.CreateImage(@"Images/Option/d_share_list_folder_.png");
                }
                else if (item.Range == RangeState.SINGLE)
                {
                    item.Icon = this.CreateImage(@"Images/Option/d_share_list_folder_.png");
                }
                else if (item.Range == RangeState.NONE)
                {
                    item.Icon = this.CreateImage(@"Images/Option/d_share_list_folder_.png");
                }

                if (!Directory.Exists(item.HeaderText))
                {
                    item.Icon = this.CreateImage(@"Images/Option/d_share_list_folder_del_.png");
                }

                item.IsDelete = true;
            }

            this.SetShareItemsCount();
        }

        #endregion

        /// <summary>
        /// Asks the server to rescan the shared folders, but not while another refresh runs. The
        /// overlay stays until a REFRESHOK or REFRESHERROR reply.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (!DMSProtocol.Instance.IsDMSStart) return;
            if (this.IsRefreshBusyCheck())
            {
                this.RefreshBusyMessageBox();
                this.IsDmsRspBusy = false;
                return;
            }
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("Content Refresh"));

            this.loadProgressBar.Visibility = Visibility.Visible;
            DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_REFRESHDIR);
        }

        /// <summary>
        /// "All On" is disabled when every device shares and "All Off" when none does. With no
        /// devices both counts equal zero, so both are disabled.
        /// </summary>
        private void ShareFolderButtonState()
        {
            int trueShareCount = 0;
            int falseShareCount = 0;

            foreach (DmrItems item in DmrItemList.Children)
            {
                if (item.Device.SharingStatus)
                {
                    trueShareCount++;
                }
                else
                {
                    falseShareCount++;
                }
            }

            if (DmrItemList.Children.Count == trueShareCount)
            {
                this.btnAllShareTrue.IsEnabled = false;
            }
            else
            {
                this.btnAllShareTrue.IsEnabled = true;
            }

            if (DmrItemList.Children.Count == falseShareCount)
            {
                this.btnAllShareFalse.IsEnabled = false;
            }
            else
            {
                this.btnAllShareFalse.IsEnabled = true;
            }
        }

        private void ResetApplyLoadingBar()
        {
            this.Apply_LoadProgressBar.Visibility = Visibility.Visible;
            this.btnApplyStop.IsEnabled = true;
            this.FullLoadingValue = 0;
            this.FileCountValue = 0;
        }

        private void EndApplyLoadingBar()
        {
            this.Apply_LoadProgressBar.Visibility = Visibility.Hidden;
            this.btnApplyStop.IsEnabled = true;
            this.FullLoadingValue = 0;
            this.FileCountValue = 0;
        }

        /// <summary>
        /// Saves all changes and closes the window. The change flags are read once into IsChanged;
        /// their getters move the progress bar and may prompt, so any extra read has visible
        /// effects.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.isButtonOkClick = true;
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("OPTION DATA SAVE START"));

            if (!IsOnline)
            {
                this.ShowCannotNetwork();
            }
            else
            {
                bool IsChanged = (this.IsCheckedChangeMyDeviceSetting || this.IsCheckedChangeMyShareContent || IsChangeDeviceOnOFF);

                if (!IsChanged && this.DMSServiceStart == DMSProtocol.Instance.IsDMSStart)
                {
                    FileLogger.Instance.Log(LogLevel.OFF, string.Format("OPTION DATA SAVE : COMPLETE"));
                    this.Close();
                }

                if (this.IsRefreshBusyCheck())
                {
                    this.RefreshBusyMessageBox();
                    this.IsDmsRspBusy = false;
                    return;
                }

                bool isShareChanged = false;
                this.FullLoadingValue = 0;

                // The ON/OFF choice is stored before saving, so the step after the saves knows
                // whether to stop the service.
                OptionInfo.DmsStart = DMSServiceStart;
                applyStopState = false;
                this.ResetApplyLoadingBar();

                bool isDMSactive = false;
                if (DMSProtocol.Instance.IsDMSStart)
                {
                    FileLogger.Instance.Log(LogLevel.OFF, string.Format("OPTION DATA SAVE : IsDMSStart == TRUE"));
                    RespondType ret = DMSProtocol.Instance.SendMessage(RequestType.DMSREQ_ALIVE);

                    // Only a server that answers ALIVE gets the changes directly. Each step that
                    // sent a request waits for its reply, and a Stop during any step abandons the
                    // rest through ApplyStopAction.
                    if (ret == RespondType.DMSRES_ALIVE_ON)
                    {
                        FileLogger.Instance.Log(LogLevel.OFF, string.Format("OPTION DATA SAVE : DMS ALIVE == TRUE"));
                        isDMSactive = true;
                        this.respondWaittingStatus = this.SaveMyDeviceSetting(true);
                        if (applyStopState) { this.ApplyStopAction(); return; }
                        if (this.respondWaittingStatus) this.RespondWaitting();

                        this.respondWaittingStatus = this.SaveMyShareContent(true);
                        isShareChanged = this.respondWaittingStatus;
                        if (applyStopState) { this.ApplyStopAction(); return; }
                        if (this.respondWaittingStatus) this.RespondWaitting();

                        this.respondWaittingStatus = this.SaveDeviceOnOFF(true);
                        if (applyStopState) { this.ApplyStopAction(); return; }
                        if (this.respondWaittingStatus) this.RespondWaitting();

                        if (!OptionInfo.DmsStart)
                        {
                            this.SaveStateChanged(ApplyState.ServiceStop);
                            DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_ENDSERVICE);
                        }
                    }
                    else
                    {
                        // A server process that does not answer ALIVE is told to end.
                        this.SaveStateChanged(ApplyState.ServiceStop);
                        DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_ENDSERVICE);
                    }

                    if (!isButtonOkClick) this.EndApplyLoadingBar();
                }

                if (!isDMSactive)
                {
                    // With the toggle on OFF but changes pending, the user is offered to start the
                    // service, because the changes are applied through it.
                    if (!DMSServiceStart)
                    {
                        if (IsChangeDeviceOnOFF || this.IsCheckedChangeMyDeviceSetting || this.IsCheckedChangeMyShareContent)
                        {
                            ssMessageBox2 msgBox = new ssMessageBox2(this.Resources["str_ServiceStartMsg"] as string);
                            msgBox.Owner = this;
                            msgBox.ShowDialog();
                            if (msgBox.MessageBoxResult)
                            {
                                DMSServiceStart = true;
                            }
                        }
                    }

                    if (DMSServiceStart)
                    {
                        this.SaveStateChanged(ApplyState.ServiceStart);
                        DMRProtocol.Instance.DMRKill();
                        if (DMSProtocol.Instance.StartDMSService())
                        {
                            this.isServiceStart = true;

                            int count = 1;
                            // Waits for a STARTSERVICE reply, which WndProc signals by clearing
                            // isServiceStart. With 100 ms sleeps and count starting at 1, the
                            // count % 600 test ends the wait after 600 passes, about 60 s.
                            while (true)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(100);
                                if (!this.isServiceStart)
                                {
                                    break;
                                }

                                if (count % 600 == 0)
                                {
                                    break;
                                }

                                count++;
                            }
                        }

                        this.isServiceStart = false;

                        this.respondWaittingStatus = this.SaveMyDeviceSetting(true);
                        if (applyStopState) { this.ApplyStopAction(); return; }
                        if (this.respondWaittingStatus) this.RespondWaitting();

                        this.respondWaittingStatus = this.SaveDeviceOnOFF(true);
                        if (applyStopState) { this.ApplyStopAction(); return; }
                        if (this.respondWaittingStatus) this.RespondWaitting();

                        this.respondWaittingStatus = this.SaveMyShareContent(true);
                        isShareChanged = this.respondWaittingStatus;
                        if (applyStopState) { this.ApplyStopAction(); return; }
                        if (this.respondWaittingStatus) this.RespondWaitting();

                        this.FullLoadingValue = 90;
                    }
                }

                // Shows 100% and pumps messages for about 100 ms, so the full bar is drawn before
                // the window closes. A Stop reply sets isCancelButtonClick and skips this.
                if (IsChanged && !this.isCancelButtonClick)
                {
                    this.FullLoadingValue = 100;
                    for (int i = 0; i < 10; i++)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                }

                // A REFRESH_BUSY reply during the save leads to a server restart through
                // DMSResetMessageBox.
                if (IsDmsRspBusy)
                {
                    this.DMSResetMessageBox();
                }

                FileLogger.Instance.Log(LogLevel.OFF, string.Format("OPTION DATA SAVE : COMPLETE"));
                this.Close();
            }
        }

        private void RefreshBusyMessageBox()
        {
            ssMessageBox4 msgBox = new ssMessageBox4(this.Resources["str_ServerRefreshBusy"] as string);
            msgBox.Owner = this;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// Tells the user the server was busy, then restarts it. It kills the server, waits up to 5
        /// s in 1 s steps for the process to exit, starts it again and waits for an ALIVE answer.
        /// </summary>
        private void DMSResetMessageBox()
        {
            ssMessageBox4 msgBox = new ssMessageBox4(this.Resources["str_ServerRefreshBusy2"] as string);
            msgBox.Owner = this;
            msgBox.ShowDialog();
            this.IsDmsRspBusy = false;

            if (DMSProtocol.Instance.IsDMSStart)
            {
                DMSProtocol.Instance.DMSKill();
                int count = 0;
                while (true)
                {
                    if (!DMSProtocol.Instance.IsDMSStart)
                    {
                        break;
                    }

                    if (count == 5)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                    count++;
                }


                if (DMSProtocol.Instance.StartDMSService())
                {
                    count = 0;
                    while (true)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(3000);
                        if (DMSProtocol.Instance.IsDMSStart)
                        {
                            if (DMSProtocol.Instance.SendMessage(RequestType.DMSREQ_ALIVE) == RespondType.DMSRES_ALIVE_ON)
                            {
                                break;
                            }
                        }

                        if (count % 20 == 0)
                        {
                            break;
                        }
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the server on a worker thread whether a content refresh is running, while the UI
        /// thread keeps pumping messages. It polls once a second for up to 10 s. If the worker
        /// never answers, retstatus stays NULL and counts as busy, so a silent server blocks saving
        /// just like a busy one.
        /// </summary>
        private bool IsRefreshBusyCheck()
        {
            BackgroundWorker worker = new BackgroundWorker();
            RespondType retstatus = RespondType.NULL;

            worker.WorkerSupportsCancellation = true;

            worker.DoWork += (s, e) =>
                {
                    if (DMSProtocol.Instance.IsDMSStart)
                    {
                        retstatus = DMSProtocol.Instance.SendMessage(RequestType.DMSREQ_REFRESH_STATE);
                    }
                    else
                    {
                        // Any non-NULL value other than DMSRES_REFRESH_STATE_TRUE reads as not
                        // busy. With no server running, the check therefore returns false at the
                        // first poll that sees this value.
                        retstatus = RespondType.DMRRES_PLAYRREQMSG_FALSE;
                    }
                };

            worker.RunWorkerAsync();

            // retstatus is checked before each 1 s sleep. The worst case is ten sleeps, about 10
            // s, before the timeout branch below.
            int count = 0;
            while (true)
            {
                if (retstatus != RespondType.NULL)
                {
                    if (retstatus == RespondType.DMSRES_REFRESH_STATE_TRUE)
                    {
                        return true;
                    }

                    return false;
                }

                if (count == 10)
                {
                    worker.CancelAsync();
                    worker = null;
                    break;
                }

                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(1000);
                count++;
            }

            if (retstatus == RespondType.DMSRES_REFRESH_STATE_TRUE)
            {
                return true;
            }
            else if (retstatus == RespondType.NULL)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same save steps as OK, but the window stays open. The order here is device setting,
        /// device on/off, then share content. Afterwards the tree is rebuilt with deleted roots
        /// dropped.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            this.isButtonOkClick = true;
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("OPTION DATA SAVE START"));

            if (!IsOnline)
            {
                this.ShowCannotNetwork();
                this.isButtonOkClick = false;
            }
            else
            {
                bool IsChanged = (this.IsCheckedChangeMyDeviceSetting || this.IsCheckedChangeMyShareContent || IsChangeDeviceOnOFF);

                // Nothing changed and the toggle matches the running state, so there is nothing to
                // send.
                if (!IsChanged && this.DMSServiceStart == DMSProtocol.Instance.IsDMSStart)
                {
                    this.isButtonOkClick = false;
                }
                else
                {
                    if (this.IsRefreshBusyCheck())
                    {
                        this.RefreshBusyMessageBox();
                        this.IsDmsRspBusy = false;
                        return;
                    }

                    bool isShareChanged = false;
                    applyStopState = false;
                    OptionInfo.DmsStart = DMSServiceStart;
                    this.ResetApplyLoadingBar();

                    bool isDMSactive = false;
                    System.Windows.Forms.Application.DoEvents();
                    this.FullLoadingValue = 0;

                    if (DMSProtocol.Instance.IsDMSStart)
                    {
                        FileLogger.Instance.Log(LogLevel.OFF, string.Format("OPTION DATA SAVE : IsDMSStart == TRUE"));
                        if (DMSProtocol.Instance.SendMessage(RequestType.DMSREQ_ALIVE) == RespondType.DMSRES_ALIVE_ON)
                        {
                            FileLogger.Instance.Log(LogLevel.OFF, string.Format("OPTION DATA SAVE : DMS ALIVE == TRUE"));

                            isDMSactive = true;
                            this.respondWaittingStatus = this.SaveMyDeviceSetting(true);
                            if (applyStopState)
                            {
                                this.ApplyStopAction();
                                this.isButtonOkClick = false;
                                return;
                            }

                            if (this.respondWaittingStatus) this.RespondWaitting();

                            this.respondWaittingStatus = this.SaveDeviceOnOFF(true);
                            if (applyStopState)
                            {
                                this.ApplyStopAction();
                                this.isButtonOkClick = false;
                                return;
                            }

                            if (this.respondWaittingStatus) this.RespondWaitting();

                            this.respondWaittingStatus = this.SaveMyShareContent(true);
                            isShareChanged = this.respondWaittingStatus;
                            if (applyStopState)
                            {
                                this.ApplyStopAction();
                                this.isButtonOkClick = false;
                                return;
                            }

                            if (this.respondWaittingStatus) this.RespondWaitting();

                            this.FullLoadingValue = 90;

                            if (!OptionInfo.DmsStart)
                            {
                                this.SaveStateChanged(ApplyState.ServiceStop);
                                DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_ENDSERVICE);

                                if (applyStopState)
                                {
                                    this.ApplyStopAction();
                                    return;
                                }

                                // After ENDSERVICE the wait is unconditional; WndProc clears it on
                                // any ENDSERVICE reply.
                                this.respondWaittingStatus = true;
                                if (this.respondWaittingStatus) this.RespondWaitting();
                            }
                        }
                        else
                        {
                            // A server that does not answer ALIVE is told to end, and the reply is
                            // awaited.
                            DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_ENDSERVICE);
                            this.respondWaittingStatus = true;
                            if (this.respondWaittingStatus) this.RespondWaitting();
                        }

                        if (!isButtonOkClick)
                        {
                            this.Apply_LoadProgressBar.Visibility = Visibility.Hidden;
                            this.loadProgressBar.Visibility = Visibility.Hidden;
                        }
                    }
                 
                    if (!isDMSactive)
                    {
                        if (!DMSServiceStart)
                        {
                            if (IsChangeDeviceOnOFF || this.IsCheckedChangeMyDeviceSetting || this.IsCheckedChangeMyShareContent)
                            {
                                ssMessageBox2 msgBox = new ssMessageBox2(this.Resources["str_ServiceStartMsg"] as string);
                                msgBox.Owner = this;
                                msgBox.ShowDialog();
                                if (msgBox.MessageBoxResult)
                                {
                                    DMSServiceStart = true;
                                }
                            }
                        }

                        if (DMSServiceStart)
                        {
                            this.SaveStateChanged(ApplyState.ServiceStart);
                            DMRProtocol.Instance.DMRKill();
                            if (DMSProtocol.Instance.StartDMSService())
                            {
                                this.isServiceStart = true;

                                // Same bounded wait as in btnOK_Click: up to 600 passes of 100 ms,
                                // about 60 s, or until WndProc clears isServiceStart.
                                int count = 1;
                                while (true)
                                {
                                    System.Windows.Forms.Application.DoEvents();
                                    System.Threading.Thread.Sleep(100);
                                    if (!this.isServiceStart)
                                    {
                                        break;
                                    }

                                    if (count % 600 == 0)
                                    {
                                        break;
                                    }

                                    count++;
                                }
                            }

                            this.isServiceStart = false;

                            this.respondWaittingStatus = this.SaveMyDeviceSetting(true);
                            if (applyStopState)
                            {
                                this.ApplyStopAction();
                                this.isButtonOkClick = false;
                                return;
                            }

                            if (this.respondWaittingStatus) this.RespondWaitting();

                            this.respondWaittingStatus = this.SaveDeviceOnOFF(true);
                            if (applyStopState)
                            {
                                this.ApplyStopAction();
                                this.isButtonOkClick = false;
                                return;
                            }

                            if (this.respondWaittingStatus) this.RespondWaitting();

                            this.respondWaittingStatus = this.SaveMyShareContent(true);
                            isShareChanged = this.respondWaittingStatus;
                            if (applyStopState)
                            {
                                this.ApplyStopAction();
                                this.isButtonOkClick = false;
                                return;
                            }

                            if (this.respondWaittingStatus) this.RespondWaitting();

                            this.FullLoadingValue = 90;
                        }

                        if (IsDmsRspBusy)
                        {
                            this.DMSResetMessageBox();
                        }
                    }

                    this.isButtonOkClick = false;
                    FileLogger.Instance.Log(LogLevel.OFF, string.Format("OPTION DATA SAVE : COMPLETE"));

                    if (IsChanged && !this.isCancelButtonClick)
                    {
                        this.FullLoadingValue = 100;
                        for (int i = 0; i < 5; i++)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                    }

                    System.Windows.Forms.Application.DoEvents();
                    Apply_LoadProgressBar.Visibility = Visibility.Hidden;
                    this.loadProgressBar.Visibility = Visibility.Hidden;
                    this.EndApplyLoadingBar();
                    // false drops roots marked deleted from the tree, since the save has removed
                    // them from the database.
                    this.ADDFolderContent(false);
                }
            }
        }

        /// <summary>
        /// Restores the view after a Stop. It rebuilds the tree with deleted roots still shown in
        /// grey and clears the flags so the next Apply starts fresh.
        /// </summary>
        void ApplyStopAction()
        {
            this.ADDFolderContent(true);
            this.isButtonOkClick = false;
            applyStopState = false;
            this.Apply_LoadProgressBar.Visibility = Visibility.Hidden;
            this.loadProgressBar.Visibility = Visibility.Hidden;
            this.EndApplyLoadingBar();

        }

        /// <summary>
        /// Pumps the message queue in 300 ms steps until WndProc clears respondWaittingStatus on
        /// the matching reply. Every 30th pass, about 9 s, it also stops if the server process is
        /// gone. While the server runs and never answers, the wait has no upper bound.
        /// </summary>
        private void RespondWaitting()
        {
            int count = 1;
            while (true)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(300);
                if (!this.respondWaittingStatus) break;
                if (count % 30 == 0)
                {
                    if (!DMSProtocol.Instance.IsDMSStart)
                    {
                        break;
                    }
                }
                count++;
            }
        }

        private void btnEXIT_Click(object sender, RoutedEventArgs e)
        {
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("btnEXIT_Click"));
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            FileLogger.Instance.Log(LogLevel.OFF, string.Format("btnCancel_Click"));
            this.Close();
        }

        /// <summary>
        /// Hook for messages posted by the server and renderer processes. Message 3004 carries a
        /// RespondType in wParam. Message 3007 carries a percentage in lParam and a file count in
        /// wParam. It returns zero without setting handled, so every message still goes on to
        /// default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // While the machine is suspending, every message is dropped, including server replies.
            // The wait flags those replies would clear stay set.
            if (powerMode == PowerModes.Suspend)
                return IntPtr.Zero;

            // Replies from the server process, logged as DMSProtocol.
            if (nMsg == DMSProtocol.WM_USER)
            {
                FileLogger.Instance.Log(LogLevel.OFF, string.Format("Get DMSProtocol : {0}", (RespondType)(int)wParam));

                Debug.WriteLine((RespondType)(int)wParam + "   " + lParam.ToString());
                switch ((RespondType)(int)wParam)
                {
                    case RespondType.DMSRES_STARTSERVICEOK:
                    case RespondType.DMSRES_STARTSERVICEERROR:
                    case RespondType.DMSRES_STARTSERVICENODIR:
                        // All three start replies end both the reply wait and the start wait in
                        // OK/Apply, and switch the panel to ON.
                        this.respondWaittingStatus = false;
                        ServiceOnWaitPanel.Visibility = Visibility.Hidden;
                        isServiceStart = false;
                        this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_ON);
                        break;
                    case RespondType.DMSRES_ADDFOLDER_OK:
                    case RespondType.DMSRES_ADDFOLDER_ERROR:
                        this.respondWaittingStatus = false;
                        this.LoadingProcessgEnd();
                        break;
                    case RespondType.DMSRES_ALIVE_NONE:
                    case RespondType.DMSRES_ALIVE_ON:
                    case RespondType.DMSRES_ALIVE_OFF:
                        this.AllServiceStatusChanged((RespondType)(int)wParam);
                        ServiceOnWaitPanel.Visibility = Visibility.Hidden;
                        break;
                    case RespondType.DMSRES_DMRACCESSOK:
                    case RespondType.DMSRES_DMRACCESSERROR:
                        this.respondWaittingStatus = false;
                        break;
                    case RespondType.DMSRES_TRAYSTARTSERVICEREADY:
                        this.loadProgressBar.Visibility = Visibility.Visible;
                        break;
                    case RespondType.DMSRES_TRAYSTARTSERVICEOK:
                        break;
                    case RespondType.DMSRES_TRAYSTARTSERVICEERROR:
                        break;
                    case RespondType.DMSRES_TRANSCODINGREADY:
                    case RespondType.DMSRES_TRANSCODINGOK:
                    case RespondType.DMSRES_TTRANSCODINERROR:
                        this.respondWaittingStatus = false;
                        break;
                    case RespondType.DMSRES_PROGRESSCHANGE:
                        break;
                    case RespondType.DMSRES_RESUMESERVICEOK:
                    case RespondType.DMSRES_RESUMESERVICEERROR:
                        this.respondWaittingStatus = false;
                        this.btnApplyStop2.IsEnabled = true;
                        this.btnApplyStop.IsEnabled = true;
                        break;
                    case RespondType.DMSRES_STOPOK:
                    case RespondType.DMSRES_STOPERROR:
                        this.respondWaittingStatus = false;
                        // A STOP reply marks the save as cancelled, so OK and Apply skip the final
                        // 100% display, and it rebuilds the tree.
                        this.isCancelButtonClick = true;
                        this.loadingPanel.Visibility = Visibility.Hidden;
                        this.ApplyMyShareFolder();
                        break;
                    case RespondType.DMSRES_REFRESH_BUSY:
                        // Flags the busy state for DMSResetMessageBox after the save, and ends the
                        // current wait.
                        IsDmsRspBusy = true;
                        this.respondWaittingStatus = false;
                        break;
                    case RespondType.DMSRES_ENDSERVICEREADY:
                    case RespondType.DMSRES_ENDSERVICEOK:
                    case RespondType.DMSRES_ENDSERVICEERROR:
                        // Any ENDSERVICE reply, including an error, marks the service off and
                        // starts the kill timer.
                        this.respondWaittingStatus = false;
                        this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_OFF);
                        this.DMSKillTimerStart();
                        break;
                    case RespondType.DMSRES_REFRESHOK:
                    case RespondType.DMSRES_REFRESHERROR:
                        this.respondWaittingStatus = false;
                        this.LoadingProcessgEnd();
                        // DoWork runs on a pool thread and only marshals RefreshMyShareFolder back
                        // to the dispatcher. The tree rebuild therefore runs on the UI thread
                        // after this message has been handled, not inside the hook.
                        BackgroundWorker bWorker = new BackgroundWorker();
                        
                        bWorker.DoWork += (s, e) =>
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal,new ThisDelegate(() =>
                                        {
                                            RefreshMyShareFolder();
                                        }));
                            };

                        bWorker.RunWorkerAsync();
                        break;
                    case RespondType.DMSRES_FRIENDNAMEOK:
                    case RespondType.DMSRES_FRIENDNAMEERROR:
                        this.respondWaittingStatus = false;
                        break;
                    default:
                        break;
                }
            }
            else if (nMsg == DMRProtocol.WM_USER)
            {
                FileLogger.Instance.Log(LogLevel.OFF, string.Format("Get DMRProtocol : {0}", (RespondType)(int)wParam));
            }
            else if (nMsg == this.WM_NCACTIVATE)
            {
                FileLogger.Instance.Log(LogLevel.OFF, string.Format("Get WM_NCACTIVATE"));
                // Minimizing and restoring before Activate brings the window to the front.
                this.WindowState = WindowState.Minimized;
                this.WindowState = WindowState.Normal;
                this.Activate();
            }
            else if (nMsg == this.WM_NCACTIVATE2)
            {
                FileLogger.Instance.Log(LogLevel.OFF, string.Format("Get WM_NCACTIVATE2"));
            }
            else if (nMsg == 3007)
            {
                FileLogger.Instance.Log(LogLevel.OFF, string.Format("DMSRES_PROGRESSCHANGE : {0}%, Count : {1}", (int)lParam, (int)wParam));
                this.LoadingValue = (int)lParam;
                this.FileCountValue = (int)wParam;
                // Maps the server's 0-100 progress onto 40-90 of the overall bar. For example, 60%
                // gives 40 + 30 = 70, and integer division turns 75% into 40 + 37 = 77.
                this.FullLoadingValue = 40 + (((int)lParam) / 2);
                this.LoadingProcessStart();
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Checks once a second whether the server process has exited and marks the service off
        /// when it has. If it is still running when count reaches 90, about 91 s after start, the
        /// process is killed.
        /// </summary>
        private void DMSKillTimerStart()
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            int count = 0;
            timer.Tick += (s, e) =>
                {
                    if (!DMSProtocol.Instance.IsDMSStart)
                    {
                        this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_OFF);
                        timer.Stop();
                    }

                    if (count >= 90)
                    {
                        this.AllServiceStatusChanged(RespondType.DMSRES_ALIVE_OFF);
                        DMSProtocol.Instance.DMSKill();
                        timer.Stop();
                    }

                    count++;
                };

            timer.Start();
        }

        /// <summary>
        /// Reading this property has side effects. With an empty name box it shows a dialog and
        /// restores the stored name. When nothing changed it adds 10 to FullLoadingValue. So every
        /// read, including those in btnOK_Click, btnApply_Click and SaveMyDeviceSetting, can move
        /// the progress bar.
        /// </summary>
        private bool IsCheckedChangeMyDeviceSetting
        {
            get
            {
                if (OptionInfo.OrgDeviceName != OptionInfo.DeviceName)
                {
                    return true;
                }
                else
                {
                    // With no name change pending, an empty box pops the dialog on every read and
                    // puts the stored name back, so an empty name is never saved.
                    if (this.myDeviceName.Text == "")
                    {
                        ssMessageBox5 msgbox5 = new ssMessageBox5();
                        msgbox5.Owner = this;
                        msgbox5.ShowDialog();
                        this.myDeviceName.Text = OptionInfo.OrgDeviceName;
                        OptionInfo.DeviceName = OptionInfo.OrgDeviceName;
                        this.ServiceName = OptionInfo.DMSName;
                    }

                    if (!(OptionInfo.OrgPlayRequestMessage == OptionInfo.PlayRequestMessage))
                    {
                        return true;
                    }
                    else if (!(OptionInfo.OrgTranscodingState == OptionInfo.TranscodingState))
                    {
                        return true;
                    }
                    else if (!(OptionInfo.OrgFastRefresh == OptionInfo.FastRefresh))
                    {
                        return true;
                    }
                    else
                    {
                        this.FullLoadingValue += 10;
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the roots stored in the database with ShareFolderList, in this order: count,
        /// paths in both directions, range per path, then any root marked deleted. The first
        /// difference returns true. When nothing differs it adds 10 to FullLoadingValue, so reading
        /// it also moves the progress bar.
        /// </summary>
        private bool IsCheckedChangeMyShareContent
        {
            get
            {
                List<FolderData> tempList = new List<FolderData>();
                tempList = DMSSQLControl.Instance.ProcGetRootFoldreList();
                if (!(tempList.Count == ShareFolderList.Count))
                    return true;
                else
                {
                    foreach (FolderData tempL in tempList)
                    {
                        bool find = false;
                        foreach (FolderData tFolder in ShareFolderList)
                        {
                            if (tFolder.Path == tempL.Path)
                                find = true;
                        }

                        if (!find) return true;
                    }

                    foreach (FolderData sFolder in ShareFolderList)
                    {
                        bool find = false;
                        foreach (FolderData tempL in DMSSQLControl.Instance.ProcGetRootFoldreList())
                        {
                            if (tempL.Path == sFolder.Path) find = true;
                        }

                        if (!find) return true;
                    }

                    foreach (FolderData sFolder in ShareFolderList)
                    {
                        foreach (FolderData tempL in DMSSQLControl.Instance.ProcGetRootFoldreList())
                        {
                            if (tempL.Path == sFolder.Path && tempL.Range != sFolder.Range)
                                return true;
                        }
                    }

                    // A root marked deleted counts as a change even when the lists themselves
                    // match.
                    foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
                    {
                        if (item.IsDelete)
                            return true;
                    }

                    List<TreeViewWithIcons> removeItems = new List<TreeViewWithIcons>();

                    foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
                    {
                        foreach (FolderData Fitem in ShareFolderList)
                        {
                            if (item.IsDelete && item.CurrentFolderData.Range == Fitem.Range && item.FilePath == item.FilePath)
                            {
                                removeItems.Add(item);
                            }
                        }
                    }

                    foreach (TreeViewWithIcons item in removeItems)
                    {
                        this.tvShareFolder.Items.Remove(item);
                    }

                    this.FullLoadingValue += 10;
                    return false;
                }
            }
        }

        /// <summary>
        /// Writes share-folder changes to the database. It adds list entries with no stored match
        /// on both path and range, removes roots marked deleted, and removes list entries lying
        /// under an OnlyTop root. It returns true only when the server was told, which means the
        /// caller must wait for the ADDFOLDER reply.
        /// </summary>
        private bool SaveMyShareContent(bool dmsStatus)
        {
            if (!this.IsCheckedChangeMyShareContent)
            {
                return false;
            }
            else
            {
                List<FolderData> AddFolderlist = new List<FolderData>();

                List<FolderData> tempList = new List<FolderData>();
                tempList = DMSSQLControl.Instance.ProcGetRootFoldreList();

                foreach (FolderData sFolder in ShareFolderList)
                {
                    bool find = true;
                    foreach (FolderData tFolder in tempList)
                    {
                        if (tFolder.Path == sFolder.Path && tFolder.Range == sFolder.Range)
                        {
                            find = false;
                            break;
                        }
                    }

                    if (find)
                    {
                        sFolder.Flag = AddFlag.AddItem;
                        AddFolderlist.Add(sFolder);
                    }
                }

                foreach (FolderData folder in AddFolderlist)
                {
                    DMSSQLControl.Instance.ProcAddRootFolder(folder);
                }

                foreach (TreeViewWithIcons citem in this.tvShareFolder.Items)
                {
                    if (citem.IsDelete)
                    {
                        citem.CurrentFolderData.Flag = AddFlag.DeleteItem;
                        DMSSQLControl.Instance.ProcRemoveRootFolder(citem.CurrentFolderData);
                    }
                }

                foreach (FolderData SFolder in this.ShareFolderList)
                {
                    foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
                    {
                        // The appended backslash keeps "C:\Music" from matching "C:\Music2\x". A
                        // path like "C:\Music\Rock" is removed when "C:\Music" is an OnlyTop root,
                        // since that root already covers it.
                        if (SFolder.Path.Contains(item.HeaderText + "\\") && item.Range == RangeState.ALL)
                        {
                            SFolder.Flag = AddFlag.DeleteItem;
                            DMSSQLControl.Instance.ProcRemoveRootFolder(SFolder);
                        }
                    }
                }

                if (dmsStatus)
                {
                    this.SaveStateChanged(ApplyState.ShareContentChange);
                    TrayProtocol.Instance.ThreadSendMessage(RequestType.TRYREQ_ADDFOLDERCHANGE);
                    DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_ADDFOLDER);
                    // The list is emptied once the server is told. ADDFolderContent reloads it
                    // from the database when it finds it empty.
                    this.ShareFolderList.Clear();
                }
                else
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Applies name, play-request prompt, transcoding and refresh-mode changes. It returns true
        /// only when a name change was sent to the server, so the caller waits for the FRIENDNAME
        /// reply; the transcoding request waits for its reply here. A Stop seen before a send also
        /// returns true, and the caller's applyStopState check then runs ApplyStopAction.
        /// </summary>
        bool SaveMyDeviceSetting(bool dmsStatus)
        {
            if (!this.IsCheckedChangeMyDeviceSetting)
            {
                return false;
            }
            else
            {
                // Copied before any check, so from here on IsCheckedChangeMyDeviceSetting no
                // longer sees a name change.
                OptionInfo.OrgDeviceName = OptionInfo.DeviceName;
                this.ServiceName = OptionInfo.DMSName;

                bool nameChanged = false;
                bool playRequestChanged = false;
                bool transcodingChanged = false;
                bool rsp = false;

                // DMSName holds the name last applied. nameChanged marks a new name to push to the
                // renderer and server. A blank name is refused and the stored one restored.
                if (OptionInfo.DMSName != OptionInfo.DeviceName)
                {
                    if (this.myDeviceName.Text.Trim() == "")
                    {
                        ssMessageBox5 msgbox2 = new ssMessageBox5();
                        msgbox2.Owner = this;
                        msgbox2.ShowDialog();
                        this.myDeviceName.Text = OptionInfo.OrgDeviceName;
                        OptionInfo.DeviceName = OptionInfo.OrgDeviceName;
                        this.ServiceName = OptionInfo.DMSName;
                    }
                    else
                    {
                        OptionInfo.DMSName = OptionInfo.DeviceName;
                        this.ServiceName = OptionInfo.DMSName;
                        nameChanged = true;
                    }
                }

                if (!(OptionInfo.OrgPlayRequestMessage == OptionInfo.PlayRequestMessage))
                {
                    playRequestChanged = true;
                }

                if (!(OptionInfo.OrgTranscodingState == OptionInfo.TranscodingState))
                {
                    transcodingChanged = true;
                }

                if (!(OptionInfo.OrgFastRefresh == OptionInfo.FastRefresh))
                {
                    this.SaveStateChanged(ApplyState.RefreshStateChange);
                    OptionInfo.OrgFastRefresh = OptionInfo.FastRefresh;
                }

                // Progress steps: +10 here, then +10 and +10 while the service runs and the
                // network is up, or +30 otherwise. In total this method adds 30 or 40, or only 10
                // when dmsStatus is false.
                this.FullLoadingValue += 10;

                if (!dmsStatus) return false;

                // Renderer requests are posted without waiting for a reply.
                if (DMRProtocol.Instance.IsDMRStart)
                {
                    if (playRequestChanged)
                    {
                        if (applyStopState) return true;
                        this.SaveStateChanged(ApplyState.PlayReqMessageChange);
                        OptionInfo.OrgPlayRequestMessage = OptionInfo.PlayRequestMessage;
                        if (OptionInfo.OrgPlayRequestMessage)
                        {
                            DMRProtocol.Instance.ThreadSendMessage(RequestType.DMRREQ_PLAYRREQMSG_TRUE);
                        }
                        else
                        {
                            DMRProtocol.Instance.ThreadSendMessage(RequestType.DMRREQ_PLAYRREQMSG_FALSE);
                        }
                    }

                    if (nameChanged)
                    {
                        if (applyStopState) return true;
                        DMRProtocol.Instance.ThreadSendMessage(RequestType.DMRREQ_FRIENDNAME);
                    }
                }

                rsp = false;

                if (this.DMSServiceStatus && this.IsOnline)
                {
                    if (transcodingChanged)
                    {
                        if (applyStopState) return true;
                        this.SaveStateChanged(ApplyState.TranscodeingChnage);
                        OptionInfo.OrgTranscodingState = OptionInfo.TranscodingState;
                        // Transcoding waits for its reply right here, before the name request
                        // below is sent.
                        DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_TRANSCODING);
                        this.respondWaittingStatus = true;
                        if (this.respondWaittingStatus) RespondWaitting();
                        rsp = false;
                    }

                    this.FullLoadingValue += 10;

                    if (nameChanged)
                    {
                        if (applyStopState) return true;
                        this.SaveStateChanged(ApplyState.NameChange);
                        DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_FRIENDNAME);
                        rsp = true;
                    }

                    this.FullLoadingValue += 10;
                }
                else
                {
                    this.FullLoadingValue += 30;
                }

                return rsp;
            }
        }

        /// <summary>
        /// Stores every shown device whose sharing switch differs from the saved list, matched by
        /// MAC address. It returns true only when something changed and the server was told, so the
        /// caller waits for the DMRACCESS reply. Otherwise it adds 10 to the progress.
        /// </summary>
        bool SaveDeviceOnOFF(bool dmsStatus)
        {
            List<DeviceItem> newItem = RendererListManager.Instance.GetRendererItems();

            bool update = false;

            foreach (DmrItems item in this.DmrItemList.Children)
            {
                foreach (DeviceItem Ditem in newItem)
                {
                    if (item.Device.MacAddress == Ditem.MacAddress && item.Device.SharingStatus != Ditem.SharingStatus)
                    {
                        RendererListManager.Instance.UpdataDeviceStatus(item.Device);
                        update = true;
                    }
                }
            }

            if (dmsStatus & update)
            {
                this.SaveStateChanged(ApplyState.DeviceOnOffChange);
                DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_DMRACCESS);
                return true;
            }
            else
            {
                this.FullLoadingValue += 10;
                return false;
            }
        }

        /// <summary>
        /// Same comparison as SaveDeviceOnOFF, but it writes nothing.
        /// </summary>
        private bool IsChangeDeviceOnOFF
        {
            get
            {
                List<DeviceItem> newItem = RendererListManager.Instance.GetRendererItems();

                foreach (DmrItems item in this.DmrItemList.Children)
                {
                    foreach (DeviceItem Ditem in newItem)
                    {
                        if (item.Device.MacAddress == Ditem.MacAddress && item.Device.SharingStatus != Ditem.SharingStatus)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Updates the service panel from a status value. It runs through Dispatcher.Invoke, so
        /// callers on other threads may use it. Only ALIVE_ON, ALIVE_OFF and
        /// DMRRES_END_SERVICE_ERROR change the panel; other values only run the common part at the
        /// end. Refresh and Add always follow whether the server process runs, whatever msg is.
        /// </summary>
        private void AllServiceStatusChanged(RespondType msg)
        {

            try
            {
                this.loadProgressBar.Dispatcher.Invoke(DispatcherPriority.Normal,new ThisDelegate(() =>
                {


                if (this.AllServiceStartPnael.Visibility != Visibility.Visible)
                    this.AllServiceStartPnael.Visibility = Visibility.Visible;

                if (msg == RespondType.DMSRES_ALIVE_ON)
                {
                    this.ServiceOnPanel.Visibility = Visibility.Visible;
                    this.ServiceOffPanel.Visibility = Visibility.Hidden;

                    this.DMSServiceStatus = true;
                    this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg"] as string;
                    this.btnAllServiceStart.IsChecked = true;

                    this.btnAllServiceStop.IsEnabled = true;
                    this.btnAllServiceStart.IsEnabled = true;

                    this.btnAllServiceStop.Cursor = Cursors.Hand;
                    this.btnAllServiceStart.Cursor = Cursors.Arrow;

                    this.btnAddContent.IsEnabled = true;
                    this.btnAllShareTrue.IsEnabled = true;
                    this.btnAllShareFalse.IsEnabled = true;
                    this.dmrItemList_Block.Visibility = Visibility.Hidden;

                    // DMSServiceStart mirrors the ON/OFF toggle. OK and Apply compare it with the
                    // running state to detect a toggle change.
                    this.DMSServiceStart = true;

                    if (DMSProtocol.Instance.IsDMSStart)
                    {
                        this.btnRefresh.IsEnabled = true;
                        this.btnAddContent.IsEnabled = true;
                    }
                    else
                    {
                        this.btnRefresh.IsEnabled = false;
                        this.btnAddContent.IsEnabled = false;
                    }
                }
                else if (msg == RespondType.DMSRES_ALIVE_OFF)
                {
                    this.ServiceOnPanel.Visibility = Visibility.Hidden;
                    this.ServiceOffPanel.Visibility = Visibility.Visible;

                    this.DMSServiceStatus = false;
                    this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg2"] as string;
                    this.btnAllServiceStop.IsChecked = true;
                    this.btnAllServiceStop.IsEnabled = true;
                    this.btnAllServiceStart.IsEnabled = true;

                    this.btnAllServiceStop.Cursor = Cursors.Arrow;
                    this.btnAllServiceStart.Cursor = Cursors.Hand;

                    this.DMSServiceStart = false;

                    if (DMSProtocol.Instance.IsDMSStart)
                    {
                        this.btnRefresh.IsEnabled = true;
                        this.btnAddContent.IsEnabled = true;
                    }
                    else
                    {
                        this.btnRefresh.IsEnabled = false;
                        this.btnAddContent.IsEnabled = false;
                    }
                }
                else if (msg == RespondType.DMRRES_END_SERVICE_ERROR)
                {
                    DMSServiceStatus = false;
                    this.ServiceTextBlock.Text = this.Resources["str_ServiceStateMsg4"] as string;
                    this.btnAllServiceStop.IsEnabled = true;
                    this.btnAllServiceStart.IsEnabled = true;

                    this.DMSServiceStart = false;
                }

                this.btnAllServiceStart.IsEnabled = true;
                this.btnAllServiceStart.IsEnabled = true;

                // While OK or Apply runs, the progress overlay is left alone.
                if (!isButtonOkClick)
                {
                    this.loadProgressBar.Visibility = Visibility.Hidden;
                }

                if (DMSProtocol.Instance.IsDMSStart)
                {
                    this.btnRefresh.IsEnabled = true;
                    this.btnAddContent.IsEnabled = true;
                }
                else
                {
                    this.btnRefresh.IsEnabled = false;
                    this.btnAddContent.IsEnabled = false;
                }

                }));
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.CRITICAL, "AllServiceStatusChanged : " + e);
            }
        }

        /// <summary>
        /// Setting false shows the offline dialog. NetworkAvailabilityChanged is raised on a pool
        /// thread, hence the dispatcher call.
        /// </summary>
        private bool IsOnline
        {
            get
            {
                return this.isOnline;
            }
            set
            {
                this.isOnline = value;

                if (!value)
                {
                    // Invoke blocks the calling thread until the dialog is closed.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThisDelegate(this.ShowCannotNetwork));
                }
            }
        }

        private void ShowCannotNetwork()
        {
            CannotNetwork msgBox = new CannotNetwork();
            msgBox.Owner = this;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// Rebuilds the tree after a rescan and logs how long the rebuild took.
        /// </summary>
        private void RefreshMyShareFolder()
        {
            if (!isButtonOkClick)
            {
                this.loadProgressBar.Visibility = Visibility.Hidden;
                this.ADDFolderContent(true);
            }

            FileLogger.Instance.Log(LogLevel.OFF, string.Format("RefreshMyShareFolder"));

            System.DateTime now1 = System.DateTime.Now;
            this.ADDFolderContent(true);
            
            System.DateTime now2 = System.DateTime.Now;
            FileLogger.Instance.Log(LogLevel.CRITICAL, "ContentRefresh Time : " + (now2 - now1).ToString());
        }

        private void ApplyMyShareFolder()
        {
            this.ADDFolderContent(true);
            if (!isButtonOkClick)
            {
                this.loadProgressBar.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Every keystroke updates DeviceName; comparing it with OrgDeviceName reveals the change.
        /// </summary>
        private void myDeviceName_TextChanged(object sender, TextChangedEventArgs e)
        {
            OptionInfo.DeviceName = this.myDeviceName.Text;
        }

        private void option_Button_help_Click(object sender, RoutedEventArgs e)
        {
            if (IsDMCSetup)
                ShowHelp("/html/h3_1.htm");
            else
              ShowHelp(@"/html/h2_1.htm");
        }

        /// <summary>
        /// True when the help file found lies on a path containing "DMC"; this picks the topic set
        /// for that install.
        /// </summary>
        public static bool IsDMCSetup
        {
            get
            {
                if (HelpFile.Contains("DMC"))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Looks for the help file in order. First under the DMC folder, when its executable
        /// exists, in the user's language and then en-US. Then under the DMS folder in the same
        /// order. Any exception falls through to the final return.
        /// </summary>
        private static string HelpFile
        {
            get
            {
                csCommon csMgr = new csCommon();

                try
                {
                    if (System.IO.File.Exists(UserSettings.Instance.SmartShareSetupPath + @"\DMC\SmartShare.exe"))
                    {
                        string chmHelpFile = UserSettings.Instance.SmartShareSetupPath + @"\DMC\Help\LGSS(" + csMgr.g_Get_UserSelectedLanguage() + ").CHM";

                        if (System.IO.File.Exists(chmHelpFile))
                        {
                            return UserSettings.Instance.SmartShareSetupPath + @"\DMC\Help\LGSS(" + csMgr.g_Get_UserSelectedLanguage() + ").CHM";
                        }
                        else
                        {
                            if (System.IO.File.Exists(UserSettings.Instance.SmartShareSetupPath + @"\DMC\Help\LGSS(en-US).CHM"))
                            {
                                return UserSettings.Instance.SmartShareSetupPath + @"\DMC\Help\LGSS(en-US).CHM";
                            }
                        }
                    }

                    string chmHelpFile2 = UserSettings.Instance.SmartShareSetupPath + @"\DMS/Help/LGSSOPTION(" + csMgr.g_Get_UserSelectedLanguage() + ").CHM";
                    string chmHelpFile3 = UserSettings.Instance.SmartShareSetupPath + @"\DMS/Help/LGSSOPTION(en-US).CHM";

                    if (System.IO.File.Exists(chmHelpFile2))
                    {
                        return chmHelpFile2;
                    }

                    if (System.IO.File.Exists(chmHelpFile3))
                    {
                        return chmHelpFile3;
                    }
                }
                catch
                {
                }

                return "";
            }
        }

        /// <summary>
        /// Subscribes to WMI process-deletion events, polled every second through the query's
        /// interval. Errors are swallowed, so the window still opens without the watcher.
        /// </summary>
        private void SmartShareDMSCloseEvent()
        {
            try
            {
                string ri = @"\\.\root\CIMV2";
                System.Management.ManagementScope ms = new ManagementScope(ri);

                WqlEventQuery eq = new WqlEventQuery("__InstanceDeletionEvent", new TimeSpan(0, 0, 1), @"TargetInstance isa ""Win32_Process""");

                ManagementEventWatcher watcher = new ManagementEventWatcher();
                watcher.Query = eq;
                watcher.Scope = ms;
                watcher.EventArrived += new EventArrivedEventHandler(DeletionArrived);

                watcher.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on a WMI thread for every process exit; the name check ignores case. The server
        /// window title carries the user name. If that window is still found, the process that
        /// ended was not this user's server and the buttons stay enabled.
        /// </summary>
        private void DeletionArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                ManagementBaseObject objProcess = (ManagementBaseObject)e.NewEvent["TargetInstance"];

                String procName = objProcess["Name"].ToString();

                if (procName.ToLowerInvariant() == "SmartShareDMS.exe".ToLowerInvariant())
                {
                    IntPtr winHandle = IntPtr.Zero;

                    winHandle = FindWindow(null, "SmartShareDMS_" + SmartShareInfo.UserName);

                    if (winHandle == IntPtr.Zero)
                    {
                        // This runs on a WMI thread, so the buttons are set on the UI thread.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThisDelegate(() =>
                        {
                            this.btnRefresh.IsEnabled = false;
                            this.btnAddContent.IsEnabled = false;
                        }));
                    }
                }
            }
            catch
            {
            }
        }

        private void option_Button_min_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Opens the CHM topic through Windows Forms help; the new UserControl only fills the
        /// required parent argument.
        /// </summary>
        public static void ShowHelp(string file)
        {
            System.Windows.Forms.Help.ShowHelp(new System.Windows.Forms.UserControl(), HelpFile, System.Windows.Forms.HelpNavigator.Topic, file);
        }
        #endregion

        /// <summary>
        /// Right click hit-tests under the mouse, selects the item found and builds a context menu
        /// on the window. Files get play and properties. A live root gets Remove while the server
        /// runs. Empty space gets the add/remove folder entry.
        /// </summary>
        private void tvShareFolder_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.hitResult = null;
            Point pt1 = Mouse.GetPosition(this.tvShareFolder);
            VisualTreeHelper.HitTest(
                       this.tvShareFolder, 
                       new HitTestFilterCallback(ListViewHitTestFilter1),
                       new HitTestResultCallback(ListViewHitTestResult),
                       new PointHitTestParameters(pt1));

            if (this.hitResult != null)
            {
                //Select TreeViewItem                
                hitResult.IsSelected = true;
                if (hitResult.Type != libDragType.TreeViewType.Folder)
                {
                    this.ContextMenu = null;
                    hitResult.IsSelected = true;
                    this.ContextMenu = new System.Windows.Controls.ContextMenu();

                    System.Windows.Controls.MenuItem menuItem1 = new System.Windows.Controls.MenuItem();
                    menuItem1.Header = this.Resources["str_ContextMenu1"] as string;
                    menuItem1.Tag = this.Resources["str_ContextMenu1"] as string;
                    // hitResult is read when the menu item is clicked, not when the menu was
                    // built.
                    menuItem1.Click += (s2, e2) => DMSStartToPlay(this.hitResult);

                    System.Windows.Controls.MenuItem menuItem4 = new System.Windows.Controls.MenuItem();
                    menuItem4.Header = this.Resources["str_ContextMenu4"] as string;
                    menuItem4.Tag = this.Resources["str_ContextMenu4"] as string;

                    // Looks the file up by ContentID in the library. If it is not found, the
                    // properties window shows only the title and media type.
                    menuItem4.Click += (s2, e2) =>
                        {
                            DMCStack.MediaServerAggregation.LibraryCollection libCollection = new DMCStack.MediaServerAggregation.LibraryCollection();
                            libCollection = DMCStack.MediaServerAggregation.DMSSQLControl.Instance.ProcGetContents(null, libCollection);
                            foreach (LibraryContainer lContainer in libCollection.Items)
                            {
                                if (hitResult.ContentID == lContainer.Id)
                                {
                                    contentsPropertiesWindow window = new contentsPropertiesWindow(lContainer);
                                    window.Owner = this;
                                    window.Topmost = true;
                                    window.ShowDialog();
                                    return;
                                }
                            }
                            
                            LibraryContainer container = new LibraryContainer();
                            container.Title = hitResult.HeaderText;

                            if (hitResult.Type == libDragType.TreeViewType.Video)
                            {
                                container.IsVideoItem = true;
                            }
                            else if (hitResult.Type == libDragType.TreeViewType.Photo)
                            {
                                container.IsPhotoItem = true;
                            }
                            else if (hitResult.Type == libDragType.TreeViewType.Music)
                            {
                                container.IsMusicItem = true;
                            }

                            contentsPropertiesWindow propertiesWindow = new contentsPropertiesWindow(container);
                            propertiesWindow.Owner = this;
                            propertiesWindow.Topmost = true;
                            propertiesWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            propertiesWindow.ShowDialog();
                        };

                    // The menu sits on the window itself, so it is cleared on close to keep it
                    // from showing on the next right click elsewhere.
                    this.ContextMenu.Closed += (s2, e2) => this.ContextMenu = null;
                    if (!DMSProtocol.Instance.IsDMSStart)
                    {
                        menuItem1.IsEnabled = false;
                    }
                    this.ContextMenu.Items.Add(menuItem1);
                    this.ContextMenu.Items.Add(new System.Windows.Controls.Separator());
                    this.ContextMenu.Items.Add(menuItem4);
                }
                else
                {
                    if (DMSProtocol.Instance.IsDMSStart && !hitResult.IsDelete)
                    {
                        this.ContextMenu = null;
                        this.ContextMenu = new System.Windows.Controls.ContextMenu();   

                        System.Windows.Controls.MenuItem menuItem3 = new System.Windows.Controls.MenuItem();
                        menuItem3.Header = this.Resources["str_Remove"] as string;
                        menuItem3.Tag = this.Resources["str_Remove"] as string;
                        menuItem3.Click += (s2, e2) =>
                        {
                            if (hitResult != null)
                            {
                                this.RemoveContent(hitResult);
                            }
                        };
                        this.ContextMenu.Items.Add(menuItem3);
                    }
                    else
                    {
                        this.ContextMenu = null;
                    }
                }
            }
            else
            {
                this.ContextMenu = new System.Windows.Controls.ContextMenu();
                if ((TreeViewWithIcons)tvShareFolder.SelectedItem != null)
                {
                    ((TreeViewWithIcons)tvShareFolder.SelectedItem).IsSelected = false;
                }
                System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
                menuItem.Header = this.Resources["str_AddRemoveFolder"] as string;
                menuItem.Tag = this.Resources["str_AddRemoveFolder"] as string;
                menuItem.Click += (s2, e2) => this.ShowAddFolder();
                this.ContextMenu.Items.Add(menuItem);
            }
        }


        //wpl 파일은 재생시에만 생성되는것임.
        private void CreatWPLFile()
        {
            // Writes the selected file as a one-entry playlist to DMRPlayList.xml in the user's
            // folder, replacing any older file. Folder and NULL items are skipped.
            List<WPLPLAYItem> retval = new List<WPLPLAYItem>();
          
            TreeViewWithIcons Item = this.tvShareFolder.SelectedItem as TreeViewWithIcons;
            if (Item.Type == libDragType.TreeViewType.Folder || Item.Type == libDragType.TreeViewType.VirtualFolder)
            {
                return;
            }

            retval.Add(new WPLPLAYItem()
            {
                Path = Item.FilePath,
                Title = Item.HeaderText
            });
             
            string ResultFileName = System.IO.Path.Combine(
                    UserSettings.Instance.UserApplicationDirectory,
                    string.Format("User\\{0}\\DMRPlayList.xml", UserInfo.UserName));

            try
            {
                // Errors here and in the write below are swallowed, so a failed write leaves no
                // playlist and shows no message.
                if (System.IO.File.Exists(ResultFileName)) System.IO.File.Delete(ResultFileName);
            }
            catch
            {
            }
            if (retval.Count == 0)
               return;

            try
            {
                XmlTextWriter xmlDoc = null;
                xmlDoc = new XmlTextWriter(ResultFileName, Encoding.UTF8);
                xmlDoc.Formatting = System.Xml.Formatting.Indented;
                xmlDoc.WriteStartElement("root");
                xmlDoc.WriteComment("Encoding : UTF8 인코딩 처리");

                foreach (WPLPLAYItem item in retval)
                {
                    xmlDoc.WriteStartElement("path");
                    xmlDoc.WriteAttributeString("title", item.Title);
                    xmlDoc.WriteAttributeString("size", item.Size);
                    xmlDoc.WriteAttributeString("src", item.Path);
                    xmlDoc.WriteAttributeString("type", Item.Type.ToString());
                    xmlDoc.WriteString(item.SubtitlePath);
                    xmlDoc.WriteEndElement();
                }

                xmlDoc.WriteEndElement();

                xmlDoc.Flush();
                xmlDoc.Close();

                DMSSQLControl.UserAccount(ResultFileName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps a header TextBlock or Image to the TreeViewWithIcons two levels up, its
        /// StackPanel's parent, and records it in hitResult. Other elements are skipped, but their
        /// children are still tested.
        /// </summary>
        public HitTestFilterBehavior ListViewHitTestFilter1(DependencyObject o)
        {
            TreeViewWithIcons item = null;
            TextBlock header = o as TextBlock;
            Image image = o as Image;
            try
            {
                if (header != null)
                {
                    item = (header.Parent as StackPanel).Parent as TreeViewWithIcons;
                }
                else if(image != null)
                {
                    item = (image.Parent as StackPanel).Parent as TreeViewWithIcons;
                }
            }
            catch { }

            if (item != null)
            {
                this.hitResult = item;
                return HitTestFilterBehavior.Continue;
            }
            else
            {
                return HitTestFilterBehavior.ContinueSkipSelf;
            }
        }

        /// <summary>
        /// Keeps walking through geometry hits; anything else, including a failed cast, stops the
        /// walk.
        /// </summary>
        public HitTestResultBehavior ListViewHitTestResult(HitTestResult result)
        {
            try
            {
                IntersectionDetail id = ((GeometryHitTestResult)result).IntersectionDetail;
                switch(id)
                {
                    case IntersectionDetail.FullyInside:
                    case IntersectionDetail.FullyContains:
                    case IntersectionDetail.Intersects:
                        return HitTestResultBehavior.Continue;
                    default:
                        return HitTestResultBehavior.Stop;
                }
            }
            catch
            {
                return HitTestResultBehavior.Stop;
            }
        }

        /// <summary>
        /// The Delete key marks the selected root deleted, but only while the server runs.
        /// </summary>
        private void tvShareFolder_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (!DMSProtocol.Instance.IsDMSStart)
                {
                    return;
                }

                TreeViewWithIcons hitResult = tvShareFolder.SelectedValue as TreeViewWithIcons;
                if (hitResult == null) return;

                this.RemoveContent(hitResult);
            }
        }

        #region LoadingBar Control
        private double LoadingValue
        {
            set
            {
                this.loadingBar.Value = value;
                this.loadingText.Text = value.ToString() + "%";
            }
            get
            {
                return this.loadingBar.Value;
            }
        }

        /// <summary>
        /// Overall progress for OK and Apply. Values are clamped to 0-100, so the +10 and +30 steps
        /// added by the save methods cannot push it past 100.
        /// </summary>
        private double FullLoadingValue
        {
            set
            {
                if (value > 100) value = 100;
                if (value < 0) value = 0;

                this.loadingBar2.Value = value;
                this.loadingText2.Text = value.ToString() + "%";
            }
            get
            {
                return this.loadingBar2.Value;
            }
        }

        /// <summary>
        /// Setter only. Zero hides both count labels; any other value is shown in parentheses, for
        /// example 12 as "(12)".
        /// </summary>
        private double FileCountValue
        {
            set
            {
                if (value == 0)
                {
                    this.CountText.Visibility = Visibility.Hidden;
                    this.CountText2.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.CountText.Visibility = Visibility.Visible;
                    this.CountText.Text = string.Format("({0})", value.ToString());
                    this.CountText2.Visibility = Visibility.Visible;
                    this.CountText2.Text = string.Format("({0})", value.ToString());
                }
            }
        }
        #endregion

        private bool IsLoadingProcess
        {
            get
            {
                if (this.loadingPanel.Visibility == Visibility.Visible)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Shows the overlay and resets the counters only when the panel was hidden. Later calls
        /// return early, so repeated progress messages do not blank the panel.
        /// </summary>
        private void LoadingProcessStart()
        {
            if (this.loadProgressBar.Visibility != Visibility.Visible)
                this.loadProgressBar.Visibility = Visibility.Visible;

            if (this.loadingPanel.Visibility == Visibility.Visible)
                return;

            this.FileCountValue = 0;
            this.LoadingValue = 0;
            this.loadingPanel.Visibility = Visibility.Visible;
        }

        private void LoadingProcessgEnd()
        {
            this.loadingPanel.Visibility = Visibility.Hidden;
            this.FileCountValue = 0;
            this.LoadingValue = 0;
        }

        private void btnRefreshHelp_Click(object sender, RoutedEventArgs e)
        {
            if (IsDMCSetup)
                ShowHelp("/html/h2_5.htm");
        }

        /// <summary>
        /// F1 opens the help file at its default topic. F5 refreshes the shown page unless the
        /// progress overlay is already up.
        /// </summary>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                System.Windows.Forms.Help.ShowHelp(new System.Windows.Forms.UserControl(), HelpFile, System.Windows.Forms.HelpNavigator.Topic);
            }
            else if (e.Key == Key.F5)
            {
                if (this.loadProgressBar.Visibility == Visibility.Visible)
                    return;

                if (this.MyShareContent_Pnael.Visibility == Visibility.Visible)
                {
                    this.loadProgressBar.Visibility = Visibility.Visible;
                    DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_REFRESHDIR);
                }
                else if (this.DeviceOnOff_Pnael.Visibility == Visibility.Visible)
                {
                    this.StartDeviceFind();
                }
            }

            base.OnPreviewKeyUp(e);
        }

        /// <summary>
        /// Records the current step and shows its text in the Apply overlay. Other states clear the
        /// text.
        /// </summary>
        private void SaveStateChanged(ApplyState state)
        {
            CurrentApplyState = state;

            switch (state)
            {
                case ApplyState.ServiceStart:
                    this.SaveStatusMsg.Text = this.Resources["str_Apply_ServiceStart"] as string;
                    break;
                case ApplyState.ServiceStop:
                    this.SaveStatusMsg.Text = this.Resources["str_Apply_ServiceEnd"] as string;
                    break;
                case ApplyState.NameChange:
                    this.SaveStatusMsg.Text = this.Resources["str_Apply_NameChange"] as string;
                    break;
                case ApplyState.PlayReqMessageChange:
                    this.SaveStatusMsg.Text = this.Resources["str_Apply_PlayReqMessageChange"] as string;
                    break;
                case ApplyState.RefreshStateChange:
                    this.SaveStatusMsg.Text = this.Resources["str_Apply_RefreshStateChange"] as string;
                    break;
                case ApplyState.DeviceOnOffChange:
                    this.SaveStatusMsg.Text = this.Resources["str_Apply_DeviceOnOffChange"] as string;
                    break;
                case ApplyState.TranscodeingChnage:
                    this.SaveStatusMsg.Text = this.Resources["str_Apply_TCStateChange"] as string;
                    break;
                case ApplyState.ShareContentChange:
                    this.SaveStatusMsg.Text = this.Resources["str_Apply_ShareContentChange"] as string;
                    break;
                default:
                    this.SaveStatusMsg.Text = "";
                    break;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing this window ends the whole process, with any other windows and watchers it
            // started.
            System.Environment.Exit(0);
            base.OnClosing(e);
        }

        /// <summary>
        /// Asks for confirmation first. With the server running, it sets applyStopState, which the
        /// save steps check after each call, and sends DMSREQ_STOP; the reply is handled in
        /// WndProc. Without a server it does locally what the STOP reply does. Declining re-enables
        /// the button.
        /// </summary>
        private void btn_Stop_Click(object sender, RoutedEventArgs e)
        {
            Button sendBtn = sender as Button;
            sendBtn.IsEnabled = false;
            ssMessageBox msgBox = new ssMessageBox(this.Resources["str_Apply_StopMessage"] as string);
            msgBox.Owner = this;
            msgBox.ShowDialog();

            if (msgBox.MessageBoxResult)
            {
                if (DMSProtocol.Instance.IsDMSStart)
                {
                    this.applyStopState = true;
                    DMSProtocol.Instance.ThreadSendMessage(RequestType.DMSREQ_STOP);
                }
                else
                {
                    this.respondWaittingStatus = false;
                    this.isCancelButtonClick = true;
                    this.loadingPanel.Visibility = Visibility.Hidden;
                    this.ApplyMyShareFolder();
                }
            }
            else
            {
                sendBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Handles both DragEnter and DragOver. Drops are refused while the service is off, and
        /// when any dropped path is not an existing directory. Data that is not a file list is
        /// accepted here and ignored on drop.
        /// </summary>
        private void tvShareFolder_PreviewDragEnter(object sender, DragEventArgs e)
        {
            if (!DMSServiceStatus)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            bool isPermission = true;
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                string[] filepaths = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                foreach (string dir in filepaths)
                {
                    if (!System.IO.Directory.Exists(dir))
                    {
                        isPermission = false;
                        break;
                    }
                }
            }

            if (isPermission)
                e.Effects = DragDropEffects.All;
            else
                e.Effects = DragDropEffects.None;

            e.Handled = true;
        }

        /// <summary>
        /// Each existing directory becomes a new OnlyTop entry. Skipped are three-character paths
        /// such as "D:\", paths overlapping a listed root, and folders marked Hidden or System.
        /// Files are ignored.
        /// </summary>
        private void tvShareFolder_PreviewDrop(object sender, DragEventArgs e)
        {
            string[] dropPaths = (string[])e.Data.GetData(DataFormats.FileDrop, true);

            if (dropPaths == null) return;

            foreach (string oneItem in dropPaths)
            {
                DirectoryInfo dcInfo = new DirectoryInfo(oneItem);

                if (dcInfo.Exists)
                {
                    if (oneItem.Length == 3)
                    {
                    }
                    else if (this.IsFilderOverlap(oneItem))
                    {
                        ssMessageBox4 msgBox3 = new ssMessageBox4(this.Resources["str_AddFolderoverlapMsg"] as string);
                        msgBox3.Owner = this;
                        msgBox3.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        msgBox3.ShowDialog();
                    }
                    else
                    {
                        // FileAttributes.ToString lists the set flags separated by commas, for
                        // example "Hidden, System, Directory".
                        string[] attr = dcInfo.Attributes.ToString().Split(new char[] {','});

                        bool isAdd = true;

                        foreach (string item in attr)
                        {
                            if (item.Trim() == "System")
                            {
                                isAdd = false;
                                break;
                            }

                            if (item.Trim() == "Hidden")
                            {
                                isAdd = false;
                                break;
                            }
                        }

                        if (isAdd)
                        {
                            ShareFolderList.Add(new libDragType.FolderData()
                            {
                                Path = oneItem,
                                Range = RangeState.ALL
                            });
                        }
                    }
                }
            }

            this.ADDFolderContent(true);
            e.Handled = true;
        }

        /// <summary>
        /// An OnlyTop root blocks its own path and any path containing it. AllInAll and DenyFolder
        /// roots block only their exact path.
        /// </summary>
        private bool IsFilderOverlap(string path)
        {
            foreach (TreeViewWithIcons item in this.tvShareFolder.Items)
            {
                if (item.CurrentFolderData.Range == RangeState.ALL)
                {
                    if (item.CurrentFolderData.Path == path) return true;
                    if (path.Contains(item.CurrentFolderData.Path)) return true;
                }
                else if ((item.CurrentFolderData.Range == RangeState.SINGLE) || (item.CurrentFolderData.Range == RangeState.NONE))
                {
                    if (item.CurrentFolderData.Path == path) return true;
                }
            }

            return false;
        }

        #region Device Manager Callback

        /// <summary>
        /// Clears the renderer map and both lists, then starts a search. Results arrive through
        /// RendererAdded and RendererSearchComplete, which re-enables Refresh.
        /// </summary>
        public void StartDeviceFind()
        {
            this.btnDeviceRefresh.IsEnabled = false;
            this.RendererManager.RendererMap.Clear();
            this.DMRItems.Clear();
            this.DmrItemList.Children.Clear();
            this.RendererManager.FindRenderers();
        }

        /// <summary>
        /// Registers every renderer with RendererListManager, sharing on by default. It is shown
        /// only under the same filter as SetDeviceList: a MAC not yet shown, not 00-00-00-00-00-00
        /// and not this computer's, and an IP without 127.0.0.1.
        /// </summary>
        public void RendererAdded(DMCStack.MediaRenderer.Renderer renderer)
        {
            DeviceItem item = new DeviceItem()
            {
                DeviceName = renderer.Name,
                IPAddress = renderer.IPAddress.ToString(),
                ModelName = renderer.ModelName,
                UID = renderer.UniqueDeviceName,
                SharingStatus = true,
                RendererItem = renderer,
                MacAddress = Helper.GetMacAddress(renderer.IPAddress.ToString()),
            };

            RendererListManager.Instance.AddRendererItem(item);

            bool Find = false;

            foreach (DmrItems dmrItem in this.DmrItemList.Children)
            {
                if (dmrItem.Device.MacAddress == item.MacAddress)
                {
                    Find = true;
                }
            }

            if (!Find && item.MacAddress != "00-00-00-00-00-00" && !item.IPAddress.Contains("127.0.0.1"))
            {
                bool mymac = false;

                foreach (string adapter in GetMacAddress())
                {
                    if (item.MacAddress == adapter)
                    {
                        mymac = true;
                    }
                }

                if (!mymac)
                {
                    // DMRItems tracks the devices shown; the pass below removes any shown item
                    // whose MAC is not in it.
                    DmrItems dmrItems = new DmrItems(item, DMRItems);
                    dmrItems.Position = ItemPosition.CENTER;
                    dmrItems.IpAddressAndState = item.IPAddress;
                    dmrItems.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                    dmrItems.ShareStateChanged += se => this.ShareFolderButtonState();
                    this.DmrItemList.Children.Add(dmrItems);

                    DMRItems.Add(item);
                }
                
            }

            //UID 다른것이 같은 Mac을 매칭시키는 것 방어 코드
            List<DmrItems> RemoveElement = new List<DmrItems>();

            foreach (DmrItems dmrItem in this.DmrItemList.Children)
            {
                bool Remove = true;
                foreach (DeviceItem Ditem in DMRItems)
                {
                    if (dmrItem.Device.MacAddress == Ditem.MacAddress)
                    {
                        Remove = false;
                    }
                }

                if (Remove)
                {
                    RemoveElement.Add(dmrItem);
                }
            }

            foreach (DmrItems Ditem in RemoveElement)
            {
                this.DmrItemList.Children.Remove(Ditem);
            }


            if (this.DmrItemList.Children.Count > 0)
            {
                this.tbRendererMsg.Visibility = Visibility.Hidden;
            }

            this.ShareFolderButtonState();
        }

        /// <summary>
        /// Item positions are set only while the device page is selected. The empty-list message,
        /// the share buttons and Refresh are updated either way.
        /// </summary>
        public void RendererSearchComplete()
        {
            if (this.left_menu_deviceOnOff_RadioButton.IsChecked == true)
            {
                if (DmrItemList.Children.Count == 0)
                {
                    myComIcon.Visibility = Visibility.Hidden;
                }

                if (DmrItemList.Children.Count > 1)
                {
                    DeviceOnOff_Pnael.Visibility = Visibility.Visible;
                    myComIcon.Visibility = Visibility.Visible;
                    (DmrItemList.Children[0] as DmrItems).Position = ItemPosition.BOTTOM;
                    (DmrItemList.Children[DmrItemList.Children.Count - 1] as DmrItems).Position = ItemPosition.TOP;
                }
                else if (DmrItemList.Children.Count == 1)
                {
                    DeviceOnOff_Pnael.Visibility = Visibility.Visible;
                    myComIcon.Visibility = Visibility.Visible;
                    (DmrItemList.Children[0] as DmrItems).Position = ItemPosition.NULL;
                }
                else
                {
                    DeviceOnOff_Pnael.Visibility = Visibility.Visible;
                    myComIcon.Visibility = Visibility.Visible;
                }

                this.ShareFolderButtonState();
            }

            if (this.DmrItemList.Children.Count == 0)
            {
                this.tbRendererMsg.Visibility = Visibility.Visible;
            }
            else
            {
                this.tbRendererMsg.Visibility = Visibility.Hidden;
            }

            this.ShareFolderButtonState();

            this.loadProgressBar.Visibility = Visibility.Hidden;
            this.loading_Back.Visibility = Visibility.Visible;
            this.btnDeviceRefresh.IsEnabled = true;
        }

        /// <summary>
        /// Removes the shown item and the tracked device with this UID. When no tracked device
        /// matches, Remove gets a fresh DeviceItem and removes nothing.
        /// </summary>
        public void RendererRemoved(DMCStack.MediaRenderer.Renderer renderer)
        {
            DeviceItem DItem = new DeviceItem();
            DmrItems dmrItem = null; 

            foreach (DeviceItem Ditem in DMRItems)
            {
                if (Ditem.UID == renderer.UniqueDeviceName)
                {
                    DItem = Ditem;
                }
            }

            foreach (DmrItems item in this.DmrItemList.Children)
            {
                if (item.Device.UID == renderer.UniqueDeviceName)
                {
                    dmrItem = item;
                }
            }

            if (dmrItem != null)
            {
                this.DmrItemList.Children.Remove(dmrItem);
            }

            DMRItems.Remove(DItem);
        }
        #endregion

        /// <summary>
        /// Marks the selected root deleted and disables Remove until another selection.
        /// </summary>
        private void btnRemoveContent_Click_1(object sender, RoutedEventArgs e)
        {
            TreeViewWithIcons item = (TreeViewWithIcons)this.tvShareFolder.SelectedItem;
            if (item != null)
            {
                this.RemoveContent(item);
                btnRemoveContent.IsEnabled = false;
            }
        }

        /// <summary>
        /// A left click on empty space clears the selection. On an item it selects it and starts a
        /// drag: a root carries its FolderData, a file a ContentData built from the item with its
        /// full path as both share and storage path. DoDragDrop returns only when the drag ends.
        /// </summary>
        private void tvShareFolder_PreviewMouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            this.hitResult = null;
            Point pt1 = Mouse.GetPosition(this.tvShareFolder);
            VisualTreeHelper.HitTest(
                       this.tvShareFolder,
                       new HitTestFilterCallback(ListViewHitTestFilter1),
                       new HitTestResultCallback(ListViewHitTestResult),
                       new PointHitTestParameters(pt1));

            if (this.hitResult == null && (TreeViewWithIcons)this.tvShareFolder.SelectedItem != null)
            {
                ((TreeViewWithIcons)this.tvShareFolder.SelectedItem).IsSelected = false;
            }
            else
            {
                if (this.hitResult != null)
                { 
                    //Select TreeViewItem                
                    hitResult.IsSelected = true;
                    if (this.tvShareFolder.SelectedItem is TreeViewWithIcons)
                    {
                        if ((this.tvShareFolder.SelectedItem as TreeViewWithIcons).CurrentFolderData != null)
                        {
                            ObservableCollection<FolderData> data = new ObservableCollection<FolderData>();

                            data.Add((this.tvShareFolder.SelectedItem as TreeViewWithIcons).CurrentFolderData);

                            DragDrop.DoDragDrop(tvShareFolder, data, DragDropEffects.Move);
                        }
                        else
                        {
                            ObservableCollection<ContentData> data = new ObservableCollection<ContentData>();

                            TreeViewWithIcons selectedItem = this.tvShareFolder.SelectedItem as TreeViewWithIcons;

                            data.Add(new ContentData()
                            {
                                FileName = selectedItem.HeaderText,
                                Flag = default(AddFlag),
                                ID = selectedItem.ContentID,
                                SharePath = selectedItem.FilePath,
                                StoragePath = selectedItem.FilePath,
                                Type = selectedItem.Type,
                            });
 
                            DragDrop.DoDragDrop(tvShareFolder, data, DragDropEffects.Move);
                        }
                    }
                }
            }
        }
    }
}
