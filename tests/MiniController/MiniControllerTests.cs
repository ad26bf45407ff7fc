/*
 * Drives the mini controller's PlayListPlayer against state that the main program's singletons
 * hold: a renderer added to the Evravel renderer list, a play list stored through
 * MiniControllerPlayLists, and a StandInRenderer whose description URL is put into UserSettings.
 * The tests share these process-wide singletons, so the class sits in the Devices collection,
 * which xUnit does not run in parallel with itself. Each test restores what it changed in a
 * finally block. Fresh GUIDs keep one run's entries apart from another's.
 */
using System;
using System.Linq;
using System.Threading;
using DMCStack.Common;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using DMCStack.MediaServer;
using DMRController.Utils;
using Evravel.Models;
using libDragType;
using RendererStandIn;
using SmartShare.ViewUtils;
using Xunit;

namespace Tests.MiniController
{
    /// <summary>
    /// The mini controller (003) on what the main program (007) hands it: the renderer list, the
    /// play list file, and the list played on a stand-in renderer through the window's player.
    /// </summary>
    [Collection("Devices")]
    public class MiniControllerTests
    {
        private static LibraryCollection PlayList(params string[] titles)
        {
            LibraryCollection list = new LibraryCollection();
            foreach (string title in titles)
            {
                LibraryContainer item = new LibraryContainer { Id = title, Title = title, Duration = "0:00:02", Type = LibraryObjectType.AudioItem };
                item.ResourceItems.Add(new Resource { ProtocolInfo = "http-get:*:audio/mpeg:*", Url = "http://127.0.0.1:9/" + title + ".mp3" });
                list.AddItem(item);
            }
            return list;
        }

        /// <summary>
        /// Polls every 100 ms, up to 150 times (about 15 seconds), then asserts the condition once
        /// more so that a timeout fails the test.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void TheTitleCarriesTheNicknameThatTheMainProgramStoredAndLooksFor()
        {
            string id = Guid.NewGuid().ToString();
            // The renderer's UDN is "uuid:" plus the GUID, while PlayListPlayer is given the bare
            // GUID.
            RendererItem item = new RendererItem("Den TV", "Den TV", "uuid:" + id, true, "", "", "02:00:" + id.Substring(0, 8), "Box", "127.0.0.1");
            Assert.True(global::Evravel.ViewUtils.RendererListManager.Instance.AddRendererItem(item));
            PlayListPlayer player = new PlayListPlayer(id);

            Assert.Equal("Den TV", global::MiniController.Utils.RendererListManager.Instance.GetRendererItem("uuid:" + id).NickName);
            // The title joins the prefix, the stored nickname and the full UDN. It must equal the
            // string MiniControllerProtocol.MiniControllerTitle builds for the same id.
            Assert.Equal("MiniController_Den TV_uuid:" + id, player.Title);
            Assert.Equal(MiniControllerProtocol.Instance.MiniControllerTitle(id), player.Title);

            // The player was built before this rename, yet its Title shows the new nickname, so
            // Title is worked out on each read.
            item.NickName = "Living room";
            global::Evravel.ViewUtils.RendererListManager.Instance.UpdataRendererItem(item);
            Assert.Equal("MiniController_Living room_uuid:" + id, player.Title);
        }

        [Fact]
        public void ThePlayListThatTheMainProgramWritesIsReadBack()
        {
            string id = Guid.NewGuid().ToString();
            PlayListPlayer player = new PlayListPlayer(id);
            // Loading before any list exists for this id gives an empty list, not an error.
            player.Load();
            Assert.Empty(player.Items);

            // The list is stored under the "uuid:" form of the id, yet the player built with the
            // bare id reads it back.
            MiniControllerPlayLists.Instance.SetPlayLists("uuid:" + id, PlayList("one", "two"));
            try
            {
                player.Load();
                Assert.Equal(new[] { "one", "two" }, player.Items.Select(i => i.Title));
                Assert.Equal("http://127.0.0.1:9/two.mp3", player.Items[1].ResourceItems.Single().Url);
            }
            finally
            {
                MiniControllerPlayLists.Instance.DeletePlayList(id);
            }
        }

        [Fact]
        public void TheListPlaysOnItsRendererTrackAfterTrackAndTheButtonsControlIt()
        {
            string saved = UserSettings.Instance.DeviceDescriptionUrls;
            using (StandInRenderer device = new StandInRenderer("Test Renderer", "1.0", TimeSpan.FromMinutes(2)))
            {
                // Substring(5) removes the five-character "uuid:" prefix from the device's name.
                string id = device.UniqueDeviceName.Substring(5);
                MiniControllerPlayLists.Instance.SetPlayLists(id, PlayList("one", "two"));
                PlayListPlayer player = new PlayListPlayer(id);
                // Setting DeviceDescriptionUrls to the device's URL is what lets FindRenderer
                // reach it. The earlier value is put back in finally.
                UserSettings.Instance.DeviceDescriptionUrls = device.DescriptionUrl;
                try
                {
                    player.Load();
                    player.FindRenderer();
                    // Playback of the first item starts after FindRenderer without any Play call.
                    WaitFor(() => device.CurrentUri == "http://127.0.0.1:9/one.mp3" && device.TransportState == "PLAYING");

                    // The first track ends by itself, the second follows, and after the last the list stops.
                    WaitFor(() => player.Current == 1 && device.CurrentUri == "http://127.0.0.1:9/two.mp3");
                    WaitFor(() => device.TransportState == "STOPPED");
                    // The extra 1.5 s shows that the player neither restarts nor advances once the
                    // last track has stopped.
                    Thread.Sleep(1500);
                    Assert.Equal("http://127.0.0.1:9/two.mp3", device.CurrentUri);
                    Assert.Equal("STOPPED", device.TransportState);

                    player.Repeat = RepeatStateEnum.ALL;
                    // With Repeat ALL, stepping forward from the last item (index 1 of 2) wraps to
                    // index 0 and sends one.mp3 to the device.
                    Assert.True(player.Step(1));
                    Assert.Equal(0, player.Current);
                    Assert.Equal("http://127.0.0.1:9/one.mp3", device.CurrentUri);
                    // Each control returns true and the device's state has changed by the time it
                    // returns, so these checks need no polling.
                    Assert.True(player.Pause());
                    Assert.Equal("PAUSED_PLAYBACK", device.TransportState);
                    Assert.True(player.Play());
                    Assert.Equal("PLAYING", device.TransportState);
                    Assert.True(player.Stop());
                    Assert.Equal("STOPPED", device.TransportState);
                    Assert.True(player.SetMute(true));
                    Assert.True(device.Mute);

                    player.Repeat = RepeatStateEnum.NONE;
                    // With Repeat NONE, stepping back from index 0 has no item to reach, so Step
                    // returns false.
                    Assert.False(player.Step(-1));
                }
                finally
                {
                    // Close runs before the settings and the stored list are restored. The using
                    // block disposes the device after that.
                    player.Close();
                    UserSettings.Instance.DeviceDescriptionUrls = saved;
                    MiniControllerPlayLists.Instance.DeletePlayList(id);
                }
            }
        }
    }
}
