/*
 * Shows a no-network notice that closes itself once the network is back, or when its button is
 * clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Threading;

using System.Net.NetworkInformation;

namespace Evravel
{
    /// <summary>
    /// CannotNetwork.xaml 的互動邏輯
    /// </summary>
    public partial class CannotNetwork : Window
    {
        DispatcherTimer timer = new DispatcherTimer();
        public CannotNetwork()
        {
            InitializeComponent();

            // Polls network availability once a second; a DispatcherTimer ticks on the UI thread,
            // so Close can be called directly.
            timer.Interval = new TimeSpan(0, 0, 0, 1);
            timer.Tick += timer_Tick;
            timer.Start();

        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // 網路
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                timer.Stop();
                this.Close();
            }
        }

        /**
         * 結束 Timer
         */ 
        protected override void OnClosed(EventArgs e)
        {
            try
            {
                // Stopping the timer on every close path keeps ticks from reaching a closed
                // window.
                timer.Stop();
            }
            catch { }

            base.OnClosed(e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
