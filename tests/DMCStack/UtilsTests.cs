using System;
using System.IO;
using System.Linq;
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
            var item = new LibraryContainer { Id = "v1", Title = "Film", Type = LibraryObjectType.VideoItem, Tag = "film_0", Server = new Server { Name = "NAS" } };
            item.ResourceItems.Add(new Resource { ProtocolInfo = "http-get:*:video/mpeg:*", Url = "http://127.0.0.1:9000/v1.mpg" });
            var collection = new LibraryCollection();
            collection.AddItem(item);

            string path = Path.Combine(TestDataFolderFramework.Root, Guid.NewGuid() + ".xml");
            try
            {
                var serializer = new XmlSerializer(typeof(LibraryCollection));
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

        [Fact]
        public void TheLoggerWritesEachLineToTheUsersLogFolder()
        {
            string marker = Guid.NewGuid().ToString("N");
            FileLogger.Instance.Log(LogLevel.Debug, "plain {" + marker + "}");
            FileLogger.Instance.Log(LogLevel.DBG, "server : {0}", marker + "-udn");
            FileLogger.Instance.Log(LogLevel.VERBOSE, "StartThread : ", new InvalidOperationException(marker + "-fault"));

            string text = string.Join("\n", Directory.GetFiles(FileLogger.Instance.LogFolder.Replace('\\', '/')).Select(File.ReadAllText));
            Assert.Contains("plain {" + marker + "}", text);
            Assert.Contains("server : " + marker + "-udn", text);
            Assert.Contains(marker + "-fault", text);
            Assert.StartsWith(UserSettings.Instance.UserApplicationDirectory + "log\\" + UserInfo.UserName, FileLogger.Instance.LogFolder);
        }

        [Fact]
        public void TheSavedServerListIsKeptForTheNextStart()
        {
            UserSettings.Instance.saveDMSLIST(new[] { "uuid:a", "uuid:b" }, new[] { "A", "B" }, new[] { "127.0.0.1", "127.0.0.2" });

            var next = (UserSettings)Activator.CreateInstance(typeof(UserSettings), true);
            Assert.True(next.verifyDMSList(new[] { "uuid:b", "uuid:a" }));
            Assert.False(next.verifyDMSList(new[] { "uuid:a" }));
            Assert.False(next.verifyDMSList(new[] { "uuid:a", "uuid:c" }));
        }
    }
}
