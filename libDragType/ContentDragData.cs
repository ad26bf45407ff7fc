/*
 * Defines the payload for a dragged media item, plus the enums, the Resource struct and the string
 * converters shared by the libDragType data classes. ContentDragData supports two paths:
 * XmlSerializer, which uses the public properties, and runtime serialization, where GetObjectData
 * and the protected constructor copy a subset of the properties under short keys. TypeConvter maps
 * TreeViewType, AddFlag and RangeState to and from digit strings equal to each member's numeric
 * value, which ContentData and FolderData use to store their enums.
 */
using System;

using System.Collections.Generic;

using System.Runtime.Serialization;
using System.Security.Permissions;

using System.Xml.Serialization;

namespace libDragType
{
    [Serializable()]
    public class ContentDragData : ISerializable
    {
        #region Properties

        [XmlElement()]
        public string UniqueDeviceName { get; set; }

        [XmlElement()]
        public string ID { get; set; }

        [XmlElement()]
        public string ParentID { get; set; }

        [XmlElement()]
        public string Title { get; set; }

        [XmlElement()]
        public string Size { get; set; }

        [XmlElement()]
        public string Duration { get; set; }

        [XmlElement()]
        public string Date { get; set; }

        [XmlElement()]
        public string Genre { get; set; }

        [XmlElement()]
        public string Artist { get; set; }

        [XmlElement()]
        public string TrackNumber { get; set; }

        [XmlElement()]
        public string BitRate { get; set; }

        [XmlElement()]
        public string Author { get; set; }

        [XmlElement()]
        public string Publisher { get; set; }

        [XmlElement()]
        public LibraryObjectType Type { get; set; }

        public string LibraryPath { get; set; }

        [XmlElement()]
        public string ArtUri { get; set; }

        [XmlElement()]
        public string Rating { get; set; }

        [XmlElement()]
        public string Resolution { get; set; }

        [XmlElement()]
        public bool SubTitle { get; set; }

        [XmlElement()]
        public bool IsSelected { get; set; }

        [XmlElement()]
        public string SubTitlePath { get; set; }

        /// <summary>
        /// Because XmlElement is on a collection, XmlSerializer writes one repeated Resource
        /// element per item with no wrapping list element; this property is not part of the
        /// GetObjectData payload.
        /// </summary>
        [XmlElement()]
        public List<Resource> ResourceItems { get; set; }

        [XmlElement()]
        public string Tag { get; set; }

        [XmlElement()]
        public string StoragePath { get; set; }

        [XmlElement()]
        public string ContentURL { get; set; }

        #endregion

        #region Constructors

        public ContentDragData()
        {
        }

        /// <summary>
        /// The formatter calls this during deserialization; it reads the same keys that
        /// GetObjectData writes, and a key missing from the stream makes SerializationInfo throw
        /// SerializationException. TrackNumber, Tag, IsSelected and ResourceItems are not read, so
        /// they stay null or false after a runtime round trip.
        /// </summary>
        protected ContentDragData(SerializationInfo info,
                                  StreamingContext context)
        {
            UniqueDeviceName = info.GetString("a");
            ID = info.GetString("b");

            ParentID = info.GetString("d");

            Title = info.GetString("e");

            Artist = info.GetString("g");

            Genre = info.GetString("h");
            Duration = info.GetString("i");

            Size = info.GetString("j");

            Date = info.GetString("k");

            // Stored as an unsigned integer, so combined flags survive: AudioItem | Container is
            // written as 17 and cast back to the same pair.
            Type = (LibraryObjectType)info.GetUInt32("l");

            LibraryPath = info.GetString("m");

            ArtUri = info.GetString("o");

            BitRate = info.GetString("r");

            Author = info.GetString("t");

            Publisher = info.GetString("u");

            Resolution = info.GetString("w");

            Rating = info.GetString("1");

            SubTitle = info.GetBoolean("2");

            SubTitlePath = info.GetString("3");

            ContentURL = info.GetString("4");

            StoragePath = info.GetString("5");
        }
        #endregion

        #region Interface Implementations

        //Interface Implementation
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys skip letters such as "c", "f" and "n"; each key here must equal the one the
            // constructor reads for the same property.
            info.AddValue("a", UniqueDeviceName);
            info.AddValue("b", ID);

            info.AddValue("d", ParentID);

            info.AddValue("e", Title);

            info.AddValue("g", Artist);

            info.AddValue("h", Genre);
            info.AddValue("i", Duration);

            info.AddValue("j", Size);

