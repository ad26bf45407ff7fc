using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using DMCStack.Common;
using DMCStack.Utils;

using Evravel.Models;
using Evravel.ViewUtils;

namespace Evravel.ViewModels
{
    /// <summary>
    /// The player of one renderer: plays the queue of its DMRItem on the renderer and shows what
    /// is playing. Renderer calls run one after another in call order; the *Async forms return at
    /// once, the others wait for the call. The renderer's state changes come back through DMRItem.
    /// </summary>
    public class PlayControlViewModel : ViewModelBase
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private readonly object rendererLock = new object();
        private Task rendererTask = Task.FromResult(0);

        private ContentType _currentContentType;
        private string _currentContentTitle = string.Empty;
        private string _currentContentPlayTime = TimeSpan.Zero.ToString("h\\:mm\\:ss");
        private string _currentContentDurationTime = TimeSpan.Zero.ToString("h\\:mm\\:ss");
        private TimeSpan _position;
        private PlayPauseState _playPauseState = PlayPauseState.Play;
        private Visibility _repeatVisible = Visibility.Collapsed;
        private double _playPhotoTimerSeconds;
        private bool _prevEnabled, _nextEnabled, _playEnabled;
        private DelegateCommand _playPause, _stop, _next, _previous, _mute;

        public MainViewModel mainViewModel;

        /// <summary>
        /// "AddTo" when the content view's Add to filled an empty queue.
        /// </summary>
        public string PlayModel { get; set; }

        public PlayControlViewModel(DMRItem dmr)
        {
            Dmr = dmr;
            _playPhotoTimerSeconds = UserSettings.Instance.SlideShowTimeout;
        }

        public DMRItem Dmr { get; private set; }

        public ContentType CurrentContentType
        {
            get { return _currentContentType; }
            set { _currentContentType = value; OnPropertyChanged("CurrentContentType"); }
        }

        public string CurrentContentTitle
        {
            get { return _currentContentTitle; }
            set { _currentContentTitle = value; OnPropertyChanged("CurrentContentTitle"); }
        }

        public string CurrentContentPlayTime
        {
            get { return _currentContentPlayTime; }
            set { _currentContentPlayTime = value; OnPropertyChanged("CurrentContentPlayTime"); }
        }

        public string CurrentContentDurationTime
        {
            get { return _currentContentDurationTime; }
            set { _currentContentDurationTime = value; OnPropertyChanged("CurrentContentDurationTime"); }
        }

        /// <summary>
        /// The play position: shown as the play time, and moved on the position slider unless the
        /// slider is being dragged.
        /// </summary>
        public TimeSpan Position
        {
            get { return _position; }
            set
            {
                _position = value;
                CurrentContentPlayTime = value.ToString("h\\:mm\\:ss");
                if (Dmr.CurrentPosition != null && !Dmr.PauseTrackPositionUpdate)
                {
                    Dmr.CurrentPosition.Position = value;
                }
                OnPropertyChanged("Position");
            }
        }

        public PlayPauseState PlayPauseState
        {
            get { return _playPauseState; }
            set { _playPauseState = value; OnPropertyChanged("PlayPauseState"); }
        }

        public Visibility RepeatVisible
        {
            get { return _repeatVisible; }
            set { _repeatVisible = value; OnPropertyChanged("RepeatVisible"); }
        }

        public RepeatPlayState RepeatState
        {
            get { return Dmr.RepeatState; }
        }

        /// <summary>
        /// Seconds each photo is shown; the queue's photo rows and the running slide follow it.
        /// </summary>
        public double PlayPhotoTimerSeconds
        {
            get { return _playPhotoTimerSeconds; }
            set
            {
                _playPhotoTimerSeconds = value;
                if (Dmr.SlideshowHelper != null)
                {
                    Dmr.SlideshowHelper.SlideShowTimeout = value;
                }
                Dmr.PlayPhoToTimer(value);
                OnPropertyChanged("PlayPhotoTimerSeconds");
            }
        }

        public double Volume
        {
            get
            {
                try
                {
                    return Dmr.Renderer.GetVolume();
                }
                catch (StandardErrorException)
                {
                    return 0;
                }
            }
            set
            {
                RunOnRenderer(() => Dmr.Renderer.SetVolume(value), true);
                OnPropertyChanged("Volume");
            }
        }

