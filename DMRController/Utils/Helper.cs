using System;
using System.Linq;

namespace DMRController.Utils 
{
    /// <summary>
    /// mini pc sends request to controller
    /// </summary>
    public enum MiniRequestType
    {
        /// <summary>
        /// These numbers are the codes exchanged with the mini pc, so both sides must use the same
        /// values; renumbering breaks the exchange.
        /// </summary>
        MINIREQ_PLAYLISTREFRESH = 3301,		    /// request to update selected playlist, used after user access playlist, after WM_RELOADPLAYLIST
        MINIREQ_TITLECHANGED = 3302,			/// request to update title on controller as to current playing track, used after track change
        MINIREQ_PLAYLISTREFRESHTOPLAY = 3303,   /// request to update full playlist and start from start
        MINIREQ_TOPMOST = 3403,				    /// request to show main window and set it to topmost
    };

    /// <summary>
    /// current repeat state for controller
    /// </summary>
    public enum RepeatStateEnum
    {
        /// <summary>
        /// Being zero, ALL is what an unset field of this enum holds.
        /// </summary>
        ALL = 0,
        SINGLE = 1,
        NONE = 2,
    };
}

namespace MiniController.Utils 
{
    /// <summary>
    /// mini pc respond to controller
    /// </summary>
    public enum DMSRespondType
    {
        /// <summary>
        /// These fixed response codes must match on both sides.
        /// </summary>
        DMSREQ_QPLAYTO_READY = 8001,			/// respond that this device is capable to play
        DMSREQ_QPLAYTO_OK = 8002,				/// respond that play has been requested
        DMSREQ_QPLAYTO_ERROR = 8003,			/// respond that wasn't able to request play to
    };

    /// <summary>
    /// mini pc request to controller
    /// </summary>
    public enum DMSRequestType
    {
        DMSREQ_QPLAYTO_START = 81,				    /// request to start enum available players, please, respond ASAP
    };

    public delegate void DMREventHandler(object sender, EventArgs e);

    /// <summary>
    /// keyboard shotcut actions
    /// </summary>
    public enum KeyboardAction
    {
        /// <summary>
        /// Values are implicit, counting from 0 in declaration order, so inserting or reordering
        /// members shifts every later number.
        /// </summary>
        Play,
        Stop,
        PreviousTrack,
        NextTrack,
        Repeat,
        FastForwardTrack,
        RewindTrack,
        VolumeUp,
        VolumeDown,
        Mute,
    };
}
