/*
 * Declares one playlist entry as a value type of five strings.
 */
using System.Xml.Serialization;

namespace SmartShareDMR.Control
{
    public struct PLAYLIST_WPL
    {
        public string title;
        public string duration;
        public string contentURL;
        public string Type;
        public string subTitle;
    }
}
