/*
 * Serves the intro screen. On creation it plays a sound when the sound option is on and checks
 * whether any network is available; when none is, it puts a notice in the given panel, and that
 * notice's confirm button closes the intro window and ends the process. The movie, photo, music
 * and explorer commands do nothing while offline. Otherwise each plays the start-up sound when
 * enabled and opens the main view for its content type, then closes the application's main window.
 * The three media commands get there through a BackgroundWorker that hands the work back to the
 * intro window's dispatcher, while the explorer command opens the view directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media.Animation;
using Evravel.ViewModels;
using System.Windows.Threading;
using Evravel.ViewUtils;
using DMCStack.Utils;
using DMCStack.MediaServer;
using Evravel.Views;
using DMCStack.MediaServerAggregation;
using System.Net.NetworkInformation;
using System.Management;

using CoverFlowLib;
using SmartShare;
using System.Media;
using System.IO;
using System.Windows.Media.Effects;
using System.Resources;


namespace Evravel
{
    public class IntroViewModel : ViewModelBase
    {

        private DelegateCommand _viewMovie;
        private DelegateCommand _viewPhoto;
        private DelegateCommand _viewMusic;
        private DelegateCommand _viewExplorer;

        /// <summary>
        /// The panel the network notice is added to.
        /// </summary>
        public StackPanel ShowMessageBox;
        public IntroView IntroWindow;
        
        /// <summary>
        /// Set once in the constructor from network availability; every view command checks it.
        /// </summary>
        private bool _isOnline;
        private MainViewModel mainViewModel;

        public bool IsOnline
        {
            get { return _isOnline; }
            set 
            { 
                _isOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        public string TitleName
        {
            get
            {
                // The user's own title is shown only when that option is on; otherwise the fixed
                // text "Media" is shown.
                if(OptionProperties.Instance.UserTitleStatus) 
                    return OptionProperties.Instance.Title;
                else
                    return "Media";
            }
            // The assigned value is not stored: setting the property only raises the change, so
            // bindings read the getter again.
            set
            {
                OnPropertyChanged("TitleName");
            }
        }

        private double _opacityValue = 1;
        /**
         * 將頁面設定為透明或是不透明
         * 1: 1為不透明
         * 0.5: 半透明
         * 0: 透明
         */ 
        public double OpacityValue
        {
            get { return _opacityValue; }
            set 
            { 
                _opacityValue = value;
                OnPropertyChanged("OpacityValue");
            }
        }

        /// <summary>
        /// The one main view that InitializeMainWindow shows. It is created together with the view
        /// model, so it exists before any command runs.
        /// </summary>
        MainView mainView = new MainView();

        public IntroViewModel(IntroView win, StackPanel sp)
        {
            FileLogger.Instance.Log(LogLevel.INFO, "CREATE INTROVIEWMODEL");

            if (OptionProperties.Instance.SoundStatus && OptionProperties.Instance.SoundStatus)
                PlaySound(SmartShare.Properties.Resources.Windows_Feed_Discovered);


            ShowMessageBox = sp;
            IntroWindow = win;
            
            // 網路
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                IsOnline = false;
                OnNetworkMessage();
                    
            }
            else
            {
                IsOnline = true;
                // Online, OnNetworkMessage adds nothing.
                OnNetworkMessage();
                    
            }
        }

        public void OnNetworkMessage()
        {
            if (!IsOnline)
            {
                CannotNetworkUserControl cannotNetworkControl = new CannotNetworkUserControl();
                cannotNetworkControl.networkFailConfirmButton.Click += new RoutedEventHandler(networkFailConfirmButton_Click);
                ShowMessageBox.Children.Add(cannotNetworkControl);
            }
        }

        private void networkFailConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            IntroWindow.Close();
            // Ends the whole process with exit code 0, whatever other windows are open.
            Environment.Exit(0);
        }

        /**
         * 觀看影片
         */
        public void OnViewMovie()
        {
            if (IsOnline)
            {
                this.SharingServiceStart();

                if (OptionProperties.Instance.SoundStatus ) 
                    PlaySound(SmartShare.Properties.Resources.Windows_Startup);
                
                this.InitializeMainWindow(ContentType.Movie);
            }
        }

        /**
         * 看照片
         */
        public void OnViewPhoto()
        {
            if (IsOnline)
            {
                this.SharingServiceStart();
                if (OptionProperties.Instance.SoundStatus)
                    PlaySound(SmartShare.Properties.Resources.Windows_Startup);
                
                this.InitializeMainWindow(ContentType.Photo);
            }
        }

        /**
         * 聽音樂
         */
        public void OnViewMusic()
        {
            if (IsOnline)
            {
                this.SharingServiceStart();
                if (OptionProperties.Instance.SoundStatus )
                    PlaySound(SmartShare.Properties.Resources.Windows_Startup);
                
                this.InitializeMainWindow(ContentType.Music);
            }
        }

        /// <summary>
        /// 開啟"管理窗格"
        /// </summary>
        public void InitializeMainWindow(ContentType type)
        {
            BackgroundWorker bw = new BackgroundWorker();
            // The worker thread does no work of its own. It Invokes back onto the intro window's
            // UI thread, where WPF windows must be created, and waits there until the main view is
            // shown.
            bw.DoWork += (s, e) =>
            {
                this.IntroWindow.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new DmrView.ThisDelegate(() => {
                        // The window closed afterwards is whatever Application.Current.MainWindow
                        // is when this runs on the UI thread.
                        this.InitializeMainWindow(Application.Current.MainWindow,type);
                    }));                    
            };
            bw.RunWorkerAsync();

        }

        protected void OnViewExplorer()
        {
            if (IsOnline)
            {
                this.SharingServiceStart();
                if (OptionProperties.Instance.SoundStatus)
                    PlaySound(SmartShare.Properties.Resources.Windows_Startup);

                // Unlike the three media commands, this opens the main view directly on the
                // calling thread.
                this.InitializeMainWindow(Application.Current.MainWindow, ContentType.Explorer);
            }
        }

        private void SharingServiceStart()
        {
        }

        /**
         * 在 introView 開起 MainWin
         */ 
        private void InitializeMainWindow(Window win, ContentType ctype)
        {
            try
            {
                new MainView();
                // The model is given the shared mainView and the content type, and then becomes
                // its DataContext.
                MainViewModel model = new MainViewModel(mainView, ctype);   // 正確
                mainView.DataContext = model;
                // The main view is shown before win closes. Under WPF's default shutdown mode this
                // keeps one window open, so closing win does not end the application.
                mainView.Show();
                // An exception anywhere in these steps is dropped, and the intro window stays
                // open.
                win.Close();
            }
            catch (Exception ) { }
        }

        #region Commands

        /*
         * 看電影
         */
        public ICommand ViewMovie
        {
            get
            {
                // The command is built on first read and reused, so every binding gets the same
                // instance.
                if (_viewMovie == null)
                {
                    _viewMovie = new DelegateCommand(OnViewMovie);
                }
                return _viewMovie;
            }
        }

        /*
         * 看照片
         */
        public ICommand ViewPhoto
        {
            get
            {
                if (_viewPhoto == null)
                {
                    _viewPhoto = new DelegateCommand(OnViewPhoto);
                }
                return _viewPhoto;
            }
        }

        /*
         * 聽音樂
         */
        public ICommand ViewMusic
        {
            get
            {
                if (_viewMusic == null)
                {
                    _viewMusic = new DelegateCommand(OnViewMusic);
                }
                return _viewMusic;
            }
        }


        /*
         * "開啟第二螢幕"
         */
        public ICommand ViewExplorer
        {
            get
            {
                if (_viewExplorer == null)
                {
                    _viewExplorer = new DelegateCommand(OnViewExplorer);
                }
                return _viewExplorer;
            }
        }

        #endregion


        #region Other Methods
        public void PlaySound(String path)
        {
            try
            {
                // SoundPlayer.Play loads and plays the file on another thread, so this call does
                // not wait for the sound; any failure is ignored.
                System.Media.SoundPlayer player = new System.Media.SoundPlayer(path);
                player.Play();
            }
            catch (Exception )
            {
            }
        }

        public void PlaySound(Stream path)
        {
            try
            {
                System.Media.SoundPlayer player = new System.Media.SoundPlayer(path);
                // Load reads the stream synchronously, so IsLoadCompleted is already set when the
                // check runs and Play starts at once.
                player.Load();
                if (player.IsLoadCompleted)
                {
                    player.Play();
                }
            }
            catch (Exception )
            {
            }
        }

        #endregion


    }
}
