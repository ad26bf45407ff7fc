/*
 * Tracks which content area (movie, photo, music or explorer) the header has selected, along with
 * the online state, and exposes both as WPF Visibility values for binding. Four lazily created
 * commands run the On*View handlers. Each handler checks MainViewModel's IsOnline flag, may play a
 * sound, and then sets CurrentContentType. That setter notifies the four visibility properties and
 * copies the type and the computed visibilities onto MainViewModel. Online state is seeded when
 * MainViewModel is assigned and then follows that model's IsService change events. MainViewModel
 * must be assigned before any command runs, because every handler reads it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Evravel.ViewUtils;
using SmartShare.Properties;

namespace Evravel.ViewModels
{
    public class HeaderViewModel : ViewModelBase
    {

        #region " Fields "

        private DelegateCommand _movieView;
        private DelegateCommand _photoView;
        private DelegateCommand _musicView;
        private DelegateCommand _explorerView;
        private MainViewModel _mainViewModel;
        private bool _isOnline;
        private ContentType _currentContentType;

        #endregion

        #region " Constructors "

        /// <summary>
        /// Subscribes to the shared OptionProperties instance. When Title or UserTitleStatus
        /// changes, assigning TitleName only raises its change notification, so bindings re-read
        /// the TitleName getter.
        /// </summary>
        public HeaderViewModel()
        {
            OptionProperties.Instance.PropertyChanged +=
                (s, e) =>
                {
                    if (e.PropertyName.Equals("Title") || e.PropertyName.Equals("UserTitleStatus"))
                    {
                        this.TitleName = OptionProperties.Instance.Title;
                    }
                };
        }

        #endregion

        #region " Properties "

        /// <summary>
        /// Online and Offline are complementary and have no backing field: when IsOnline is true,
        /// Online is Visible and Offline is Collapsed, and the reverse when it is false.
        /// </summary>
        public Visibility Online
        {
            get
            {
                return IsOnline ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility Offline
        {
            get
            {
                return !IsOnline ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public MainViewModel MainViewModel
        {
            get
            {
                return _mainViewModel;
            }
            set
            {
                _mainViewModel = value;
                // Takes the starting value from the main model's IsOnline, while later updates
                // come from its IsService property.
                this.IsOnline = _mainViewModel.IsOnline;

                // A handler is added on each assignment, and only changes to IsService are acted
                // on.
                _mainViewModel.PropertyChanged +=
                    (s, e) =>
                    {
                        if (e.PropertyName.Equals("IsService"))
                        {
                            this.IsOnline = _mainViewModel.IsService;
                        }
                    };

                OnPropertyChanged("Online");
                OnPropertyChanged("Offline");
            }
        }

        public bool IsOnline
        {
            get
            {
                return _isOnline;
            }
            set
            {
                // Raises notifications for Online and Offline, not for IsOnline itself, and does
                // so even when the value is unchanged.
                _isOnline = value;
                this.OnPropertyChanged("Online");
                this.OnPropertyChanged("Offline");
            }
        }

        public ContentType CurrentContentType
        {
            get
            {
                return _currentContentType;
            }
            set
            {
                // Local bindings are notified first, then the new state is pushed to MainViewModel
                // if one is set. For example, Photo gives PhotoVisible Visible and the other three
                // Collapsed, and those values are copied across.
                _currentContentType = value;
                OnPropertyChanged("CurrentContentType");
                OnPropertyChanged("MovieVisible");
                OnPropertyChanged("PhotoVisible");
                OnPropertyChanged("MusicVisible");
                OnPropertyChanged("ExplorerVisible");

                if (this.MainViewModel != null)
                {
                    this.MainViewModel.CurrentContentType = _currentContentType;
                    this.MainViewModel.MovieVisible = MovieVisible;
                    this.MainViewModel.PhotoVisible = PhotoVisible;
                    this.MainViewModel.MusicVisible = MusicVisible;
                    this.MainViewModel.ExplorerVisible = ExplorerVisible;
                }
            }
        }

        /// <summary>
        /// Each of the four visibility properties is computed from _currentContentType, so at most
        /// one is Visible at a time.
        /// </summary>
        public Visibility MovieVisible
        {
            get
            {
                return _currentContentType == ContentType.Movie ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility PhotoVisible
        {
            get
            {
                return _currentContentType == ContentType.Photo ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility MusicVisible
        {
            get
            {
                return _currentContentType == ContentType.Music ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility ExplorerVisible
        {
            get
            {
                return _currentContentType == ContentType.Explorer ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        #region " Commands "

        protected void OnMovieView()
        {
            // When offline, the handler shows the warning and returns, leaving the content type
            // unchanged.
            if (!MainViewModel.IsOnline)
            {
                MainViewModel.ShowNetworkWarining();
                return;
            }

            // The wait cursor spans the assignment because the setter's notifications and
            // MainViewModel updates run synchronously.
            Mouse.SetCursor(Cursors.Wait);
            CurrentContentType = ContentType.Movie;
            Mouse.SetCursor(Cursors.Arrow);
        }

        public string TitleName
        {
            get
            {
                // Shows the configured Title only when UserTitleStatus is on; otherwise it shows
                // the fixed text "Media".
                return OptionProperties.Instance.UserTitleStatus ? OptionProperties.Instance.Title : "Media";
            }

            set
            {
                // The assigned value is ignored; setting the property only prompts bindings to
                // re-read the getter.
                OnPropertyChanged("TitleName");
            }
        }

        protected void OnPhotoView()
        {
            if (!MainViewModel.IsOnline)
            {
                MainViewModel.ShowNetworkWarining();
                return;
            }

            // The sound plays only while the SoundStatus option is on, and it plays before the
            // content switch.
            if (OptionProperties.Instance.SoundStatus)
            {
                _mainViewModel.PlaySound(Resources.Windows_Startup);
            }

            Mouse.SetCursor(Cursors.Wait);
            CurrentContentType = ContentType.Photo;
            Mouse.SetCursor(Cursors.Arrow);
        }

        protected void OnMusicView()
        {
            if (!MainViewModel.IsOnline)
            {
                MainViewModel.ShowNetworkWarining();
                return;
            }
            
            if (OptionProperties.Instance.SoundStatus)
            {
                _mainViewModel.PlaySound(Resources.Windows_Startup);
            }

            Mouse.SetCursor(Cursors.Wait);
            CurrentContentType = ContentType.Music;
            Mouse.SetCursor(Cursors.Arrow);
        }

        protected void OnExplorerView()
        {
            // Unlike the other handlers, this one returns silently when offline and sets no wait
            // cursor.
            if (!MainViewModel.IsOnline)
            {
                return;
            }

            if (OptionProperties.Instance.SoundStatus)
            {
                _mainViewModel.PlaySound(Resources.Windows_Startup);
            }

            CurrentContentType = ContentType.Explorer;
        }

        /// <summary>
        /// Each command is created on first access and cached, so every binding receives the same
        /// instance.
        /// </summary>
        public ICommand MovieView
        {
            get
            {
                if (_movieView == null)
                {
                    _movieView = new DelegateCommand(OnMovieView);
                }

                return _movieView;
            }
        }

        public ICommand PhotoView
        {
            get
            {
                if (_photoView == null)
                {
                    _photoView = new DelegateCommand(OnPhotoView);
                }

                return _photoView;
            }
        }

        public ICommand MusicView
        {
            get
            {
                if (_musicView == null)
                {
                    _musicView = new DelegateCommand(OnMusicView);
                }

                return _musicView;
            }
        }

        public ICommand ExplorerView
        {
            get
            {
                if (_explorerView == null)
                {
                    _explorerView = new DelegateCommand(OnExplorerView);
                }

                return _explorerView;
            }
        }

        #endregion
    }
}