            info.AddValue("k", Date);

            info.AddValue("l", Convert.ToUInt32(Type));

            info.AddValue("m", LibraryPath);

            info.AddValue("o", ArtUri);

            info.AddValue("r", BitRate);

            info.AddValue("t", Author);

            info.AddValue("u", Publisher);

            info.AddValue("w", Resolution);

            info.AddValue("1", Rating);

            info.AddValue("2", SubTitle);

            info.AddValue("3", SubTitlePath);

            info.AddValue("4", ContentURL);

            info.AddValue("5", StoragePath);
        }

        #endregion
    }

    /// <summary>
    /// Each member is a distinct bit, so a value may combine several, and a bitwise test such as
    /// (Type &amp; VideoItem) != 0 picks one out.
    /// </summary>
    [Flags]
    public enum LibraryObjectType
    {
        None = 0x00,
        AudioItem = 0x01,
        VideoItem = 0x02,
        ImageItem = 0x04,
        PlaylistItem = 0x08,
        Container = 0x010,
        MusicAlbumContainer = 0x020,
        PhotoAlbumContainer = 0x040,
        FolderContainer = 0x080,
        RootContainer = 0x0100
    }

    /// <summary>
    /// Not marked Flags; the converters handle only the single members 0, 1, 2 and 4 and send every
    /// other value to VirtualFolder or "8".
    /// </summary>
    public enum TreeViewType
    {
        Folder = 0x00,
        Music = 0x01,
        Video = 0x02,
        Photo = 0x04,
        VirtualFolder = 0x08
    }

    public enum AddFlag
    {
        Normal = 0x00,
        AddItem = 0x01,
        DeleteItem = 0x02
    }

    public enum RangeState
    {
        NONE = 0x02,
        ALL = 0x01,
        SINGLE = 0x00
    }

    /// <summary>
    /// Reading an element from ResourceItems yields a copy, so a changed field must be written back
    /// by assigning the whole struct to the list slot.
    /// </summary>
    public struct Resource
    {
        public string ProtocolInfo;
        public string Url;
        public string Resolution;
        public string BitRate;
        public string Duration;
    }

    public class TypeConvter
    {
        /// <summary>
        /// Matches the exact digit text written by the overload below; null or any other string,
        /// including "8", falls to the default and gives VirtualFolder.
        /// </summary>
        public static TreeViewType TreeViewTypeConvter(string data)
        {
            switch (data)
            {
                case "0":
                    return TreeViewType.Folder;
                case "1":
                    return TreeViewType.Music;
                case "2":
                    return TreeViewType.Video;
                case "4":
                    return TreeViewType.Photo;
                default:
                    return TreeViewType.VirtualFolder;
            }
        }

        /// <summary>
        /// VirtualFolder and any undefined value, such as (TreeViewType)3, take the default branch
        /// and become "8".
        /// </summary>
        public static string TreeViewTypeConvter(TreeViewType data)
        {
            switch (data)
            {
                case TreeViewType.Folder:
                    return "0";
                case TreeViewType.Music:
                    return "1";
                case TreeViewType.Video:
                    return "2";
                case TreeViewType.Photo:
                    return "4";
                default:
                    return "8";
            }
        }

        /// <summary>
        /// Only "0" and "1" are recognized; "2", null or anything else reads as DeleteItem, which
        /// matches the "2" written for DeleteItem below.
        /// </summary>
        public static AddFlag AddFlagConvter(string data)
        {
            switch (data)
            {
                case "0":
                    return AddFlag.Normal;
                case "1":
                    return AddFlag.AddItem;
                default:
                    return AddFlag.DeleteItem;
            }
        }

        public static string AddFlagConvter(AddFlag data)
        {
            switch (data)
            {
                case AddFlag.Normal:
                    return "0";
                case AddFlag.AddItem:
                    return "1";
                default:
                    return "2";
            }
        }

        public static string RangeStateConvter(RangeState data)
        {
            switch (data)
            {
                case RangeState.ALL:
                    return "1";
                case RangeState.NONE:
                    return "2";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Unrecognized text, null included, becomes NONE, so round trips hold for all three
        /// members: ALL goes to "1" and back, NONE to "2" and back, SINGLE to "0" and back.
        /// </summary>
        public static RangeState RangeStateConvter(string data)
        {
            switch (data)
            {
                case "0":
                    return RangeState.SINGLE;
                case "1":
                    return RangeState.ALL;
                default:
                    return RangeState.NONE;
            }
        }
    }
}