        public bool GetMute()
        {
            try
            {
                return Dmr.Renderer.GetMute();
            }
            catch (StandardErrorException)
            {
                return false;
            }
        }

        public bool PrevEnabled { get { return _prevEnabled; } }
        public bool NextEnabled { get { return _nextEnabled; } }
        public bool PlayEnabled { get { return _playEnabled; } }

        public ICommand PlayPause { get { return _playPause ?? (_playPause = new DelegateCommand(OnPlayPause)); } }
        public ICommand Stop { get { return _stop ?? (_stop = new DelegateCommand(OnStop)); } }
        public ICommand Next { get { return _next ?? (_next = new DelegateCommand(MoveNextContent)); } }
        public ICommand Previous { get { return _previous ?? (_previous = new DelegateCommand(MovePreviousContent)); } }
        public ICommand Mute { get { return _mute ?? (_mute = new DelegateCommand(OnMute)); } }

        /// <summary>
        /// Previous and next follow the place of the current item in a queue of count items; play
        /// needs a non-empty queue.
        /// </summary>
        public void PlayControlButtonEnabled(int count, int index)
        {
            _playEnabled = count > 0;
            _prevEnabled = count > 1 && index > 0;
            _nextEnabled = count > 1 && index < count - 1;
            OnPropertyChanged("PlayEnabled");
            OnPropertyChanged("PrevEnabled");
            OnPropertyChanged("NextEnabled");
        }

        /// <summary>
        /// The repeat button shows while the queue holds items.
        /// </summary>
        public void RepeatVisibleState()
        {
            RepeatVisible = Dmr.QueueList.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            OnPropertyChanged("RepeatState");
        }

        public void DisableTrackPositionUpdates(bool status)
        {
            Dmr.DisableTrackPositionUpdates(status);
        }

        public void SetScrollViewerPosition()
        {
            if (Dmr.DmrModel != null)
            {
                Dmr.DmrModel.SetScrollViewerPosition(Dmr.CurrentPlayItemIndex);
            }
        }

        /// <summary>
        /// The slider asks for a position in percent of the current item.
        /// </summary>
        public void CurrentPosition_SeekPosition(object sender, EventArgs e)
        {
            Dmr.SeekToPosition(((PlayListItemPositionViewModel)sender).PositionView);
        }

        /// <summary>
        /// Plays the current item of the queue from its start.
        /// </summary>
        public void Play()
        {
            PlayListItem item = PrepareCurrentItem();
            if (item != null)
            {
                RunOnRenderer(() => PlayOnRenderer(item), false);
            }
        }

        public void PlayAsync()
        {
            PlayListItem item = PrepareCurrentItem();
            if (item != null)
            {
                RunOnRenderer(() => PlayOnRenderer(item), true);
            }
        }

        /// <summary>
        /// Plays the current item; a photo first gets a fresh slide clock of PlayPhotoTimerSeconds.
        /// </summary>
        public void PlayPhoto()
        {
            PlayListItem item = Dmr.CurrentPlayItem;
            if (item != null && item.LibraryContainer.IsPhotoItem)
            {
                Dmr.SlideshowHelper = new SlideshowHelper();
                Dmr.SlideshowHelper.SlideShowTimeout = PlayPhotoTimerSeconds;
            }
            Play();
        }

        /// <summary>
        /// Plays the current item again, as a repeat mode does at the end of an item.
        /// </summary>
        public void RepeatPlay()
        {
            PlayPhoto();
        }

        /// <summary>
        /// Stops the renderer and shows the current item stopped at its start; with updateView false
        /// (all renderers stopped at once) only the renderer is stopped. The play state follows the
        /// renderer's reports; callers that end playback set it themselves.
        /// </summary>
        public void StopAction(bool updateView = true)
        {
            PlayListItem item = StopView(updateView);
            RunOnRenderer(() => Dmr.Renderer.Stop(item), false);
        }

        public void StopAsync()
        {
            PlayListItem item = StopView(true);
            RunOnRenderer(() => Dmr.Renderer.Stop(item), true);
        }

        /// <summary>
        /// Goes on to the next item; after the last item it starts again at the first. Repeat-one
        /// plays the same item again.
        /// </summary>
        public void MoveNextContent()
        {
            int count = Dmr.QueueList.Count;
            if (count == 0)
            {
                return;
            }
            if (Dmr.RepeatState != RepeatPlayState.One)
            {
                Dmr.CurrentPlayItemIndex = (Dmr.CurrentPlayItemIndex + 1) % count;
            }
            PlayMovedItem(count);
        }

