/*
 * Checks that the local server is read from the library databases in the per-user DB folder rather
 * than browsed over the network. The test writes Appinfo.ini and two SQLite databases, then
 * subscribes to ItemAdded and AggregationCompleted before calling StartAggregation, so that no
 * early event is lost. It waits for completion and checks the item URL and that no cache file was
 * written. SubAggregation(0, server) then picks up content that only SSContents.db lists. The
 * finally block releases SQLite handles before deleting the folder.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using DMCStack.Common;
using DMCStack.MediaServer;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using Xunit;

namespace Tests.Servers
{
    /// <summary>
    /// The local server ("uuid:" + DMSSQLControl.GetUUID()) is gathered from its database, not browsed.
    /// </summary>
    [Collection("LocalLibrary")]
    public class LocalServerTests
    {
        /// <summary>
        /// Computed once, when the class is first used: the folder under UserApplicationDirectory,
        /// User, the user name and DB. LocalLibraryTests reads the same folder, and both classes
        /// share the LocalLibrary collection, so their tests do not write it at the same time.
        /// </summary>
        private static readonly string DBFolder = Path.Combine(UserSettings.Instance.UserApplicationDirectory.Replace('\\', '/'), "User", UserInfo.UserName, "DB");

        /// <summary>
        /// Opens the named database file in DBFolder and runs each statement in the order given.
        /// System.Data.SQLite creates the file on Open if it does not exist, so CREATE TABLE starts
        /// from an empty file. A statement that throws stops the ones after it.
        /// </summary>
        private static void Execute(string db, params string[] sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(DBFolder, db)))
            {
                conn.Open();
                foreach (string s in sql)
                    new SQLiteCommand(s, conn).ExecuteNonQuery();
            }
        }

        [Fact]
        public void TheLocalServerIsReadFromItsDatabase()
        {
            Directory.CreateDirectory(DBFolder);
            try
            {
                File.WriteAllText(Path.Combine(DBFolder, "Appinfo.ini"), "[1]\r\nIPAddr=127.0.0.1\r\nPort=9000\r\nUUID=4d696e69-local\r\n");
                // The UPnP class string goes in the last column, GROUPID, while the class column
                // stays empty. Only m1 exists here, so the first aggregation should report exactly
                // one item.
                Execute("ContentsDirectory.db",
                    "CREATE TABLE Tbl_object (id TEXT, parentid TEXT, title TEXT, class TEXT, type INTEGER, size INTEGER, date TEXT, didl TEXT, storagepath TEXT, librarypath TEXT, GROUPID TEXT)",
                    "CREATE TABLE tbl_movie_mt (id TEXT, albumarturi TEXT)", "CREATE TABLE tbl_photo_mt (id TEXT, albumarturi TEXT)", "CREATE TABLE tbl_music_mt (id TEXT, albumarturi TEXT)",
                    "INSERT INTO Tbl_object VALUES ('m1', 'f1', 'Song', '', 1, 0, '', '<item><dc:title>Song</dc:title><res protocolInfo=\"http-get:*:audio/mpeg:*\">http:///m1.mp3</res></item>', 'C:\\Music\\song.mp3', 'C:\\Music', 'object.item.audioItem.musicTrack')");
                // n1 is in SSContents.db with addflag 1 and type 2 but not in Tbl_object, so
                // StartAggregation does not report it. SubAggregation is expected to add it as a
                // photo.
                Execute("SSContents.db",
                    "CREATE TABLE tbl_contents (id TEXT, filename TEXT, type INTEGER, storagepath TEXT, sharepath TEXT, addflag INT)",
                    "INSERT INTO tbl_contents VALUES ('n1', 'new.jpg', 2, 'C:\\Photo\\new.jpg', 'C:\\Photo', 1)");
                // The UDN must be "uuid:" plus the UUID that DMSSQLControl returns, which is read
                // from the Appinfo.ini written above. That match is what marks this Server as the
                // local one.
                Server server = new Server { UniqueDeviceName = "uuid:" + DMSSQLControl.Instance.GetUUID(), Name = "This PC" };
                LibraryAggregation aggregation = new LibraryAggregation();
                List<LibraryContainer> items = new List<LibraryContainer>();
                ManualResetEvent completed = new ManualResetEvent(false);
                // The list is locked because handlers can run on an aggregation thread while the
                // test thread waits on completed.
                aggregation.ItemAdded += (s, e) => { lock (items) items.Add(e.NewItem); };
                aggregation.AggregationCompleted += s => completed.Set();

                aggregation.StartAggregation(server);
                // The 30-second bound makes a stalled aggregation fail the test instead of hanging
                // it.
                Assert.True(completed.WaitOne(30000));
                Assert.Equal("http://127.0.0.1:9000/m1.mp3", items.Single().ResourceItems.Single().Url);
                // The cache file name is the UDN with its colons removed plus ".xml". The local
                // server is expected to leave no such file.
                Assert.False(File.Exists(Path.Combine(LibraryAggregation.CacheFolder, server.UniqueDeviceName.Replace(":", "") + ".xml")));

                // The assertion directly after this call relies on SubAggregation raising
                // ItemAdded for n1 before it returns. The expected order is m1 from the first
                // pass, then n1.
                aggregation.SubAggregation(0, server);
                Assert.Equal(new[] { "m1", "n1" }, items.Select(i => i.Id));
                Assert.True(items[1].IsPhotoItem);
            }
            finally
            {
                // Pooled connections keep the database files open, and Directory.Delete would fail
                // on open files.
                SQLiteConnection.ClearAllPools();
                Directory.Delete(DBFolder, true);
            }
        }
    }
}
