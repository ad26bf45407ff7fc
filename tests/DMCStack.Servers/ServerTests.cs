/*
 * Runs media-server discovery and library aggregation against MediaServer devices served on
 * 127.0.0.1. Each test builds a Node tree and serves it through StandIn. Find writes the device
 * description URLs into the shared UserSettings and runs ServerManager.FindServers. Aggregate then
 * drives LibraryAggregation and records the items and completion events in arrival order. Because
 * UserSettings and the library cache are shared, the class restores the URL setting in Dispose,
 * and the tests call ClearServer to drop cached libraries. The Devices collection keeps these
 * tests from running in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using DMCStack.Common;
using DMCStack.MediaServer;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using libDragType;
using MediaServerStandIn;
using Xunit;

namespace Tests.Servers
{
    /// <summary>
    /// Media-server discovery and library aggregation as the main program runs them, against
    /// stand-in servers on 127.0.0.1 named by the device-description URL setting.
    /// </summary>
    [Collection("Devices")]
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test captures and later restores the
        /// setting value it found.
        /// </summary>
        private readonly string savedUrls = UserSettings.Instance.DeviceDescriptionUrls;
        /// <summary>
        /// Every device created by StandIn is added here, so Dispose shuts it down even when an
        /// assertion fails.
        /// </summary>
        private readonly List<MediaServer> devices = new List<MediaServer>();

        public void Dispose()
        {
            UserSettings.Instance.DeviceDescriptionUrls = savedUrls;
            devices.ForEach(d => d.Dispose());
        }

        /// <summary>
        /// Records servers in the order ServerAdded is called, and sets Completed when the search
        /// ends. Removals are ignored.
        /// </summary>
        private class Observer : IServerManagerCallback
        {
            public readonly List<Server> Added = new List<Server>();
            public readonly ManualResetEvent Completed = new ManualResetEvent(false);
            public void ServerAdded(Server server) { Added.Add(server); }
            public void ServerRemoved(Server server) { }
            public void ServerSearchComplete() { Completed.Set(); }
        }

        /// <summary>
        /// Children are appended in the order given, under the storageFolder container class.
        /// </summary>
        private static Node Container(string id, string title, params Node[] children)
        {
            Node node = new Node { Id = id, Title = title, Class = "object.container.storageFolder" };
            node.Children.AddRange(children);
            return node;
        }

        /// <summary>
        /// Fields are read as name/value pairs. With an odd count, the last name has no value and
        /// is skipped: for 3 strings, i takes only the value 0.
        /// </summary>
        private static Node Item(string id, string title, string upnpClass, params string[] fields)
        {
            Node node = new Node { Id = id, Title = title, Class = upnpClass };
            for (int i = 0; i + 1 < fields.Length; i += 2)
                node.Fields[fields[i]] = fields[i + 1];
            return node;
        }

        /// <summary>
        /// Attributes pair up the same way as Item fields, and a trailing unpaired string is
        /// ignored.
        /// </summary>
        private static Res Res(string protocolInfo, string url, params string[] attributes)
        {
            Res res = new Res { ProtocolInfo = protocolInfo, Url = url };
            for (int i = 0; i + 1 < attributes.Length; i += 2)
                res.Attributes[attributes[i]] = attributes[i + 1];
            return res;
        }

        /// <summary>Folders with a music track, a video and a photo, each with its res entries.</summary>
        private static Node Library(string rootId = "0")
        {
            // The track sits two folders deep (m, then m2), so aggregation must descend more than
            // one level to find it. Its date, album, artist, genre and art URI are checked field
            // by field in the aggregation test.
            Node track = Item("t1", "Song", "object.item.audioItem.musicTrack", "dc:date", "2011-05-01", "upnp:album", "LP",
                "upnp:artist", "Band", "upnp:genre", "Rock", "upnp:albumArtURI", "http://127.0.0.1/art/t1.jpg");
            // Both of the track's res entries are expected to stay as resources, in this order.
            // Size, duration and bitrate are expected to come from this first one.
            track.Resources.Add(Res("http-get:*:audio/mpeg:DLNA.ORG_PN=MP3", "http://127.0.0.1/t1.mp3", "size", "3000", "duration", "0:03:00.000", "bitrate", "16000"));
            track.Resources.Add(Res("http-get:*:audio/L16:DLNA.ORG_PN=LPCM", "http://127.0.0.1/t1.pcm", "duration", "0:03:00.000"));
            Node video = Item("v1", "Film", "object.item.videoItem.movie", "dc:date", "2012-01-02");
            video.Resources.Add(Res("http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_PS_NTSC", "http://127.0.0.1/v1.mpg", "size", "90000", "duration", "1:30:00", "resolution", "720x480"));
            // The srt entry is expected to become the video's subtitle path rather than a
            // resource.
            video.Resources.Add(Res("http-get:*:text/srt:*", "http://127.0.0.1/v1.srt"));
            Node photo = Item("p1", "Beach", "object.item.imageItem.photo", "dc:date", "2013-07-08");
            photo.Resources.Add(Res("http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_LRG", "http://127.0.0.1/p1.jpg", "size", "500", "resolution", "1920x1080", "colorDepth", "24"));
            // The JPEG_TN entry is expected to become the photo's ArtUri. Only the large JPEG
            // stays a resource.
            photo.Resources.Add(Res("http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_TN", "http://127.0.0.1/p1_tn.jpg"));
            // A rootId other than "0" is how ABrowseFaultDoesNotStopTheOtherServers builds a
            // server that yields no items and is browsed once.
            return Container(rootId, "Root", Container("m", "Music", Container("m2", "Albums", track)), Container("v", "Videos", video), Container("p", "Photos", photo));
        }

        private MediaServer StandIn(Node root, string name = "Shelf")
        {
            // Each device gets a new GUID UDN, so two devices serving the same tree are still
            // separate servers.
            MediaServer device = new MediaServer(root, name, "uuid:" + Guid.NewGuid());
            devices.Add(device);
            return device;
        }

        private static List<Server> Find(Observer observer, params string[] urls)
        {
            // Servers are discovered only from this ';'-joined list. A new ServerManager is
            // created on every call, and the method returns once ServerSearchComplete fires.
            UserSettings.Instance.DeviceDescriptionUrls = string.Join(";", urls);
            ServerManager manager = new ServerManager();
            manager.Observers.Add(observer);
            manager.FindServers();
            Assert.True(observer.Completed.WaitOne(30000));
            return observer.Added;
        }

        private Server FindOne(MediaServer device)
        {
            // Single fails the test unless exactly one server was reported.
            return Find(new Observer(), device.DescriptionUrl).Single();
        }

        /// <summary>Starts every server and waits for each AggregationCompleted; returns the events in order.</summary>
        private static List<object> Aggregate(LibraryAggregation aggregation, params Server[] servers)
        {
            // The list mixes LibraryContainer items and the Server objects passed to
            // AggregationCompleted, in arrival order. The countdown starts at the number of
            // servers and is signalled once per completion. The handlers stay attached to the
            // aggregation, so each further run uses a new LibraryAggregation.
            List<object> events = new List<object>();
            CountdownEvent completed = new CountdownEvent(servers.Length);
            aggregation.ItemAdded += (s, e) => { lock (events) events.Add(e.NewItem); };
            aggregation.AggregationCompleted += server => { lock (events) events.Add(server); completed.Signal(); };
            foreach (Server server in servers)
                aggregation.StartAggregation(server);
            Assert.True(completed.Wait(30000));
            return events;
        }

        private static string UnreachableUrl()
        {
            // Binding to port 0 lets the system choose a free port. Stopping the listener at once
            // leaves nothing listening there, so the URL refuses connections.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/description.xml";
        }

        [Fact]
        public void FindServersReportsTheServerOfTheSettingThenCompletes()
        {
            MediaServer device = StandIn(Library(), "Living room NAS");
            Server server = FindOne(device);

            Assert.Equal("Living room NAS", server.Name);
            Assert.StartsWith("uuid:", server.UniqueDeviceName);
            Assert.Equal(IPAddress.Loopback, server.IPAddress);
            // IsValid is expected to be true while the device runs and false after it is disposed.
            // FindByUDN is expected to return the same Server instance.
            Assert.True(server.IsValid());
            Assert.Same(server, server.ServerManager.FindByUDN(server.UniqueDeviceName));

            device.Dispose();
            Assert.False(server.IsValid());
        }

        [Fact]
        public void AnUnreachableDescriptionIsSkippedAndTheSearchStillCompletes()
        {
            MediaServer device = StandIn(Library(), "Reachable");
            // The unreachable URL is listed first, so the search must skip it and still report the
            // reachable server and complete.
            Assert.Equal("Reachable", Find(new Observer(), UnreachableUrl(), device.DescriptionUrl).Single().Name);
        }

        [Fact]
        public void AggregationReportsEachMediaItemWithItsFieldsThenCompletes()
        {
            Server server = FindOne(StandIn(Library()));
            LibraryAggregation aggregation = new LibraryAggregation();
            List<object> events = Aggregate(aggregation, server);
            // Dropping the cached library keeps later tests, which use the same UDN cache, from
            // reading this run's result.
            aggregation.ClearServer(server, true);

            // The completion event is expected only after all of the server's items.
            Assert.Same(server, events.Last());
            List<LibraryContainer> items = events.OfType<LibraryContainer>().ToList();
            // The IDs are sorted because the order in which items arrive is not part of the
            // expectation.
            Assert.Equal(new[] { "p1", "t1", "v1" }, items.Select(i => i.Id).OrderBy(i => i).ToArray());
            Assert.All(items, i => Assert.Same(server, i.Server));
            Assert.All(items, i => Assert.Equal(server.UniqueDeviceName, i.UniqueDeviceName));

            LibraryContainer track = items.Single(i => i.Id == "t1");
            Assert.Equal(LibraryObjectType.AudioItem, track.Type);
            Assert.True(track.IsMusicItem);
            Assert.Equal(new[] { "Song", "2011-05-01", "LP", "Band", "Rock", "http://127.0.0.1/art/t1.jpg", "3000", "0:03:00.000", "16000" },
                new[] { track.Title, track.Date, track.Album, track.Artist, track.Genre, track.ArtUri, track.Size, track.Duration, track.BitRate });
            Assert.Equal(new[] { "http-get:*:audio/mpeg:DLNA.ORG_PN=MP3", "http-get:*:audio/L16:DLNA.ORG_PN=LPCM" }, track.ResourceItems.Select(r => r.ProtocolInfo));
            Assert.Equal("http://127.0.0.1/t1.pcm", track.ResourceItems[1].Url);

            LibraryContainer video = items.Single(i => i.Id == "v1");
            Assert.True(video.IsVideoItem);
            Assert.Equal("720x480", video.Resolution);
            Assert.Equal("http://127.0.0.1/v1.mpg", video.ResourceItems.Single().Url);
            // The srt res from Library sets SubTitle and SubTitlePath. The video keeps only the
            // MPEG entry as a resource.
            Assert.True(video.SubTitle);
            Assert.Equal("http://127.0.0.1/v1.srt", video.SubTitlePath);

            LibraryContainer photo = items.Single(i => i.Id == "p1");
            Assert.True(photo.IsPhotoItem);
            Assert.Equal(new[] { "24", "1920x1080", "500", "2013-07-08" }, new[] { photo.ColorDepth, photo.Resolution, photo.Size, photo.Date });
            Assert.Equal("http://127.0.0.1/p1_tn.jpg", photo.ArtUri);
            Assert.Equal("http://127.0.0.1/p1.jpg", photo.ResourceItems.Single().Url);
        }

        [Fact]
        public void AContainerLargerThanOneBrowsePageIsReadWhole()
        {
            Node many = Container("many", "Many");
            // 250 children are more than one browse page holds, so aggregation must keep
            // requesting pages until the container is exhausted.
            for (int i = 0; i < 250; i++)
                many.Children.Add(Item("t" + i, "Track " + i, "object.item.audioItem.musicTrack"));
            Server server = FindOne(StandIn(Container("0", "Root", many)));
            LibraryAggregation aggregation = new LibraryAggregation();
            List<object> events = Aggregate(aggregation, server);
            aggregation.ClearServer(server, true);

            // Distinct counts each ID once, so this checks that all 250 arrived; it does not check
            // that none arrived twice.
            Assert.Equal(250, events.OfType<LibraryContainer>().Select(i => i.Id).Distinct().Count());
        }

        [Fact]
        public void TheLibraryIsCachedUntilClearServerDropsIt()
        {
            MediaServer device = StandIn(Library());
            Server server = FindOne(device);
            LibraryAggregation aggregation = new LibraryAggregation();
            string cacheList = Path.Combine(LibraryAggregation.CacheFolder, "CacheList.xml");
            // Finds the LIST entry under CACHELIST whose UUID attribute equals the server's UDN,
            // or returns null once that entry is gone.
            Func<XElement> entry = () => XDocument.Load(cacheList).Descendants("CACHELIST").Descendants("LIST")
                .FirstOrDefault(e => e.Attribute("UUID").Value == server.UniqueDeviceName);

            Aggregate(aggregation, server);
            int browsed = device.BrowseCount;
            // The cache entry stores this machine's current address, not the server's.
            Assert.Equal(NetUtils.GetCurrentIPAddress().ToString(), entry().Attribute("IPADDR").Value);

            // A fresh aggregation of the same server must come from the cache. The browse count
            // stays the same, and three items with resources are still tied to the same Server
            // object.
            List<object> cached = Aggregate(new LibraryAggregation(), server);
            Assert.Equal(browsed, device.BrowseCount);
            Assert.Equal(3, cached.OfType<LibraryContainer>().Count(i => i.Server == server && i.ResourceItems.Count > 0));

            aggregation.ClearServer(server, true);
            // ClearServer removes the server's entry from CacheList.xml, so the next aggregation
            // browses the device again.
            Assert.Null(entry());
            Assert.Equal(3, Aggregate(new LibraryAggregation(), server).OfType<LibraryContainer>().Count());
            Assert.True(device.BrowseCount > browsed);
            // Cleared again so the cache written by the third run does not carry over to other
            // tests.
            aggregation.ClearServer(server, true);
        }

        [Fact]
        public void ABrowseFaultDoesNotStopTheOtherServers()
        {
            MediaServer broken = StandIn(Library("root"), "Broken");
            MediaServer good = StandIn(Library(), "Good");
            List<Server> servers = Find(new Observer(), broken.DescriptionUrl, good.DescriptionUrl);
            LibraryAggregation aggregation = new LibraryAggregation();
            // The broken server is listed first, so a failure there must not block the good
            // server's aggregation.
            List<object> events = Aggregate(aggregation, servers.ToArray());
            servers.ForEach(s => aggregation.ClearServer(s, true));

            // Both servers are expected to report completion, but only the good server contributes
            // items, and the broken one is browsed once with no retry.
            Assert.Equal(2, events.OfType<Server>().Count());
            Assert.Equal(new[] { "Good", "Good", "Good" }, events.OfType<LibraryContainer>().Select(i => i.Server.Name));
            Assert.Equal(1, broken.BrowseCount);
        }
    }
}
