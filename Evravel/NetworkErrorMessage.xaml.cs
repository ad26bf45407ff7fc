/*
 * Shows a network-failure window that closes itself once the system reports the network as
 * available again, or when the user presses its confirm or close button. Listening for network
 * changes starts only after the window has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;


namespace Evravel
{
    public partial class NetworkErrorMessage : Window
    {
        public bool IntroShow = false;
        public NetworkErrorMessage()
        {
            InitializeComponent();
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // The availability event can arrive off the UI thread, so the check and Close run
            // through the window's Dispatcher.
            this.Dispatcher.Invoke(new Action(() => {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    this.Close();
                }
            }));
        }

        private void networkFailConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
        }

        private void window_btn_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
