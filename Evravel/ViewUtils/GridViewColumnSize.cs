namespace Evravel.ViewUtils
{
    /// <summary>
    /// Column widths of the content list's grid view, stored by OptionProperties.
    /// </summary>
    public class GridViewColumnSize
    {
        public int title;
        public int duration;
        public int subTitle;
        public int size;
        public int date;
        public int resolution;
        public int dmsName;
        public int rating;
        public int artist;
        public int genre;
        public int album;
        public int trackNumber;
        public int bitrate;
    }
}
