namespace SmartShareIntro
{
    /// <summary>
    /// Codes sent to the main program's window with message 0x838; the same values as the main
    /// program's IntroRequestType.
    /// </summary>
    public enum IntroRequestType
    {
        INTROREQ_VISIBILITY = 9901,
        INTROREQ_STARTMOVIE,
        INTROREQ_STARTPHOTO,
        INTROREQ_STARTMUSIC,
        INTROREQ_TOPMOST,
        INTROREQ_ISHIDDENWIN
    }
}
