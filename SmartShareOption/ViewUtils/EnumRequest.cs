namespace SmartShareOption.ViewUtils
{
    /// <summary>
    /// Request codes, sent in wParam of message 3004 to the server or the tray and of message 3005
    /// to the renderer. Codes the other parts already use keep their values: 2 ends the server
    /// (006/014), 6 is ALIVE and 17 ADDFOLDER (007), 34 tells the renderer of a new name (009).
    /// The server and the tray are not in the tree; the other codes are this program's own.
    /// </summary>
    public enum RequestType
    {
        DMSREQ_ENDSERVICE = 2,
        DMSREQ_REFRESHDIR = 3,
        DMSREQ_STOP = 4,
        DMSREQ_ALIVE = 6,
        DMSREQ_REFRESH_STATE = 8,
        DMSREQ_TRANSCODING = 9,
        DMSREQ_FRIENDNAME = 10,
        DMSREQ_DMRACCESS = 11,
        DMSREQ_ADDFOLDER = 17,

        DMRREQ_FRIENDNAME = 34,
        DMRREQ_PLAYRREQMSG_TRUE = 35,
        DMRREQ_PLAYRREQMSG_FALSE = 36,

        TRYREQ_ADDFOLDERCHANGE = 9911
    }

    /// <summary>
    /// Replies, in wParam of message 3004. A reply is its request code times 100 plus a step:
    /// ready 0, OK 1, error 2, as in 007's DMSRespondType (101, 201, 600-602, 1700-1702).
    /// </summary>
    public enum RespondType
    {
        NULL = 0,
        DMSRES_STARTSERVICEOK = 101,
        DMSRES_STARTSERVICEERROR = 102,
        DMSRES_STARTSERVICENODIR = 103,
        DMSRES_ENDSERVICEREADY = 200,
        DMSRES_ENDSERVICEOK = 201,
        DMSRES_ENDSERVICEERROR = 202,
        DMSRES_REFRESHOK = 301,
        DMSRES_REFRESHERROR = 302,
        DMSRES_REFRESH_BUSY = 303,
        DMSRES_STOPOK = 401,
        DMSRES_STOPERROR = 402,
        DMSRES_RESUMESERVICEOK = 501,
        DMSRES_RESUMESERVICEERROR = 502,
        DMSRES_ALIVE_NONE = 600,
        DMSRES_ALIVE_ON = 601,
        DMSRES_ALIVE_OFF = 602,
        DMSRES_PROGRESSCHANGE = 700,
        DMSRES_REFRESH_STATE_TRUE = 801,
        DMSRES_TRANSCODINGREADY = 900,
        DMSRES_TRANSCODINGOK = 901,
        DMSRES_TTRANSCODINERROR = 902,
        DMSRES_FRIENDNAMEOK = 1001,
        DMSRES_FRIENDNAMEERROR = 1002,
        DMSRES_DMRACCESSOK = 1101,
        DMSRES_DMRACCESSERROR = 1102,
        DMSRES_TRAYSTARTSERVICEREADY = 1200,
        DMSRES_TRAYSTARTSERVICEOK = 1201,
        DMSRES_TRAYSTARTSERVICEERROR = 1202,
        DMSRES_ADDFOLDER_OK = 1701,
        DMSRES_ADDFOLDER_ERROR = 1702,

        DMRRES_PLAYRREQMSG_FALSE = 3601,
        DMRRES_END_SERVICE_ERROR = 4202
    }

    /// <summary>
    /// Posted to the renderer in message 3005; 701 plays the list in DMRPlayList.xml (009).
    /// </summary>
    public enum DMRRequestType
    {
        DMRREQ_PLAYCONTENT = 701
    }
}
