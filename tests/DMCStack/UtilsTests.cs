/*
 * Checks utilities of the stack that the programs rely on. These cover the play-list XML round
 * trip, the numeric sort keys read by the content view, the file logger, the saved server list and
 * the subnet comparison. The logger and settings tests go through the UserSettings and FileLogger
 * singletons, whose paths lie under the run's temporary data folder set by
 * TestDataFolderFramework.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using DMCStack.Common;
using DMCStack.MediaServer;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using libDragType;
using Xunit;

namespace Tests.DMCStack
{
    public class UtilsTests
    {
        /// <summary>
        /// The mini controller's play list: written and read back as MiniControllerPlayLists does.
        /// </summary>
        [Fact]
        public void APlayListFileReadsBackAsItWasWritten()
        {
            // Server is set here but expected to be null after reading back, so Server is not part
            // of the serialized item.
            var item = new LibraryContainer { Id = "v1", Title = "Film", Type = LibraryObjectType.VideoItem, Tag = "film_0", Server = new Server { Name = "NAS" } };
            item.ResourceItems.Add(new Resource { ProtocolInfo = "http-get:*:video/mpeg:*", Url = "http://127.0.0.1:9000/v1.mpg" });
            var collection = new LibraryCollection();
            collection.AddItem(item);

            // The file goes in the run's temporary root, and a GUID name keeps it from clashing
            // with other files there.
            string path = Path.Combine(TestDataFolderFramework.Root, Guid.NewGuid() + ".xml");
            try
            {
                var serializer = new XmlSerializer(typeof(LibraryCollection));
                // new UTF8Encoding() writes no byte order mark.
                using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding() }))
                    serializer.Serialize(writer, collection);
                LibraryCollection read;
                using (var stream = new FileStream(path, FileMode.Open))
                    read = (LibraryCollection)serializer.Deserialize(stream);

                LibraryContainer back = read.Items.Single();
                Assert.Equal("Film", back.Title);
                Assert.True(back.IsVideoItem);
                Assert.Equal("film_0", back.Tag);
                Assert.Equal("http://127.0.0.1:9000/v1.mpg", back.ResourceItems.Single().Url);
                Assert.Null(back.Server);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// The content view sorts by these names (ContentsViewModel.SortText), which WPF looks up on
        /// the items: as numbers, so 900 comes before 10000, and 0 where the text is no number.
        /// </summary>
        [Fact]
        public void TheViewsSortKeysAreNumbers()
        {
            // Each key is expected to order numerically: Size "900" gives 900 and comes before
            // "10000". TrackNumber "9" comes before "10", where a text comparison would put "10"
            // first.
            var small = new LibraryContainer { Size = "900", Resolution = "640x480", TrackNumber = "9" };
            var large = new LibraryContainer { Size = "10000", Resolution = "1920x1080", TrackNumber = "10" };
            // Empty or non-numeric text ("", "unknown", "A") is expected to give 0, which sorts
            // first.
            var none = new LibraryContainer { Size = "", Resolution = "unknown", TrackNumber = "A" };
            foreach (string key in new[] { "Lsize", "FrameSize", "FrameSize2", "SortTrackNumber" })
            {
                PropertyInfo property = typeof(LibraryContainer).GetProperty(key);
                // The cast to long needs each property to return a long, since a boxed value
                // unboxes only to its own type.
                Assert.Equal(new[] { none, small, large }, new[] { large, none, small }.OrderBy(i => (long)property.GetValue(i)));
            }
        }

        [Fact]
        public void TheLoggerWritesEachLineToTheUsersLogFolder()
        {
            string marker = Guid.NewGuid().ToString("N");
            // With no arguments, the braces must be written as they are rather than read as a
            // format item.
            FileLogger.Instance.Log(LogLevel.Debug, "plain {" + marker + "}");
            FileLogger.Instance.Log(LogLevel.DBG, "server : {0}", marker + "-udn");
            // The exception's message is expected in the log text along with the message.
            FileLogger.Instance.Log(LogLevel.VERBOSE, "StartThread : ", new InvalidOperationException(marker + "-fault"));

            // Every file in the log folder is read, so the check does not depend on the log file's
            // name.
            string text = string.Join("\n", Directory.GetFiles(FileLogger.Instance.LogFolder.Replace('\\', '/')).Select(File.ReadAllText));
            Assert.Contains("plain {" + marker + "}", text);
            Assert.Contains("server : " + marker + "-udn", text);
            Assert.Contains(marker + "-fault", text);
            // The log folder is expected to start with UserApplicationDirectory, then log\, then
            // the user name.
            Assert.StartsWith(UserSettings.Instance.UserApplicationDirectory + "log\\" + UserInfo.UserName, FileLogger.Instance.LogFolder);
        }

        [Fact]
        public void TheSavedServerListIsKeptForTheNextStart()
        {
            // The three arrays line up by index, pairing each UDN with its name and address.
            UserSettings.Instance.saveDMSLIST(new[] { "uuid:a", "uuid:b" }, new[] { "A", "B" }, new[] { "127.0.0.1", "127.0.0.2" });

            // Creates a new UserSettings through its non-public constructor, as the next start
            // would, so the list must be read back from storage. verifyDMSList is expected to
            // accept the same UDNs in any order and to reject a subset or a different member.
            var next = (UserSettings)Activator.CreateInstance(typeof(UserSettings), true);
            Assert.True(next.verifyDMSList(new[] { "uuid:b", "uuid:a" }));
            Assert.False(next.verifyDMSList(new[] { "uuid:a" }));
            Assert.False(next.verifyDMSList(new[] { "uuid:a", "uuid:c" }));
        }

        [Fact]
        public void AServerOutsideThisSubnetIsToldApart()
        {
            IPAddress current = IPAddress.Parse("192.168.1.20"), mask = IPAddress.Parse("255.255.255.0");
            Assert.True(NetUtils.IsNetworkAreaEqual("192.168.1.7", current, mask));
            Assert.False(NetUtils.IsNetworkAreaEqual("192.168.2.7", current, mask));
            Assert.False(NetUtils.IsNetworkAreaEqual("no address", current, mask));
        }
    }
}
