using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using DMCStack.Utils;
using Evravel.ViewModels;
using Evravel.ViewUtils;
using SmartShare.ViewUtils;

namespace Evravel.Views
{
    /// <summary>
    /// The main window: header and content browser over one MainViewModel. The intro program
    /// (010) finds it by its title and sends it IntroRequestType codes in message 0x838.
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// The same value as the intro program's DMCProtocol.WM_USER (0x0400 + 0x0438).
        /// </summary>
        private const int WM_INTRO = 0x0838;

        private MainViewModel mainViewModel;

        public MainView()
        {
            InitializeComponent();
            Title = "SmartShare_" + UserInfo.UserName;

            // The handle is made before the window is shown, so a hidden start can still be found
            // by title and shown by the intro program.
            HwndSource.FromHwnd(new WindowInteropHelper(this).EnsureHandle()).AddHook(WndProc);
            if (Utils.isMainWindowHidden)
            {
                Visibility = Visibility.Hidden;
            }

            mainViewModel = new MainViewModel(this, Utils.StartType);
            DataContext = mainViewModel;
        }

        private void ShowMain()
        {
            Visibility = Visibility.Visible;
            WindowState = WindowState.Minimized;
            WindowState = WindowState.Normal;
            Activate();
        }

        /// <summary>
        /// Handles the intro program's requests; INTROREQ_ISHIDDENWIN answers 1 while the window is
        /// hidden and 0 while it is shown.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_INTRO)
            {
                return IntPtr.Zero;
            }

            handled = true;
            switch ((IntroRequestType)wParam.ToInt32())
            {
                case IntroRequestType.INTROREQ_VISIBILITY:
                case IntroRequestType.INTROREQ_TOPMOST:
                    ShowMain();
                    break;
                case IntroRequestType.INTROREQ_STARTMOVIE:
                    mainViewModel.CurrentHeaderViewMdoel.CurrentContentType = ContentType.Movie;
                    ShowMain();
                    break;
                case IntroRequestType.INTROREQ_STARTPHOTO:
                    mainViewModel.CurrentHeaderViewMdoel.CurrentContentType = ContentType.Photo;
                    ShowMain();
                    break;
                case IntroRequestType.INTROREQ_STARTMUSIC:
                    mainViewModel.CurrentHeaderViewMdoel.CurrentContentType = ContentType.Music;
                    ShowMain();
                    break;
                case IntroRequestType.INTROREQ_ISHIDDENWIN:
                    return new IntPtr(IsVisible ? 0 : 1);
            }
            return IntPtr.Zero;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            mainViewModel._WindowClosing = true;
            mainViewModel.SaveConditionProperties();
            mainViewModel.DmrItemAllStop();
        }
    }
}
