/*
 * Serves as the intro window and, when a background aggregation is requested, as its host. The
 * constructor exits if the network is still unavailable after an error dialog. In background mode
 * it hides itself, shows an AggregationWindow and pumps messages until the daemon's close event is
 * signalled, then shuts the application down unless the main window was requested, and starts the
 * daemon process. Network changes toggle the main and error grids, and closing the window ends the
 * process unless a MainView window can be activated.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.Windows.Media;
using Microsoft.Win32;
using DMCStack.Common;
using DMCStack.Utils;
using Evravel.Models;
using Evravel.ViewModels;
using Evravel.Views;
using Evravel.ViewUtils;
using Evravel.Subtitle;
using SmartShare;

namespace Evravel
{
    public partial class IntroView : Window
    {

        /// <summary>
        /// Win32 FindWindow returns the handle of a top-level window matching the class name and
        /// title, or IntPtr.Zero when none matches.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        public IntroView()
        {
            InitializeComponent();

            // Gives the user one chance through the error dialog; if the network is still down
            // after it closes, the process exits with code 0.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                var message = new NetworkErrorMessage();
                message.ShowDialog();
                message = null;
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    System.Environment.Exit(0);
                }
            }
            
            // The title is a fixed prefix followed by the current user name.
            Title = "SmartShare_" + DMCStack.Utils.UserInfo.UserName;

            DataContext = new IntroViewModel(this, stackpanel_ShowMessageBox);

            if (Daemon.BackAggregation)
            {
                // Background aggregation runs only when the view model reports the device online;
                // otherwise the wait is skipped.
                if ((DataContext as IntroViewModel).IsOnline == true)
                {
                    this.Visibility = Visibility.Hidden;
                    AggregationWindow window = new AggregationWindow();
                    window.Show();
                    // Waits, still pumping messages, until the aggregation window signals close; the
                    // intro window stays hidden meanwhile.
                    while (!Daemon.isBackWindowCloseEvent.WaitOne(50))
                    {
                        // DoEvents keeps the message loop running, so the aggregation window stays
                        // responsive while this constructor blocks.
                        System.Windows.Forms.Application.DoEvents();
                    }
                }  
    
                Daemon.Instance.ClearBackAggregation();

                // Unless the main window was requested, the application is told to shut down once
                // the background pass ends.
                if (!Daemon.Req_MainShowing)
                {
                    System.Windows.Application.Current.Shutdown();                   
                }

                Daemon daemonProcess = new Daemon();
                daemonProcess.ProcessStart();
            }

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

            // Maximizing is undone at once, so the window keeps its fixed size.
            StateChanged += (s, e) =>
                {
                    if (this.WindowState == System.Windows.WindowState.Maximized)
                        this.WindowState = System.Windows.WindowState.Normal;
                };

            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
        }

        // 네트워크 체크
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // The network event arrives off the UI thread, so control changes are marshalled
            // through the dispatcher; availability is read again rather than taken from the event
            // args.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    this.IntroMainGrid.IsEnabled = true;
                    this.btnMusic.IsEnabled = true;
                    this.btnPhoto.IsEnabled = true;
                    this.btnMovie.IsEnabled = true;
                    this.IntroErrorGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    IntroMainGrid.IsEnabled = false;
                    this.IntroErrorGrid.Visibility = Visibility.Visible;
                    return;
                }
            }));
        }

        /// <summary>
        /// Returns true only when OnceWizardRun under the parameters key is the string "1"; a
        /// missing key, a missing value or any exception gives false.
        /// </summary>
        public bool isWizardViewed()
        {
            try
            {
                string onceWizardRun = string.Empty;
                RegistryKey Regkey = Registry.CurrentUser;
                Regkey = Regkey.OpenSubKey(@"Software\GALRALIO\SELSALIO Media EvraVel\Parameters", false);

                if (Regkey == null)
                {
                    return false;
                }

                if (Regkey.GetValue("OnceWizardRun") != null)
                {
                    onceWizardRun = Regkey.GetValue("OnceWizardRun").ToString();
                }

                if (onceWizardRun == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the string "0" to OnceWizardRun under the same key; any exception is swallowed.
        /// </summary>
        public void SetWizardViewed()
        {
            try
            {
                RegistryKey RegKey = Registry.CurrentUser;
                RegistryKey Regkey = RegKey.OpenSubKey(@"Software\GALRALIO\SELSALIO Media EvraVel\Parameters", true);
                Regkey.SetValue("OnceWizardRun", "0", RegistryValueKind.String);

            }
            catch (Exception ex)
            {

            }
        }

        // The three checks stand in csCommon, which the wizard shares.
        public bool isSetDMSSetting()
        {
            return csCommon.isSetDMSSetting();
        }

        public bool isSetDMRSetting()
        {
            return csCommon.isSetDMRSetting();
        }

        public bool isSetSTSetting()
        {
            return csCommon.isSetSTSetting();
        }
        /// <summary>
        /// DoEvents lets pending messages run before the window is re-centred for the new display
        /// layout.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {

            System.Windows.Forms.Application.DoEvents();
            SetPosition();
        }

        /// <summary>
        /// Centres the window within the work area: for a 1920x1040 work area and an 800x600
        /// window, Left is 560 and Top is 220.
        /// </summary>
        private void SetPosition()
        {
            System.Windows.Rect rect = System.Windows.SystemParameters.WorkArea;

            this.Left = (rect.Width - this.Width) / 2;
            this.Top = (rect.Height - this.Height) / 2;

        }


        /// <summary>
        /// Scans for daemon processes in this session, ignoring any error from the scan, then ends
        /// the process with exit code 0.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                bool isExitApplication = false;
                System.Diagnostics.Process[] daemonProcesses = System.Diagnostics.Process.GetProcessesByName("EvravelDaemon");
                foreach (System.Diagnostics.Process daemonProcess in daemonProcesses)
                {
                    if (System.Diagnostics.Process.GetCurrentProcess().SessionId == daemonProcess.SessionId)
                    {
                        isExitApplication = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            System.Environment.Exit(0);

            this.Close();
        }




        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
            e.Handled = true;
        }

        /// <summary>
        /// Handling Tab here stops keyboard focus from moving between controls.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focus rectangles are removed from the four buttons. The description resource is split at
        /// the product name: "@@@" becomes a line break, the name becomes '#', and the first two
        /// parts go to the front and back text blocks, so "A &lt;name&gt; B" gives "A " and " B".
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            btnMusic.FocusVisualStyle = null;
            btnPhoto.FocusVisualStyle = null;
            btnMovie.FocusVisualStyle = null;
            btnClose.FocusVisualStyle = null;

            string[] IntroDescArr = null;
            string IntroDesc = SmartShare.Properties.Resources.resource_str_IntroEvravelDesc;
            IntroDesc = IntroDesc.Replace("SmartShare", "#");
            IntroDesc = IntroDesc.Replace("@@@", Environment.NewLine);
            IntroDescArr = IntroDesc.Split('#');
            this.Desc_Forward.Text = IntroDescArr[0];

            if (IntroDescArr.Length > 1)
            {
                this.Desc_Back.Text = IntroDescArr[1];
            }
        }

        private void btnWindowMinimize_Click_1(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Ends the process unless at least one MainView window accepts activation.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            bool exit = true;
            foreach (System.Windows.Window win in System.Windows.Application.Current.Windows)
            {
                if (win is MainView)
                {
                    if ((win as MainView).Activate() == true)
                    {
                        exit = false;
                    }
                }
            }
            if (exit == true)
            { System.Environment.Exit(0); }
        }

        private void Label_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (System.Windows.Input.MouseButtonState.Pressed == e.LeftButton)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Hides the error and re-enables the grid but leaves the three media buttons disabled; the
        /// network handler re-enables them when the network returns.
        /// </summary>
        private void networkFailConfirmButton_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            this.IntroErrorGrid.Visibility = Visibility.Collapsed;

            btnMusic.IsEnabled = false;
            btnPhoto.IsEnabled = false;
            btnMovie.IsEnabled = false;
            IntroMainGrid.IsEnabled = true;
            return;
        }
    }
}
