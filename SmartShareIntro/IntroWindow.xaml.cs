using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace SmartShareIntro
{
    /// <summary>
    /// Lets the user pick movie, photo or music. A running main program gets the matching start
    /// code; otherwise SmartShare.exe beside this program is started with the type.
    /// </summary>
    public partial class IntroWindow : Window
    {
        public IntroWindow()
        {
            InitializeComponent();
        }

        private void StartDMC(IntroRequestType request, string type)
        {
            if (!(DMCProtocol.Instance.IsDMCStart && DMCProtocol.Instance.SendMessage(request)))
            {
                Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartShare.exe"), type);
            }
            this.Close();
        }

        private void btnMovie_Click(object sender, RoutedEventArgs e)
        {
            StartDMC(IntroRequestType.INTROREQ_STARTMOVIE, "MOVIE");
        }

        private void btnPhoto_Click(object sender, RoutedEventArgs e)
        {
            StartDMC(IntroRequestType.INTROREQ_STARTPHOTO, "PHOTO");
        }

        private void btnMusic_Click(object sender, RoutedEventArgs e)
        {
            StartDMC(IntroRequestType.INTROREQ_STARTMUSIC, "MUSIC");
        }
    }
}
