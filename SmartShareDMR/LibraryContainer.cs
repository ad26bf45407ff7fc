/*
 * Holds one play list row as a set of properties that notify bound controls. Each upper-case
 * property stores its value through Set, which raises PropertyChanged. The lower-case properties
 * forward to the upper-case ones and keep no value of their own. The public fields at the end hold
 * bookkeeping values and raise no notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using libDragType;

namespace SmartShareDMR
{
    /// <summary>
    /// One item of the renderer's play list. The lower-case names are the same values as the
    /// upper-case ones (the window's parts use both).
    /// </summary>
    public class LibraryContainer : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _title, _size, _contentURL, _duration, _date, _genre, _artist, _album, _trackNumber,
            _bitRate, _resolution, _subTitlePath, _fontColor;
        private bool _isChecked;
        private LibraryObjectType _type;

        /// <summary>
        /// [CallerMemberName] fills in the calling property's name, for example "Title" from the
        /// Title setter. PropertyChanged is raised on every set, even when the value is unchanged.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public string Title { get { return _title; } set { Set(ref _title, value); } }
        public string Size { get { return _size; } set { Set(ref _size, value); } }
        public string ContentURL { get { return _contentURL; } set { Set(ref _contentURL, value); } }
        public string Duration { get { return _duration; } set { Set(ref _duration, value); } }
        public string Date { get { return _date; } set { Set(ref _date, value); } }
        public string Genre { get { return _genre; } set { Set(ref _genre, value); } }
        public string Artist { get { return _artist; } set { Set(ref _artist, value); } }
        public string Album { get { return _album; } set { Set(ref _album, value); } }
        public string TrackNumber { get { return _trackNumber; } set { Set(ref _trackNumber, value); } }
        public string BitRate { get { return _bitRate; } set { Set(ref _bitRate, value); } }
        public string Resolution { get { return _resolution; } set { Set(ref _resolution, value); } }
        public string SubTitlePath { get { return _subTitlePath; } set { Set(ref _subTitlePath, value); } }
        // "0" for a queued item, "2" for the one playing.
        public string FontColor { get { return _fontColor; } set { Set(ref _fontColor, value); } }
        public bool IsChecked { get { return _isChecked; } set { Set(ref _isChecked, value); } }
        public LibraryObjectType Type { get { return _type; } set { Set(ref _type, value); } }

        /// <summary>
        /// A change made through an alias is reported under the upper-case name ("Title", not
        /// "title"), because the alias calls the upper-case setter.
        /// </summary>
        public string title { get { return Title; } set { Title = value; } }
        public string contentURL { get { return ContentURL; } set { ContentURL = value; } }
        public string duration { get { return Duration; } set { Duration = value; } }
        public string date { get { return Date; } set { Date = value; } }
        public string artist { get { return Artist; } set { Artist = value; } }
        public string resolution { get { return Resolution; } set { Resolution = value; } }
        public string subTitlePath { get { return SubTitlePath; } set { SubTitlePath = value; } }
        public string fontColor { get { return FontColor; } set { FontColor = value; } }
        public LibraryObjectType type { get { return Type; } set { Type = value; } }

        /// <summary>
        /// These fields raise no notification when they change. btnItemDelete_Click renumbers
        /// insertIndex after it removes rows, so each value equals the row's position in queueList.
        /// For example, after row 1 of three is removed, the remaining rows get 0 and 1.
        /// </summary>
        public string author;
        public string libraryPath;
        public int insertIndex;
        public int Error_index;
        public int shuffle_playing;
    }
}
