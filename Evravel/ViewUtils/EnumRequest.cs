/*
 * Enums for view layout, content kind, playback and keyboard actions, plus numeric request and
 * response codes whose explicit values give each member its integer identity.
 */
namespace Evravel.ViewUtils
{
    public enum ViewType
    {
        Tile = 0,
        List,
        Grid,
        Album,
        None
    }

    public enum ContentType
    {
        Movie = 0,
        Photo,
        Music,
        Explorer
    }

    public enum IntroRequestType
    {
        /// <summary>
        /// The members after this count up from 9901, so ISHIDDENWIN is 9906.
        /// </summary>
        INTROREQ_VISIBILITY = 9901,
        INTROREQ_STARTMOVIE ,
        INTROREQ_STARTPHOTO,
        INTROREQ_STARTMUSIC,
        INTROREQ_TOPMOST,
        INTROREQ_ISHIDDENWIN
    }

    public enum MiniRequestType
    {
        /// <summary>
        /// PLAYLISTREFRESH through PLAYLISTREFRESHTOPLAY are 3301 to 3303, and TOPMOST jumps to
        /// 3403.
        /// </summary>
        MINIREQ_PLAYLISTREFRESH = 3301,
        MINIREQ_TITLECHANGED,
        MINIREQ_PLAYLISTREFRESHTOPLAY,
        MINIREQ_TOPMOST = 3403
    }

    public enum DMSRequestType
    {
        DMSREQ_ALIVE = 6,
        DMSREQ_QUICKREFRESH = 13,

        DMSREQ_ISAGGREGATION = 71,

        DMSREQ_QPLAYTO_START = 81
    }

    public enum DMSRespondType
    {
        NULL = 0,
        /// <summary>
        /// Numbered in blocks: quick refresh runs 1300 to 1302, add folder 1700 to 1704, and alive
        /// 600 to 602.
        /// </summary>
        DMSRES_QUICKREFRESHREADY = 1300,
        DMSRES_QUICKREFRESHOK,
        DMSRES_QUICKREFRESHERROR,

        DMSRES_ADDFOLDER_READY = 1700,
        DMSRES_ADDFOLDER_OK,
        DMSRES_ADDFOLDER_ERROR,
        DMSRES_ADDING_FOLDER,
        DMSRES_ADDFOLDER_DONE,

        DMSRES_STARTSERVICEOK = 101,
        DMSRES_ENDSERVICEOK = 201,

        DMSRES_ALIVE_NONE = 600,
        DMSRES_ALIVE_ON,
        DMSRES_ALIVE_OFF,

        /// <summary>
        /// 1705 comes right after ADDFOLDER_DONE at 1704, so it does not collide with that block.
        /// </summary>
        DMSREQ_THUMBNAIL_OK = 1705
    }

    public enum DMRRequestType
    {
        /// <summary>
        /// The members run 701, 702 and 703.
        /// </summary>
        DMRREQ_PLAYCONTENT = 701,
        DMRREQ_ADDCONTENTLIST,
        DMRREQ_PLAYCONTENTLIST
    }

    public enum DmrViewState
    {
        Ready,
        Playing,
        Active,
        PlayList
    }

    public enum DmrViewType
    {
        PlayTo,
        PlayList
    }

    public enum KeyboardAction
    {
        Play,
        Stop,
        PreviousTrack,
        NextTrack,
        Repeat,
        FastForwardTrack,
        RewindTrack,
        VolumeUp,
        VolumeDown,
        Mute
    }

    public enum RepeatPlayState
    {
        Normal,
        One,
        All,
    }
}
