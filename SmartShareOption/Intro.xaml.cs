/*
 * A splash window that, one second after it has loaded, opens the Option window and closes itself.
 */
using System;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;

namespace SmartShareOption
{
    /// <summary>
    /// Intro.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Intro : Window
    {

        public Intro()
        {
            InitializeComponent();//view 초기화

            //화면이 뜨면 1초후에 AllShare화면을 띄운다.
            Loaded += (s, e) =>
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += new EventHandler(delegate(object se, EventArgs ee)
                {

                    // Stopping on the first tick makes the Option window open only once.
                    timer.Stop();
                    Option sharingWindow = new Option();
                    sharingWindow.Show();
                    // Showing Option before closing keeps a window open throughout the switch.
                    Close();
                });
                timer.Start();
            };
        }
    }
}
