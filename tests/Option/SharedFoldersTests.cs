using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using libDragType;
using SmartShareOption.ViewUtils;
using Xunit;

namespace Tests.Option
{
    /// <summary>
    /// The shared folders and files the options program keeps in the server's SSContents.db
    /// (in the temporary data folder), as its OK and Apply save them and its tree reads them.
    /// </summary>
    [Collection("LocalLibrary")]
    public class SharedFoldersTests
    {
        private static string DBFolder
        {
            get { return Path.Combine(UserSettings.Instance.UserApplicationDirectory.Replace('\\', '/'), "User", UserInfo.UserName, "DB"); }
        }

        private static void Clear()
        {
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists(DBFolder))
                Directory.Delete(DBFolder, true);
        }

        /// <summary>
        /// Starts on a data folder where the media server has never run: the first save makes DB\.
        /// </summary>
        [Fact]
        public void SavedRootFoldersAreListedWithTheirRangeAndParent()
        {
            Clear();
            try
            {
                DMSSQLControl db = DMSSQLControl.Instance;
                Assert.Empty(db.ProcGetRootFoldreList());

                db.ProcAddRootFolder(new FolderData { Path = @"D:\Media", Range = RangeState.ALL, Flag = AddFlag.AddItem });
                db.ProcAddRootFolder(new FolderData { Path = @"D:\Media\Photos", ParentPath = @"D:\Media", Range = RangeState.SINGLE });
                // The same path again changes the stored range instead of adding a second root.
                db.ProcAddRootFolder(new FolderData { Path = @"D:\Media", Range = RangeState.SINGLE });

                var roots = db.ProcGetRootFoldreList().OrderBy(f => f.Path).ToList();
                Assert.Equal(new[] { @"D:\Media", @"D:\Media\Photos" }, roots.Select(f => f.Path));
                Assert.Equal(new[] { RangeState.SINGLE, RangeState.SINGLE }, roots.Select(f => f.Range).ToArray());
                Assert.Equal(new[] { null, @"D:\Media" }, roots.Select(f => f.ParentPath));

                // A name with a quote is stored as it is (values go in as parameters).
                db.ProcAddRootFolder(new FolderData { Path = @"D:\Bob's", Range = RangeState.ALL });
                db.ProcRemoveRootFolder(new FolderData { Path = @"D:\Media\Photos", Flag = AddFlag.DeleteItem });
                Assert.Equal(new[] { @"D:\Bob's", @"D:\Media" }, db.ProcGetRootFoldreList().Select(f => f.Path).OrderBy(p => p));
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void SharedFilesAreTheRowsMarkedShared()
        {
            Clear();
            Directory.CreateDirectory(DBFolder);
            try
            {
                using (var conn = new SQLiteConnection("Data Source=" + Path.Combine(DBFolder, "SSContents.db")))
                {
                    conn.Open();
                    foreach (string sql in new[] {
                        "CREATE TABLE tbl_contents (id TEXT, filename TEXT, type INTEGER, storagepath TEXT, sharepath TEXT, addflag INT)",
                        @"INSERT INTO tbl_contents VALUES ('m1', 'song.mp3', 1, 'C:\Music', 'C:\Music', 1)",
                        @"INSERT INTO tbl_contents VALUES ('p1', 'cat.jpg', 2, 'C:\Music\Art', 'C:\Music\Art', 1)",
                        @"INSERT INTO tbl_contents VALUES ('v9', 'gone.mpg', 3, 'C:\Video', 'C:\Video', 0)" })
                        new SQLiteCommand(sql, conn).ExecuteNonQuery();
                }

                List<ContentData> files = DMSSQLControl.Instance.ProcGetContentList();
                Assert.Equal(new[] { "m1", "p1" }, files.Select(f => f.ID));
                Assert.Equal(new[] { TreeViewType.Music, TreeViewType.Photo }, files.Select(f => f.Type).ToArray());
                Assert.Equal(@"C:\Music\song.mp3", files[0].StoragePath + "\\" + files[0].FileName);
                Assert.Equal(@"C:\Music\Art", files[1].SharePath);
            }
            finally
            {
                Clear();
            }
        }

        /// <summary>
        /// AddFolder sorts the chosen folders before it gives nested ones their parent: a folder
        /// must come before the folders inside it, whatever the letter case.
        /// </summary>
        [Fact]
        public void AFolderSortsBeforeTheFoldersInsideIt()
        {
            var folders = new List<FolderData> { new FolderData { Path = @"d:\media\photos\" }, new FolderData { Path = @"E:\" }, new FolderData { Path = @"D:\Media\" } };
            folders.Sort(new DinoComparerToFolderData());
            Assert.Equal(new[] { @"D:\Media\", @"d:\media\photos\", @"E:\" }, folders.Select(f => f.Path));

            var paths = new List<string> { @"D:\Media\Photos\", @"c:\x\", @"d:\media\" };
            paths.Sort(new DinoComparerToString());
            Assert.Equal(new[] { @"c:\x\", @"d:\media\", @"D:\Media\Photos\" }, paths);
        }
    }
}
