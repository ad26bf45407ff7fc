/*
 * Holds a folder's path, its parent path, a range state and an add/delete flag, and serializes
 * them by hand through ISerializable. GetObjectData stores the two enums as digit strings via
 * TypeConvter under keys "d" and "e". The protected constructor must read the same keys back, so
 * any renamed or added key has to change in both places.
 */
using System;


using System.Runtime.Serialization;
using System.Security.Permissions;

namespace libDragType
{
    [Serializable()]
    public class FolderData : ISerializable
    {
        #region Private Variable

        #endregion

        #region Properties

        public string Path { get; set; }

        public string ParentPath { get; set; }

        public RangeState Range { get; set; }

        public AddFlag Flag { get; set; }

        #endregion

        #region Constructors

        public FolderData()
        {
            
        }

        protected FolderData(SerializationInfo info,
                                  StreamingContext context)
        {
            Path = info.GetString("a");

            ParentPath = info.GetString("b");

            // Text other than "0" or "1" reads back as NONE.
            Range = TypeConvter.RangeStateConvter(info.GetString("d"));

            Flag = TypeConvter.AddFlagConvter(info.GetString("e"));
        }

        #endregion

        #region Interface Implementations

        //Interface Implementation
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("a", Path);
            
            info.AddValue("b", ParentPath);

            info.AddValue("d", TypeConvter.RangeStateConvter(Range));

            info.AddValue("e", TypeConvter.AddFlagConvter(Flag));
        }

        #endregion
    }
}
