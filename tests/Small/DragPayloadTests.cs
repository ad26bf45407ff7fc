/*
 * Checks that the drag payload types survive a binary serialization round trip with every field
 * intact. RoundTrip writes a value into a memory stream and reads it back, and each test compares
 * the copy with what it put in, field by field. One test covers collections of folder and file
 * entries; the other covers a single library item whose type is a combined flag value.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using libDragType;
using Xunit;

namespace Tests.Small
{
    /// <summary>
    /// 011 drags folders and files as collections of FolderData and ContentData; across programs
    /// the drop hands them on through binary serialization, with the enums as TypeConvter codes.
    /// </summary>
    public class DragPayloadTests
    {
        /// <summary>
        /// Serializes into a fresh in-memory stream, rewinds it and deserializes, casting back to
        /// T. Each call has its own formatter and stream, so the tests share no state. A type that
        /// is not marked serializable makes Serialize throw.
        /// </summary>
        private static T RoundTrip<T>(T data)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, data);
                // Without rewinding, Deserialize would start reading at the end of the written
                // data and fail.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        [Fact]
        public void DraggedFoldersAndFilesComeBackWhole()
        {
            // The whole collection goes through the round trip, not just its element, so the index
            // 0 checks also show that the single element came back inside it.
            ObservableCollection<FolderData> folders = RoundTrip(new ObservableCollection<FolderData> {
                new FolderData { Path = @"C:\Music\", ParentPath = @"C:\", Range = RangeState.ALL, Flag = AddFlag.AddItem } });
            Assert.Equal(@"C:\Music\", folders[0].Path);
            Assert.Equal(@"C:\", folders[0].ParentPath);
            Assert.Equal(RangeState.ALL, folders[0].Range);
            Assert.Equal(AddFlag.AddItem, folders[0].Flag);

            // Flag is set to default(AddFlag), the enum's zero value, and the last check expects
            // AddFlag.Normal, so this holds only while Normal is that zero value.
            ObservableCollection<ContentData> files = RoundTrip(new ObservableCollection<ContentData> {
                new ContentData { FileName = "a.jpg", ID = "7", Type = TreeViewType.Photo, StoragePath = @"C:\P\a.jpg", SharePath = @"C:\P\a.jpg", Flag = default(AddFlag) } });
            Assert.Equal("a.jpg", files[0].FileName);
            Assert.Equal("7", files[0].ID);
            Assert.Equal(TreeViewType.Photo, files[0].Type);
            Assert.Equal(@"C:\P\a.jpg", files[0].StoragePath);
            Assert.Equal(@"C:\P\a.jpg", files[0].SharePath);
            Assert.Equal(AddFlag.Normal, files[0].Flag);
        }

        [Fact]
        public void LibraryItemComesBackWithItsCombinedType()
        {
            // Type is two flags joined with OR, so the round trip must keep a value that is no
            // single named member.
            ContentDragData item = RoundTrip(new ContentDragData {
                UniqueDeviceName = "uuid:1", ID = "2", ParentID = "1", Title = "t", Artist = "ar", Genre = "g", Duration = "0:01:00",
                Size = "9", Date = "2012", Type = LibraryObjectType.AudioItem | LibraryObjectType.Container, LibraryPath = "l",
                ArtUri = "http://127.0.0.1/a.jpg", BitRate = "128", Author = "au", Publisher = "p", Resolution = "1x1", Rating = "5",
                SubTitle = true, SubTitlePath = "s.srt", ContentURL = "http://127.0.0.1/a.mp3", StoragePath = "sp" });

            // The string fields are compared as two arrays in one assertion, so the expected
            // values must stay in the same order as the properties read back.
            Assert.Equal(new object[] { "uuid:1", "2", "1", "t", "ar", "g", "0:01:00", "9", "2012", "l", "http://127.0.0.1/a.jpg", "128", "au", "p", "1x1", "5", "s.srt", "http://127.0.0.1/a.mp3", "sp" },
                new object[] { item.UniqueDeviceName, item.ID, item.ParentID, item.Title, item.Artist, item.Genre, item.Duration, item.Size, item.Date, item.LibraryPath, item.ArtUri,
                    item.BitRate, item.Author, item.Publisher, item.Resolution, item.Rating, item.SubTitlePath, item.ContentURL, item.StoragePath });
            Assert.Equal(LibraryObjectType.AudioItem | LibraryObjectType.Container, item.Type);
            // SubTitle is the only bool and is checked on its own, outside the string arrays.
            Assert.True(item.SubTitle);
        }
    }
}
