/*
 * Window that checks network availability once per second on the UI thread and closes itself as
 * soon as the network is reported available, or when its button is clicked; closing always stops
 * the check timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using System.Timers;
using Evravel.ViewUtils;

namespace Evravel
{
    /// <summary>
    /// CannotNetwork.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CannotNetwork : Window
    {
        private DispatcherTimer timer = new DispatcherTimer();
        public CannotNetwork()
        {
            InitializeComponent();
            // TimeSpan(0, 0, 0, 1) is zero days, hours and minutes plus one second.
            timer.Interval = new TimeSpan(0, 0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
            

        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                timer.Stop();
                this.Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            try{
                timer.Stop();
            }catch{}
            
            base.OnClosed(e);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
