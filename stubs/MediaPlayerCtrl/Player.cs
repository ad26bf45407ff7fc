// Stand-in for the media player control the renderer window hosts (a WinForms control over the
// system's media player, which can't be had here). It decodes nothing and shows a black area; it
// keeps what it is told to play and raises its state events as a player does (ready, playing,
// paused, stopped), on the thread that created it, and its position runs while it "plays". The
// length of a medium is unknown to it (Duration 0).
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace MediaPlayerCtrl
{
    public enum PlayerState
    {
        PlayerState_UNDEFINED, PlayerState_STOPPED, PlayerState_PAUSED, PlayerState_PLAYING, PlayerState_BUFFERING,
        PlayerState_WAITING, PlayerState_ENDED, PlayerState_TRANSITIONING, PlayerState_READY, PlayerState_RECONNECTING
    }

    public class EventStateChangeEvent : EventArgs
    {
        public PlayerState newState;
    }

    public class EventErrorItem : EventArgs
    {
        public string errorDescription;
    }

    public class Player : UserControl
    {
        public delegate void EventHandlerPlayStateChange(object sender, EventStateChangeEvent e);
        public delegate void EventHandlerSystemKeyUp(int key);
        public delegate void EventHandlerMediaError(object sender, EventErrorItem e);

        public event EventHandlerPlayStateChange PlayStateChange;
        public event EventHandlerSystemKeyUp PlaySystemKeyUp;
        public event EventHandlerMediaError MediaError;

        private readonly SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
        private int mediaKind;
        private double position;
        private DateTime playingSince = DateTime.MinValue;

        public Player(int width, int height, int volume)
        {
            Width = width;
            Height = height;
            Volume = volume;
            BackColor = System.Drawing.Color.Black;
        }

        public int Volume { get; set; }
        public bool Mute { get; set; }
        public string DefaultAlbumArtURI { get; set; }
        public string AlbumArtURI { get; set; }
        public string CurrentURI { get; private set; }
        public double Duration { get { return 0; } }

        public double Position
        {
            get { return playingSince == DateTime.MinValue ? position : position + (DateTime.Now - playingSince).TotalSeconds; }
        }

        public void SetLogFolderPath(string path) { }
        public void SetLogoPath(string path) { }
        public void EnableContextMenu(bool enable) { }
        public void Initialize() { }

        public void Finish()
        {
            DoStop();
        }

        /// <summary>
        /// kind: 1 audio, 2 image, 3 video. Returns 0 (started).
        /// </summary>
        public int DoPlay(string url, int kind)
        {
            CurrentURI = url;
            mediaKind = kind;
            position = 0;
            Raise(PlayerState.PlayerState_TRANSITIONING);
            Raise(PlayerState.PlayerState_READY);
            playingSince = DateTime.Now;
            Raise(PlayerState.PlayerState_PLAYING);
            return 0;
        }

        public void DoPause()
        {
            position = Position;
            playingSince = DateTime.MinValue;
            Raise(PlayerState.PlayerState_PAUSED);
        }

        public void DoResume()
        {
            playingSince = DateTime.Now;
            Raise(PlayerState.PlayerState_PLAYING);
        }

        /// <summary>
        /// Returns 0 (stopped).
        /// </summary>
        public int DoStop()
        {
            position = 0;
            playingSince = DateTime.MinValue;
            Raise(PlayerState.PlayerState_STOPPED);
            return 0;
        }

        public void DoSeek(uint seconds)
        {
            position = seconds;
            if (playingSince != DateTime.MinValue)
                playingSince = DateTime.Now;
        }

        /// <summary>
        /// MediaType (video, audio, image), SourceUrl and Title (the file name) of what plays; ""
        /// for what a player reads from the medium itself.
        /// </summary>
        public string GetMediaInfo(string name)
        {
            if (name == "MediaType")
                return mediaKind == 1 ? "audio" : mediaKind == 2 ? "image" : mediaKind == 3 ? "video" : "";
            if (name == "SourceUrl")
                return CurrentURI ?? "";
            if (name == "Title" && CurrentURI != null)
                return Path.GetFileName(new Uri(CurrentURI).LocalPath);
            return "";
        }

        private void Raise(PlayerState state)
        {
            context.Post(s => { if (PlayStateChange != null) PlayStateChange(this, new EventStateChangeEvent { newState = state }); }, null);
        }
    }
}
