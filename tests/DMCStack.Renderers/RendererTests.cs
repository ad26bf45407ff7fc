using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DMCStack.Common;
using DMCStack.MediaRenderer;
using DMCStack.Utils;
using libDragType;
using RendererStandIn;
using Xunit;

namespace Tests.Renderers
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters here because every test
    /// rewrites the same process-wide DeviceDescriptionUrls setting.
    /// </summary>
    [Collection("Devices")]
    public class RendererTests
    {
        const string Mp3 = "http-get:*:audio/mpeg:DLNA.ORG_PN=MP3";
        const string Ntsc = "http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_PS_NTSC";
        const string Matroska = "http-get:*:video/x-matroska:*";

        /// <summary>
        /// Added is a plain List, so tests read it only after Completed has been set. AddedOn holds
        /// the context that was current during the last RendererAdded call.
        /// </summary>
        class Observer : IRendererManagerCallback
        {
            public readonly List<Renderer> Added = new List<Renderer>();
            public readonly ManualResetEventSlim Completed = new ManualResetEventSlim();
            public SynchronizationContext AddedOn;
            public void RendererAdded(Renderer renderer) { Added.Add(renderer); AddedOn = SynchronizationContext.Current; }
            public void RendererRemoved(Renderer renderer) { }
            public void RendererSearchComplete() { Completed.Set(); }
        }

        static RendererManager Find(Observer observer, params StandInRenderer[] devices)
        {
            string saved = UserSettings.Instance.DeviceDescriptionUrls;
            UserSettings.Instance.DeviceDescriptionUrls = string.Join(";", devices.Select(d => d.DescriptionUrl));
            try
            {
                RendererManager manager = new RendererManager();
                manager.Observers.Add(observer);
                manager.FindRenderers();
                Assert.True(observer.Completed.Wait(TimeSpan.FromSeconds(20)));
                return manager;
            }
            finally
            {
                UserSettings.Instance.DeviceDescriptionUrls = saved;
            }
        }

        static Renderer Find(StandInRenderer device)
        {
            Observer observer = new Observer();
            Find(observer, device);
            // Single also asserts that the search reported exactly one renderer.
            return observer.Added.Single();
        }

        static StandInRenderer StandIn(string modelName = "Test Renderer", string modelNumber = "2.0")
        {
            return new StandInRenderer(modelName, modelNumber, TimeSpan.FromMinutes(2));
        }

        static PlayListItem Item(params string[] protocolUrlPairs)
        {
            // The ampersand in Title checks XML escaping of the metadata. The two-minute Duration
            // is what the position and seek assertions below expect.
            LibraryContainer content = new LibraryContainer { Id = "7", ParentID = "3", Title = "Clip & Song", Duration = "0:02:00", IsVideoItem = true };
            // Arguments come in protocol/URL pairs; an odd count would index past the end on the
            // last URL.
            for (int i = 0; i < protocolUrlPairs.Length; i += 2)
                content.ResourceItems.Add(new Resource { ProtocolInfo = protocolUrlPairs[i], Url = protocolUrlPairs[i + 1] });
            return new PlayListItem(content, 0);
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls at most 100 times, 100 ms apart, so about 10 seconds. The final assert
            // re-evaluates the condition so that a timeout fails the test.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void FindRenderersReportsTheStandInAndCheckAccessFollowsIt()
        {
            using (StandInRenderer device = StandIn())
            {
                Observer observer = new Observer();
                RendererManager manager = Find(observer, device);

                Renderer renderer = observer.Added.Single();
                Assert.Equal(device.UniqueDeviceName, renderer.UniqueDeviceName);
                Assert.Equal("Test Renderer", renderer.ModelName);
                Assert.Equal("127.0.0.1", renderer.IPAddress.ToString());
                Assert.Same(renderer, manager.RendererMap[device.UniqueDeviceName]);
                Assert.True(manager.CheckAccess(device.UniqueDeviceName));

                device.Dispose();
                Assert.False(manager.CheckAccess(device.UniqueDeviceName));
            }
        }

        /// <summary>A context, such as a UI thread's, that is current while it runs what is posted to it.</summary>
        class PostingContext : SynchronizationContext
        {
            /// <summary>
            /// Unlike the base SynchronizationContext, this one makes itself current on the pool
            /// thread before running the callback, so Observer.AddedOn can tell which context the
            /// report came through.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                ThreadPool.QueueUserWorkItem(_ => { SetSynchronizationContext(this); d(state); });
            }
        }

        /// <summary>
        /// 007 makes the manager on its UI thread and refreshes from a pool thread, which has no context:
        /// the renderers found are reported on the creating thread's context all the same.
        /// </summary>
        [Fact]
        public void ASearchStartedWithoutAContextReportsOnTheCreatingThreadsContext()
        {
            using (StandInRenderer device = StandIn())
            {
                // The PostingContext is current only while the manager is constructed; the old
                // context is restored straight after, so FindRenderers later runs on a fresh
                // thread with no context.
                SynchronizationContext saved = SynchronizationContext.Current, creating = new PostingContext();
                SynchronizationContext.SetSynchronizationContext(creating);
                RendererManager manager = new RendererManager();
                SynchronizationContext.SetSynchronizationContext(saved);
                Observer observer = new Observer();
                manager.Observers.Add(observer);
                string savedUrls = UserSettings.Instance.DeviceDescriptionUrls;
                UserSettings.Instance.DeviceDescriptionUrls = device.DescriptionUrl;
                try
                {
                    Thread caller = new Thread(manager.FindRenderers);
                    caller.Start();
                    caller.Join();
                    Assert.True(observer.Completed.Wait(TimeSpan.FromSeconds(20)));
                }
                finally
                {
                    UserSettings.Instance.DeviceDescriptionUrls = savedUrls;
                }
                Assert.Same(creating, observer.AddedOn);
            }
        }

        [Fact]
        public void PlaybackAsTheRendererItemDrivesItMatchesTheDeviceAndStateChanged()
        {
            using (StandInRenderer device = StandIn())
            {
                Renderer renderer = Find(device);
                ConcurrentDictionary<string, string> state = new ConcurrentDictionary<string, string>();
                // Keeps the latest value per state variable. A ConcurrentDictionary is used
                // because the events may come from other threads than the test's.
                StateChangedDelegate handler = (name, value) => state[name] = value;
                renderer.StateChanged += handler;
                try
                {
                    PlayListItem item = Item(Mp3, "http://127.0.0.1:9/clip.mp3");
                    renderer.Play(item);
                    Assert.Equal("http://127.0.0.1:9/clip.mp3", device.CurrentUri);
                    Assert.Contains("Clip &amp; Song", device.CurrentUriMetaData);
                    // GetOrAdd avoids a KeyNotFoundException before the first TransportState
                    // event; later waits index directly because the key then exists.
                    WaitFor(() => state.GetOrAdd("TransportState", "") == "PLAYING");
                    Assert.Equal("PLAYING", device.TransportState);
                    Assert.Equal(PlayState.Play, renderer.GetCurrentState());

                    Assert.True(renderer.Seek(item, TimeSpan.FromSeconds(30)));
                    PlayListItemPosition position = renderer.GetCurrentTrackPosition(item);
                    Assert.InRange(position.Position, TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(40));
                    Assert.Equal(TimeSpan.FromMinutes(2), position.Duration);
                    Assert.False(renderer.Seek(item, TimeSpan.FromMinutes(5)));

                    renderer.Pause();
                    WaitFor(() => state["TransportState"] == "PAUSED_PLAYBACK");
                    Assert.Equal("PAUSED_PLAYBACK", device.TransportState);

                    renderer.SetVolume(20);
                    renderer.SetMute(true);
                    WaitFor(() => state.GetOrAdd("Volume", "") == "20" && state.GetOrAdd("Mute", "") == "1");
                    Assert.Equal(20, device.Volume);
                    Assert.True(device.Mute);
                    Assert.Equal(20.0, renderer.GetVolume());
                    Assert.True(renderer.GetMute());

                    renderer.Stop(item);
                    WaitFor(() => state["TransportState"] == "STOPPED");
                    Assert.Equal("STOPPED", device.TransportState);
                    Assert.Equal(TimeSpan.Zero, device.Position);
                }
                finally
                {
                    renderer.StateChanged -= handler;
                }
            }
        }

        [Fact]
        public void AShimmedModelGetsItsPreferredResourceAndOthersTheFirstPlayable()
        {
            using (StandInRenderer shimmed = StandIn("Samsung DTV DMR", "1.0"))
            using (StandInRenderer plain = StandIn())
            {
                Observer observer = new Observer();
                Find(observer, shimmed, plain);
                // The plain renderer gets clip.mp3, the first listed resource its Sink can play,
                // because Matroska is not in the Sink. The model named "Samsung DTV DMR" gets the
                // NTSC MPEG resource although it is listed last.
                PlayListItem item = Item(Matroska, "http://127.0.0.1:9/clip.mkv", Mp3, "http://127.0.0.1:9/clip.mp3", Ntsc, "http://127.0.0.1:9/clip.mpg");

                foreach (Renderer renderer in observer.Added)
                    renderer.SetAVTransportURI(item);

                Assert.Equal("http://127.0.0.1:9/clip.mpg", shimmed.CurrentUri);
                Assert.Equal("http://127.0.0.1:9/clip.mp3", plain.CurrentUri);
            }
        }

        [Fact]
        public void ARendererFaultArrivesAsStandardErrorException()
        {
            using (StandInRenderer device = StandIn())
            {
                Renderer renderer = Find(device);

                StandardErrorException error = Assert.Throws<StandardErrorException>(() => renderer.Play(Item(Ntsc, "no such resource")));
                Assert.Equal(StandardError.SE_INVALID_FORMAT, error.Error);
                // The device never accepted a URI, so its transport state stays at its initial
                // value.
                Assert.Equal("NO_MEDIA_PRESENT", device.TransportState);
            }
        }
    }
}