        /// <summary>
        /// Goes back one item; before the first item it goes to the last one only with repeat-all.
        /// </summary>
        public void MovePreviousContent()
        {
            int count = Dmr.QueueList.Count;
            if (count == 0)
            {
                return;
            }
            int index = Dmr.CurrentPlayItemIndex - 1;
            if (index < 0)
            {
                index = Dmr.RepeatState == RepeatPlayState.All ? count - 1 : 0;
            }
            Dmr.CurrentPlayItemIndex = index;
            PlayMovedItem(count);
        }

        private void PlayMovedItem(int count)
        {
            PlayControlButtonEnabled(count, Dmr.CurrentPlayItemIndex);
            if (Dmr.DmrModel != null)
            {
                Dmr.DmrModel.PlayItemFontWeights();
            }
            SetScrollViewerPosition();
            PlayPhoto();
        }

        private void OnPlayPause()
        {
            if (Dmr.CurrentState == PlayState.PLAYING)
            {
                RunOnRenderer(() => Dmr.Renderer.Pause(), true);
            }
            else if (Dmr.CurrentState == PlayState.PAUSED)
            {
                RunOnRenderer(() => Dmr.Renderer.Play(), true);
            }
            else
            {
                PlayPhoto();
            }
        }

        /// <summary>
        /// STOPPED is set first, so the renderer's stop report is not taken for the end of the item.
        /// </summary>
        private void OnStop()
        {
            Dmr.CurrentState = PlayState.STOPPED;
            StopAction();
        }

        private void OnMute()
        {
            bool mute = !Dmr.Mute;
            RunOnRenderer(() => Dmr.Renderer.SetMute(mute), true);
        }

        /// <summary>
        /// Shows the current item as starting and lets the slider seek in it; null when the queue
        /// has no current item.
        /// </summary>
        private PlayListItem PrepareCurrentItem()
        {
            PlayListItem item = Dmr.CurrentPlayItem;
            if (item == null)
            {
                return null;
            }
            CurrentContentTitle = item.LibraryContainer.Title;
            CurrentContentDurationTime = item.LibraryContainer.IsPhotoItem
                ? TimeSpan.FromSeconds(PlayPhotoTimerSeconds).ToString("h\\:mm\\:ss")
                : item.LibraryContainer.Duration;
            item.CurrentPosition.Position = TimeSpan.Zero;
            Position = TimeSpan.Zero;
            if (Dmr.CurrentPosition != null)
            {
                Dmr.CurrentPosition.SeekPosition -= CurrentPosition_SeekPosition;
                Dmr.CurrentPosition.SeekPosition += CurrentPosition_SeekPosition;
            }
            return item;
        }

        /// <summary>
        /// A renderer that refuses the item marks it as a file error in the queue and reports it.
        /// </summary>
        private void PlayOnRenderer(PlayListItem item)
        {
            try
            {
                Dmr.Renderer.Play(item);
            }
            catch (StandardErrorException error)
            {
                dispatcher.BeginInvoke(new Action(() =>
                {
                    Dmr.PlayListFileError(Dmr, item, Dmr.QueueList.IndexOf(item));
                    Dmr.SetError(error.Error);
                }));
            }
        }

        private PlayListItem StopView(bool updateView)
        {
            if (updateView)
            {
                PlayPauseState = PlayPauseState.Play;
                Position = TimeSpan.Zero;
            }
            return Dmr.CurrentPlayItem;
        }

        /// <summary>
        /// Queues a renderer call after the earlier ones; waits for it unless async. A refused call
        /// is reported on the UI thread.
        /// </summary>
        private void RunOnRenderer(Action call, bool async)
        {
            Task task;
            lock (rendererLock)
            {
                task = rendererTask = rendererTask.ContinueWith(t =>
                {
                    try
                    {
                        call();
                    }
                    catch (StandardErrorException error)
                    {
                        dispatcher.BeginInvoke(new Action(() => Dmr.SetError(error.Error)));
                    }
                    catch (Exception error)
                    {
                        FileLogger.Instance.Log(LogLevel.ERROR, error);
                    }
                }, TaskScheduler.Default);
            }
            if (!async)
            {
                task.Wait();
            }
        }
    }
}
