/*
 * Checks what DMSSQLControl reads from the per-user DB folder. Build writes Appinfo.ini,
 * ContentsDirectory.db with item and metadata tables, and SSContents.db with the shared-content
 * table. Each test calls Clear, which releases pooled SQLite handles before deleting the folder,
 * so the next test starts with no databases. The LocalLibrary collection keeps these tests from
 * running at the same time as LocalServerTests, which uses the same folder.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using DMCStack.MediaServer;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using libDragType;
using Xunit;

namespace Tests.DMCStack
{
    /// <summary>
    /// The local library the main program shows, read by DMSSQLControl from the server's
    /// databases and Appinfo.ini in the per-user data folder.
    /// </summary>
    [Collection("LocalLibrary")]
    public class LocalLibraryTests
    {
        /// <summary>
        /// Recomputed on every access from UserApplicationDirectory, which the test framework
        /// points at the run's temporary folder.
        /// </summary>
        private static string DBFolder
        {
            get { return Path.Combine(UserSettings.Instance.UserApplicationDirectory.Replace('\\', '/'), "User", UserInfo.UserName, "DB"); }
        }

        private static void Execute(string db, params string[] sql)
        {
            using (var conn = new SQLiteConnection("Data Source=" + Path.Combine(DBFolder, db)))
            {
                conn.Open();
                foreach (string s in sql)
                    new SQLiteCommand(s, conn).ExecuteNonQuery();
            }
        }

        private static void Build()
        {
            Directory.CreateDirectory(DBFolder);
            File.WriteAllText(Path.Combine(DBFolder, "Appinfo.ini"), "[1]\r\nIPAddr = 127.0.0.1\r\nPort=9000\r\nUUID=4d696e69-local\r\n");
            // f1 is a container row and is expected not to appear among the items. tbl_movie_mt
            // gives v1 the art name cover7, and v1's res entries hold a video, a subtitle and a
            // JPEG_TN thumbnail.
            Execute("ContentsDirectory.db",
                "CREATE TABLE Tbl_object (id TEXT, parentid TEXT, title TEXT, class TEXT, type INTEGER, size INTEGER, date TEXT, didl TEXT, storagepath TEXT, librarypath TEXT, GROUPID TEXT)",
                "CREATE TABLE tbl_movie_mt (id TEXT, albumarturi TEXT)", "CREATE TABLE tbl_photo_mt (id TEXT, albumarturi TEXT)", "CREATE TABLE tbl_music_mt (id TEXT, albumarturi TEXT)",
                "INSERT INTO tbl_movie_mt VALUES ('v1', 'cover7')",
                "INSERT INTO Tbl_object VALUES ('m1', 'f1', 'Song', '', 1, 0, '', '<item><dc:title>Song</dc:title><upnp:artist>Band</upnp:artist><upnp:album>LP</upnp:album><res protocolInfo=\"http-get:*:audio/mpeg:DLNA.ORG_PN=MP3\" size=\"300\" duration=\"0:03:00\">http:///music/m1.mp3</res></item>', 'C:\\Music\\song.mp3', 'C:\\Music', 'object.item.audioItem.musicTrack')",
                "INSERT INTO Tbl_object VALUES ('v1', 'f1', 'Film', '', 3, 0, '', '<item><dc:title>Film</dc:title><res protocolInfo=\"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_PS_NTSC\" size=\"900\" resolution=\"720x480\">http:///video/v1.mpg</res><res protocolInfo=\"http-get:*:text/srt:*\">http:///sub/v1.srt</res><res protocolInfo=\"http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_TN\">http:///thumb/v1.jpg</res></item>', 'C:\\Video\\film.mpg', 'C:\\Video', 'object.item.videoItem')",
                "INSERT INTO Tbl_object VALUES ('f1', '0', 'Music', '', 0, 0, '', '', 'C:\\Music', 'C:\\Music', 'object.container.storageFolder')");
            // m1 and v1 have addflag 1, while p9 alone has addflag 0 and is the one expected in
            // the remove list.
            Execute("SSContents.db",
                "CREATE TABLE tbl_contents (id TEXT, filename TEXT, type INTEGER, storagepath TEXT, sharepath TEXT, addflag INT)",
                "CREATE TABLE tbl_delfolder (path TEXT)",
                "INSERT INTO tbl_contents VALUES ('m1', 'song.mp3', 1, 'C:\\Music\\song.mp3', 'C:\\Music', 1)",
                "INSERT INTO tbl_contents VALUES ('v1', 'film.mpg', 3, 'C:\\Video\\film.mpg', 'C:\\Video', 1)",
                "INSERT INTO tbl_contents VALUES ('p9', 'gone.jpg', 2, 'C:\\Photo\\gone.jpg', 'C:\\Photo', 0)");
        }

        private static void Clear()
        {
            // Without releasing pooled connections, the open database files would block
            // Directory.Delete.
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists(DBFolder))
                Directory.Delete(DBFolder, true);
        }

        [Fact]
        public void ReadsTheItemsAndCountsOfTheLocalLibrary()
        {
            Build();
            try
            {
                DMSSQLControl db = DMSSQLControl.Instance;
                // The UUID is the one written in Appinfo.ini.
                Assert.Equal("4d696e69-local", db.GetUUID());

                var server = new Server { UniqueDeviceName = "uuid:4d696e69-local", Name = "This PC" };
                // The collection passed in is filled and returned with items in m1, v1 order, each
                // tied to this Server and its UDN.
                LibraryCollection collection = db.ProcGetContents(server, new LibraryCollection());

                Assert.Equal(new[] { "m1", "v1" }, collection.Items.Select(i => i.Id).ToArray());
                var song = collection.Items[0];
                Assert.True(song.IsMusicItem);
                Assert.Equal("Band", song.Artist);
                Assert.Equal("LP", song.Album);
                Assert.Equal("uuid:4d696e69-local", song.UniqueDeviceName);
                Assert.Same(server, song.Server);
                Assert.Equal("http://127.0.0.1:9000/music/m1.mp3", song.ResourceItems.Single().Url);

                var film = collection.Items[1];
                Assert.True(film.IsVideoItem);
                Assert.Equal("720x480", film.Resolution);
                Assert.Equal("http://127.0.0.1:9000/video/v1.mpg", film.ResourceItems.Single().Url);
                Assert.Equal("http://127.0.0.1:9000/sub/v1.srt", film.SubTitlePath);
                // The art is expected from tbl_movie_mt's cover7 under a Thumbnail folder, not
                // from the JPEG_TN res entry.
                Assert.EndsWith("Thumbnail\\cover7.jpg", film.ArtUri);

                // SSContents has three rows and ProcSSContentCount is expected to give 2; p9 is
                // the only row with addflag 0. Tbl_object has three rows, one of them the f1
                // container, and ProcContentDirCount is expected to give 2.
                Assert.Equal(2, db.ProcSSContentCount());
                Assert.Equal(2, db.ProcContentDirCount());
                Assert.Equal(new List<string> { "p9" }, db.ProcGetRemoveContentList());
            }
            finally
            {
                Clear();
            }
        }

        [Fact]
        public void AMissingLibraryDatabaseGivesNoContent()
        {
            // With the folder deleted, a count of 0 and an empty list are expected instead of an
            // exception.
            Clear();
            Assert.Equal(0, DMSSQLControl.Instance.ProcSSContentCount());
            Assert.Empty(DMSSQLControl.Instance.ProcGetRemoveContentList());
        }
    }
}
