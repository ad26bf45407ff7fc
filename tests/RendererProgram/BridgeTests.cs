/*
 * Runs DMRServiceCtrl, the bridge between LibMediaRenderer and the renderer program, in one
 * process. It is built from zero-terminated UTF-8 name and GUID bytes, handlers are attached to
 * its events, and its Control* calls act as the controller. The test checks that each call reaches
 * the matching handler with its arguments, and that the transport state the program sets is the
 * state the controller side reads back.
 */
using System.Collections.Generic;
using System.Text;
using LibMediaRenderer;
using SmartShareDMR.Control;
using SmartShareDMR.Utils;
using Xunit;

namespace Tests.RendererProgram
{
    public class BridgeTests
    {
        /// <summary>
        /// The non-ASCII title makes the Play handler's strict UTF-8 decode of the metadata bytes
        /// part of the check.
        /// </summary>
        const string Didl = "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\">"
            + "<item id=\"1\" parentID=\"0\" restricted=\"1\"><dc:title>Été</dc:title><upnp:class>object.item.videoItem</upnp:class>"
            + "<res protocolInfo=\"http-get:*:video/mp4:*\" size=\"1000\" duration=\"0:01:40.000\">http://127.0.0.1:1/v.mp4</res></item></DIDL-Lite>";

        // The renderer program's start: name and GUID as zero-terminated UTF-8, its handlers on the bridge.
        static unsafe DMRServiceCtrl Start()
        {
            // The pinned pointers are valid only inside the fixed statement, so the test depends
            // on the constructor having taken what it needs before Start returns.
            byte[] name = Encoding.UTF8.GetBytes("Salon PC\0"), guid = Encoding.UTF8.GetBytes("5f0c-11\0");
            fixed (byte* n = name) fixed (byte* g = guid) fixed (char* log = "log")
                return new DMRServiceCtrl((sbyte*)n, (sbyte*)g, log);
        }

        [Fact]
        public unsafe void ControllerRequestsReachTheProgramsHandlersAndReportedStateComesBack()
        {
            DMRServiceCtrl ctrl = Start();
            List<string> calls = new List<string>();
            string playedUri = null;
            List<DNLA_MEATDATA> metadata = null;
            ctrl.SetAVTransportURI += (u, us, m, ms) => { calls.Add("uri " + new string(u)); return 0; };
            // As Renderer_Play decodes them: the URI up to its zero, the metadata by its length.
            ctrl.Play += (u, us, m, ms) =>
            {
                playedUri = new string(u);
                // The strict UTF8Encoding throws on malformed bytes instead of replacing them, so
                // a wrong ms length or a bad encoding fails the test. The argument 3 is the same
                // one HelperTests passes for a video item.
                metadata = new Base64().stringTitle_parsing(new string(m, 0, ms, new UTF8Encoding(true, true)), 3);
                return 0;
            };
            ctrl.Pause += () => { calls.Add("pause"); return 0; };
            ctrl.Stop += () => { calls.Add("stop"); return 0; };
            ctrl.Seek += t => { calls.Add("seek " + t); return 0; };
            ctrl.SetVolume += v => { calls.Add("volume " + v); return 0; };
            ctrl.SetMute += v => { calls.Add("mute " + v); return 0; };

            // StartService returns 0 on success. The UDN is then the GUID with a "uuid:" prefix.
            Assert.Equal(0, ctrl.StartService());
            Assert.True(ctrl.IsStartService());
            Assert.Equal("Salon PC", ctrl.FriendlyName);
            Assert.Equal("uuid:5f0c-11", ctrl.UDN);

            ctrl.ControlSetAVTransportURI("http://127.0.0.1:1/v.mp4?x=1", Didl);
            // Setting the URI does not call Play. The Play handler runs only on ControlPlay, and
            // it receives the URI that was set before.
            Assert.Null(playedUri);
            ctrl.ControlPlay();
            Assert.Equal("http://127.0.0.1:1/v.mp4?x=1", playedUri);
            Assert.Equal("Été", metadata[0].dcTitle);
            Assert.Equal("0:01:40.000", metadata[0].dcDuration);

            ctrl.ControlPause();
            ctrl.ControlStop();
            ctrl.ControlSeek(42);
            ctrl.ControlSetVolume(30);
            ctrl.ControlSetMute(1);
            // The handlers record in call order and are checked right away, so each Control* call
            // must reach its handler before it returns.
            Assert.Equal(new[] { "uri http://127.0.0.1:1/v.mp4?x=1", "pause", "stop", "seek 42", "volume 30", "mute 1" }, calls);

            // The state the program reports (PlayerStateChange on PLAYING, Renderer_Pause) is what the controller reads.
            ctrl.SetChangedStateTransport((int)MediaRenderer.TransportStates.STATE_PLAYING);
            // ControlGetTransportInfo returns the stored state as a number: 2 after STATE_PLAYING
            // is reported and 4 after TransportState is written directly. TransportStateString
            // gives the matching name.
            Assert.Equal(2, ctrl.ControlGetTransportInfo());
            Assert.Equal("PLAYING", ctrl.TransportStateString);
            ctrl.TransportState = 4;
            Assert.Equal(4, ctrl.ControlGetTransportInfo());
            Assert.Equal("PAUSED_PLAYBACK", ctrl.TransportStateString);
        }
    }
}
