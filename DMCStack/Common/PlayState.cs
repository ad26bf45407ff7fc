using System;

namespace DMCStack.Common
{
    /// <summary>
    /// A renderer's transport state (the UPnP TransportState values). The other spellings the
    /// callers use are aliases of the same states.
    /// </summary>
    public enum PlayState
    {
        STOPPED,
        Stop = STOPPED,
        Stopped = STOPPED,
        PLAYING,
        Play = PLAYING,
        PAUSED_PLAYBACK,
        PAUSED,
        TRANSITIONING,
        NO_MEDIA_PRESENT
    }

    /// <summary>
    /// What failed on a renderer. The other spellings the callers use are aliases of the same
    /// errors.
    /// </summary>
    public enum StandardError
    {
        SE_PLAY,
        Play = SE_PLAY,
        SE_PAUSE,
        Pause = SE_PAUSE,
        SE_STOP,
        Stop = SE_STOP,
        SE_SEEK,
        Seek = SE_SEEK,
        SeekError = SE_SEEK,
        SE_SETVOLUME,
        Volume = SE_SETVOLUME,
        SE_INVALID_FORMAT,
        FileNotFound = SE_INVALID_FORMAT,
        /// <summary>UPnP error 701: the transition is not available now.</summary>
        STD_ERR_701
    }

    public class StandardErrorException : Exception
    {
        public StandardErrorException(StandardError error)
            : base(error.ToString())
        {
            Error = error;
        }

        public StandardError Error { get; private set; }
    }

    /// <summary>
    /// One candidate resource of an item for a renderer: its protocolInfo and URL.
    /// </summary>
    public class Resolution
    {
        public string Protocol { get; set; }
        public string Url { get; set; }
    }
}
