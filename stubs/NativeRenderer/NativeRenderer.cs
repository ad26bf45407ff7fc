// Stand-in for the native half of LibMediaRenderer: the native UPnP media renderer and UPnP engine
// that DMRServiceCtrl wraps (MediaRenderer, PLT_UPnP, the MediaRenderer_SetChangedState* functions,
// the constructor taking name, GUID and log folder, StartService), which can't be had here.
// It is a partial part of DMRServiceCtrl, so it is compiled into 005's assembly through a
// <Compile Include> link in LibMediaRenderer/LibMediaRenderer.csproj; it has no project of its own.
// It keeps the state the host reports, and takes a controller's requests (the Control* methods, a
// direct call in place of the network) and calls the bridge's On* methods as the native renderer
// does. UPnP Play carries no URI, so the URI and metadata of SetAVTransportURI are kept for Play.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LibMediaRenderer {
    /// <summary>
    /// The renderer's state as the host reported it (what the native renderer events to controllers).
    /// </summary>
    public struct MediaRenderer {
        // The numbers are those of the renderer program's MainWindow.TRANSPORT_STATE.
        public enum TransportStates {
            STATE_STOPPED = 1, STATE_PLAYING = 2, STATE_TRANSITIONING = 3, STATE_PAUSED_PLAYBACK = 4,
            STATE_PAUSED_RECORDING = 5, STATE_RECORDING = 6, STATE_NOMEDIAPRESENT = 7
        }
        public int Mute, Volume, Seek, Position, Transport, Speed;
    }

    public struct PLT_UPnP {
        public int IsStarted;
    }

    public static unsafe class Module1 {
        public static int MediaRenderer_SetChangedStateMute(MediaRenderer* renderer, int value) { renderer->Mute = value; return 0; }
        public static int MediaRenderer_SetChangedStateVolume(MediaRenderer* renderer, int value) { renderer->Volume = value; return 0; }
        public static int MediaRenderer_SetChangedStateSeek(MediaRenderer* renderer, int value) { renderer->Seek = value; return 0; }
        public static int MediaRenderer_SetChangedStatePosition(MediaRenderer* renderer, int value) { renderer->Position = value; return 0; }
        public static int MediaRenderer_SetChangedStateTransport(MediaRenderer* renderer, int value) { renderer->Transport = value; return 0; }
        public static int MediaRenderer_SetChangedStateSpeed(MediaRenderer* renderer, int value) { renderer->Speed = value; return 0; }
    }

    public unsafe partial class DMRServiceCtrl {
        private byte[] m_uri = { 0 }, m_metadata = { 0 };

        /// <summary>
        /// name and guid are zero-terminated UTF-8 strings; the log folder is not used here.
        /// </summary>
        public DMRServiceCtrl(sbyte* name, sbyte* guid, char* logDir) {
            m_pRenderer = (MediaRenderer*)Marshal.AllocHGlobal(sizeof(MediaRenderer));
            *m_pRenderer = new MediaRenderer();
            m_pUpnp = (PLT_UPnP*)Marshal.AllocHGlobal(sizeof(PLT_UPnP));
            *m_pUpnp = new PLT_UPnP();
            FriendlyName = Utf8(name);
            UDN = "uuid:" + Utf8(guid);
        }

        public string FriendlyName { get; private set; }
        public string UDN { get; private set; }

        public int StartService() {
            m_pUpnp->IsStarted = 1;
            return 0;
        }

        private static string Utf8(sbyte* s) {
            int n = 0;
            while (s[n] != 0) n++;
            return new string(s, 0, n, Encoding.UTF8);
        }

        // A controller's requests, as the native renderer hands them to the host.
        public int ControlSetAVTransportURI(string uri, string metadata) {
            m_uri = Encoding.UTF8.GetBytes(uri + "\0");
            m_metadata = Encoding.UTF8.GetBytes(metadata + "\0");
            fixed (byte* u = m_uri) fixed (byte* m = m_metadata)
                return OnSetAVTransportURI((sbyte*)u, m_uri.Length - 1, (sbyte*)m, m_metadata.Length - 1);
        }

        public int ControlPlay() {
            fixed (byte* u = m_uri) fixed (byte* m = m_metadata)
                return OnPlay((sbyte*)u, m_uri.Length - 1, (sbyte*)m, m_metadata.Length - 1);
        }

        public int ControlPause() { return OnPause(); }
        public int ControlStop() { return OnStop(); }
        public int ControlSeek(uint seconds) { return OnSeek(seconds); }
        public int ControlSetVolume(int volume) { return OnSetVolume(volume); }
        public int ControlSetMute(int mute) { return OnSetMute(mute); }

        /// <summary>
        /// GetTransportInfo: the host's current transport state, whether it was reported
        /// (SetChangedStateTransport, also evented to controllers) or only set (TransportState).
        /// </summary>
        public int ControlGetTransportInfo() {
            OnGetTransportInfo();
            return TransportState;
        }
    }
}
