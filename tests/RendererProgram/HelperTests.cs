/*
 * Tests the renderer program's helpers on files in a fresh temporary folder: the DIDL-Lite parser
 * for video, music and photo items, the play list reader on XML written as the options program
 * writes it, the configuration that takes its name from Info.xml and keeps its GUID, and a
 * subtitle download from a local HTTP server. The constructor creates the folder and Dispose
 * deletes it with its contents. xUnit builds a new instance for each test, so tests never share
 * files.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using SmartShareDMR.subtitledownload;
using SmartShareDMR.Utils;
using Xunit;

namespace Tests.RendererProgram
{
    public class HelperTests : IDisposable
    {
        /// <summary>
        /// GetRandomFileName gives each instance its own folder name under the temp path.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public HelperTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Wraps the item in a DIDL-Lite root that declares the dc and upnp prefixes used inside
        /// it.
        /// </summary>
        static string Didl(string item)
        {
            return "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\">"
                + "<item id=\"7\" parentID=\"1\" restricted=\"1\">" + item + "</item></DIDL-Lite>";
        }

        [Fact]
        public void PlayRequestMetadataOfVideoMusicAndPhoto()
        {
            Base64 parser = new Base64();
            // A video with two res elements: size, duration and resolution come from the first,
            // and the text/srt one becomes dcSubtitle.
            var video = parser.stringTitle_parsing(Didl("<dc:title>Film</dc:title><upnp:genre>Drama</upnp:genre><upnp:class>object.item.videoItem</upnp:class>"
                + "<res protocolInfo=\"http-get:*:video/avi:*\" size=\"900\" duration=\"1:30:00.000\" resolution=\"640x480\">http://127.0.0.1:1/f.avi</res>"
                + "<res protocolInfo=\"http-get:*:text/srt:*\">http://127.0.0.1:1/f.srt</res>"), 3)[0];
            Assert.Equal("Film", video.dcTitle);
            Assert.Equal("Drama", video.dcGenre);
            Assert.Equal("1:30:00.000", video.dcDuration);
            Assert.Equal("640x480", video.dcResolution);
            Assert.Equal("900", video.dcFilesize);
            Assert.Equal("http://127.0.0.1:1/f.srt", video.dcSubtitle);

            var music = parser.stringTitle_parsing(Didl("<dc:title>Song</dc:title><upnp:artist>Band</upnp:artist><upnp:album>LP</upnp:album>"
                + "<upnp:originalTrackNumber>4</upnp:originalTrackNumber><dc:date>2010-01-01</dc:date><upnp:class>object.item.audioItem.musicTrack</upnp:class>"
                + "<res protocolInfo=\"http-get:*:audio/mpeg:*\" bitrate=\"16000\" duration=\"0:03:25.500\">http://127.0.0.1:1/s.mp3</res>"), 1)[0];
            Assert.Equal("Band", music.dcArtist);
            Assert.Equal("LP", music.dcAlbum);
            Assert.Equal("4", music.dcTracknum);
            Assert.Equal("2010-01-01", music.dcDate);
            Assert.Equal("16000", music.dcBitrate);
            // The music item has no subtitle res, so dcSubtitle stays null.
            Assert.Null(music.dcSubtitle);

            var photo = parser.stringTitle_parsing(Didl("<dc:title>Beach</dc:title><upnp:class>object.item.imageItem.photo</upnp:class>"
                + "<res protocolInfo=\"http-get:*:image/jpeg:*\" resolution=\"1024x768\">http://127.0.0.1:1/p.jpg</res>"), 2)[0];
            Assert.Equal("Beach", photo.dcTitle);
            Assert.Equal("1024x768", photo.dcResolution);
            // The photo has no duration attribute, and dcDuration comes back as an empty string,
            // not null as the music item's missing subtitle is.
            Assert.Equal("", photo.dcDuration);
            Assert.Equal("http://127.0.0.1:1/p.jpg", photo.dcUrl);
        }

        [Fact]
        public void PlayListAsTheOptionsWriteIt()
        {
            // With no DMRPlayList.xml in the folder, the reader returns an empty list.
            Assert.Empty(new DMRPlayList(folder).DMRPlayList_To());

            // The options program's writer (CreatWPLFile).
            XmlTextWriter xmlDoc = new XmlTextWriter(Path.Combine(folder, "DMRPlayList.xml"), Encoding.UTF8);
            xmlDoc.WriteStartElement("root");
            xmlDoc.WriteComment("Encoding : UTF8");
            xmlDoc.WriteStartElement("path");
            xmlDoc.WriteAttributeString("title", "Holiday");
            xmlDoc.WriteAttributeString("size", null);
            xmlDoc.WriteAttributeString("src", @"C:\Videos\holiday.avi");
            // The element's text is the subtitle path and comes back as sub_smi. The type and
            // duration that the file lacks read as empty strings.
            xmlDoc.WriteString(@"C:\Videos\holiday.smi");
            xmlDoc.WriteEndElement();
            xmlDoc.WriteEndElement();
            // Close flushes the writer and releases the file before the reader opens it.
            xmlDoc.Close();

            var list = new DMRPlayList(folder).DMRPlayList_To();
            Assert.Single(list);
            Assert.Equal("Holiday", list[0].title);
            Assert.Equal(@"C:\Videos\holiday.avi", list[0].src);
            Assert.Equal(@"C:\Videos\holiday.smi", list[0].sub_smi);
            Assert.Equal("", list[0].type);
            Assert.Equal("", list[0].duration);
        }

        [Fact]
        public void ConfigIsCreatedWithTheInfoNameThenReused()
        {
            // Info.xml is laid out as the options program writes it, with DeviceName under the
            // root where the configuration reads it.
            File.WriteAllText(Path.Combine(folder, "Info.xml"), "<root><Dms><DmsStart>True</DmsStart></Dms><DeviceName>Den PC</DeviceName></root>");
            config_func config = new config_func(folder);
            // After config_file_null on a folder with no configuration, a GUID exists and the name
            // comes from Info.xml.
            config.config_file_null();
            string guid = config.DeviceGuid("DeviceGuid");
            Assert.Equal("Den PC", config.DeviceName("DeviceName"));
            // Guid.Parse throws if the stored value is not a GUID, which fails the test.
            Guid.Parse(guid);

            // A new config_func on the same folder reads the same GUID, so the GUID is stored in
            // the folder and not generated again.
            config_func again = new config_func(folder);
            Assert.Equal(guid, again.DeviceGuid("DeviceGuid"));
            // info_xml reads "Den PC" from Info.xml, so the new name is "Den PC 2". The GUID stays
            // the same after the rename.
            again.option_pc_setup(again.info_xml("DeviceName") + " 2");
            Assert.Equal("Den PC 2", new config_func(folder).DeviceName("DeviceName"));
            Assert.Equal(guid, new config_func(folder).DeviceGuid("DeviceGuid"));
        }
        [Fact]
        public void SubtitleOfAPlayedUrlIsDownloadedIntoTheFolder()
        {
            // A listener bound to port 0 is given a free port by the system. The port is released
            // and then used for the HttpListener prefix.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            try
            {
                // The server answers only the first request, with a three-line SRT body. It does
                // so on a continuation so that the download below can run on this thread.
                Task serve = server.GetContextAsync().ContinueWith(t =>
                {
                    byte[] body = Encoding.UTF8.GetBytes("1\n00:00:01,000 --> 00:00:02,000\nHello\n");
                    t.Result.Response.OutputStream.Write(body, 0, body.Length);
                    t.Result.Response.Close();
                });
                // The file is saved under the last segment of the URL path, film.srt, inside the
                // given folder.
                string file = new SubTitleDownload().Playlist_double_click_subtitle("http://127.0.0.1:" + port + "/sub/film.srt", folder);
                Assert.Equal(Path.Combine(folder, "film.srt"), file);
                Assert.Contains("Hello", File.ReadAllText(file));
                // Waiting lets the response finish before the finally block closes the listener.
                serve.Wait(5000);
            }
            finally
            {
                server.Close();
            }
        }
    }
}
