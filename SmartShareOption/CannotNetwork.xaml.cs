/*
 * Shows a notice window that closes itself once the machine reports an available network, or when
 * the user presses its button. A DispatcherTimer started in the constructor polls once per second.
 * It is stopped either by the tick that finds a network or when the window closes.
 */
using System;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;

namespace SmartShareOption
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

            ResourceDictionary resourceDir = new ResourceDictionary();
            resourceDir.Source = ViewUtils.OptionInfo.SetLanguageDictionary();
            this.Resources.MergedDictionaries.Add(resourceDir);

			//timer 초기화
            timer.Interval = new TimeSpan(0, 0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();

        }

		
		//timer tick
		void timer_Tick(object sender, EventArgs e)
		{
            // This is true as soon as any interface other than loopback or tunnel is up, so it
            // does not test whether a particular host can be reached.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
				timer.Stop();//timer정지
				Close();//창닫기
            }
		}

        protected override void OnClosed(EventArgs e)
        {
            try
            {
                timer.Stop();
            }
            catch
            {
            }
            base.OnClosed(e);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
