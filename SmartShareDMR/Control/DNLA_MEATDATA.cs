/*
 * Declares a plain value type holding one media item's descriptive metadata as strings: title,
 * genre, resolution, duration, URL, subtitle and album details.
 */
namespace SmartShareDMR.Control
{
    public struct DNLA_MEATDATA
    {
        public string dcTitle;
        public string dcGenre;
        public string dcDate;
        public string dcActor;

        public string dcResolution;
        public string dcBitrate;
        public string dcDuration;
        public string dcFilesize;

        public string dcUrl;
        public string dcSubtitle;

        public string dcCreator;

        public string dcArtist;
        public string dcAlbum;
        public string dcTracknum;



    }
}
