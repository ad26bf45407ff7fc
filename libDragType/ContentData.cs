/*
 * Holds one content entry's identifier, file name, tree category, storage and share paths and
 * add/delete flag, and carries them through .NET runtime serialization by hand. GetObjectData
 * writes each property under a one-letter key, turning the two enums into digit strings through
 * TypeConvter. The protected constructor reads the same keys back through the matching converters,
 * so both key lists must change together.
 */
using System;


using System.Runtime.Serialization;
using System.Security.Permissions;

namespace libDragType
{
    [Serializable()]
    public class ContentData : ISerializable
    {
        #region Private Variable

        #endregion

        #region Properties

        public string ID { get; set; }

        public string FileName { get; set; }

        public TreeViewType Type { get; set; }

        public string StoragePath { get; set; }

        public string SharePath { get; set; }

        public AddFlag Flag { get; set; }

        #endregion

        #region Constructors

        public ContentData()
        {

        }

        protected ContentData(SerializationInfo info,
                                  StreamingContext context)
        {
            FileName = info.GetString("a");

            ID = info.GetString("b");

            // A tag outside "0", "1", "2" and "4" comes back as VirtualFolder, so a new
            // TreeViewType member would not survive a round trip without a new case in both
            // converters.
            Type = TypeConvter.TreeViewTypeConvter(info.GetString("c"));

            StoragePath = info.GetString("d");

            SharePath = info.GetString("e");

            Flag = TypeConvter.AddFlagConvter(info.GetString("f"));
        }

        #endregion

        #region Interface Implementations

        //Interface Implementation
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("a", FileName);
            info.AddValue("b", ID);
            info.AddValue("c", TypeConvter.TreeViewTypeConvter(Type));
            info.AddValue("d", StoragePath);
            info.AddValue("e", SharePath);
            info.AddValue("f", TypeConvter.AddFlagConvter(Flag));
        }

        #endregion
    }
}
