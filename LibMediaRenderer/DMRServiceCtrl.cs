/*
 * Bridges a native UPnP media renderer and managed code in both directions. Control actions come
 * in through the On* methods. Each one forwards to the matching public event and returns that
 * handler's int result, or 0 when no handler is subscribed. State changes go out through the
 * SetChangedState* methods, which first cache the new value in a private field and then pass it to
 * the native renderer through Module1 using m_pRenderer. The plain properties only read and write
 * those same cached fields and never notify the native side, so the native renderer is informed
 * only when a SetChangedState* method is used.
 */
using System;

namespace LibMediaRenderer {
    public unsafe partial class DMRServiceCtrl : IDisposable {
        /// <summary>
        /// Native renderer handle, passed unchanged as the first argument of every Module1 call in
        /// the SetChangedState* methods.
        /// </summary>
        private MediaRenderer* m_pRenderer;
        /// <summary>
        /// Native UPnP stack pointer, read only by IsStartService, which dereferences it directly,
        /// so it has to be non-null when that method is called.
        /// </summary>
        private PLT_UPnP* m_pUpnp;

        public DMRServiceCtrl() {
        }

        /// <summary>
        /// Every On* method follows this pattern. A null event means no subscriber and yields 0.
        /// With several subscribers, C# invokes each in order and returns only the last one's
        /// value.
        /// </summary>
        public int OnNext() {
            return Next != null ? Next() : 0;
        }

        public int OnPause() {
            return Pause != null ? Pause() : 0;
        }

        /// <summary>
        /// The pointers and lengths reach the handlers unchanged; nothing here copies or checks the
        /// buffers, so handlers read memory owned by the caller.
        /// </summary>
        public int OnPlay(sbyte* uri, int uri_size, sbyte* metadata, int data_size) {
            return Play != null ? Play(uri, uri_size, metadata, data_size) : 0;
        }

        public int OnPrevious() {
            return Previous != null ? Previous() : 0;
        }

        /// <summary>
        /// The time reaches the handler as an unsigned value; its unit is not set anywhere in this
        /// class.
        /// </summary>
        public int OnSeek(uint time) {
            return Seek != null ? Seek(time) : 0;
        }

        public int OnStop() {
            return Stop != null ? Stop() : 0;
        }

        public int OnSetAVTransportURI(sbyte* uri, int uri_size, sbyte* metadata, int data_size) {
            return SetAVTransportURI != null ? SetAVTransportURI(uri, uri_size, metadata, data_size) : 0;
        }

        public int OnSetPlayMode() {
            return SetPlayMode != null ? SetPlayMode() : 0;
        }

        public int OnSetVolume(int volume) {
            return SetVolume != null ? SetVolume(volume) : 0;
        }

        public int OnSetVolumeDB() {
            return SetVolumeDB != null ? SetVolumeDB() : 0;
        }

        public int OnGetVolumeDBRange() {
            return GetVolumeDBRange != null ? GetVolumeDBRange() : 0;
        }

        public int OnSetMute(int IsMute) {
            return SetMute != null ? SetMute(IsMute) : 0;
        }

        /// <summary>
        /// A handler is expected to write the mute state through the pointer; with no handler
        /// attached, the pointee is left untouched and 0 is returned.
        /// </summary>
        public int OnGetMute(int* IsMute) {
            return GetMute != null ? GetMute(IsMute) : 0;
        }

        public int OnGetPositionInfo() {
            return GetPositionInfo != null ? GetPositionInfo() : 0;
        }

        public int OnGetTransportInfo() {
            return GetTransportInfo != null ? GetTransportInfo() : 0;
        }

        public int OnGetVolume() {
            return GetVolume != null ? GetVolume() : 0;
        }
        /// <summary>
        /// Both are static and writable, so they are shared across instances; the On* fallback
        /// returns a literal 0 rather than reading SUCCESS.
        /// </summary>
        public static int SUCCESS = 0;
        public static int FAILURE = -1;

        /// <summary>
        /// Each event has its own delegate type matching the arguments of its On* method; the
        /// pointer parameters need the unsafe context the class declares.
        /// </summary>
        public delegate int NextDelegate();
        public event NextDelegate Next;



        public delegate int PauseDelegate();
        public event PauseDelegate Pause;


        public delegate int PlayDelegate(sbyte* uri, int uri_size, sbyte* metadata, int data_size);
        public event PlayDelegate Play;


        public delegate int PreviousDelegate();
        public event PreviousDelegate Previous;



        public delegate int SeekDelegate(uint time);
        public event SeekDelegate Seek;


        public delegate int StopDelegate();
        public event StopDelegate Stop;


        public delegate int SetAVTransportURIDelegate(sbyte* uri, int uri_size, sbyte* metadata, int data_size);
        public event SetAVTransportURIDelegate SetAVTransportURI;


        public delegate int SetPlayModeDelegate();
        public event SetPlayModeDelegate SetPlayMode;


        public delegate int SetVolumeDelegate(int volume);
        public event SetVolumeDelegate SetVolume;


        public delegate int SetVolumeDBDelegate();
        public event SetVolumeDBDelegate SetVolumeDB;


        public delegate int GetVolumeDBRangeDelegate();
        public event GetVolumeDBRangeDelegate GetVolumeDBRange;


        public delegate int SetMuteDelegate(int IsMute);
        public event SetMuteDelegate SetMute;


        public unsafe delegate int GetMuteDelegate(int* IsMute);
        public event GetMuteDelegate GetMute;


        public delegate int GetPositionInfoDelegate();
        public event GetPositionInfoDelegate GetPositionInfo;


        public delegate int GetTransportInfoDelegate();
        public event GetTransportInfoDelegate GetTransportInfo;


        public delegate int GetVolumeDelegate();
        public event GetVolumeDelegate GetVolume;
        private string m_strSetupServices;

        /// <summary>
        /// Plain storage with no side effects; nothing in this class reads the value.
        /// </summary>
        public string SetupServices {
            get { return m_strSetupServices; }
            set { m_strSetupServices = value; }
        }

        /// <summary>
        /// ミュート設定
        /// 0:通常 1:ミュート
        /// </summary>
        private uint m_nIsMute;
        /// <summary>
        /// The int is stored as uint and cast back, which round-trips in an unchecked context:
        /// setting -1 stores 4294967295 and reads back -1. Volume, Duration and PlaySecond behave
        /// the same way.
        /// </summary>
        public int Mute {
            get { return (int)m_nIsMute; }
            set { m_nIsMute = (uint)value; }
        }

        private uint m_nVolume;
        public int Volume {
            get { return (int)m_nVolume; }
            set { m_nVolume = (uint)value; }
        }

        private uint m_Duration;
        public int Duration {
            get { return (int)m_Duration; }
            set { m_Duration = (uint)value; }
        }

        /// <summary>
        /// Written by both SetChangedStateSeek and SetChangedStatePosition, so whichever ran last
        /// decides the value.
        /// </summary>
        private uint m_nPlaySecond;
        public int PlaySecond {
            get { return (int)m_nPlaySecond; }
            set { m_nPlaySecond = (uint)value; }
        }

        private int m_nPlaySpeed;
        public int PlaySpeed {
            get { return m_nPlaySpeed; }
            set { m_nPlaySpeed = value; }
        }
        private int m_nTransportState;
        /// <summary>
        /// The setter updates both the numeric state and TransportStateString. Unlike
        /// SetChangedStateTransport, it does not notify the native renderer. A value that matches
        /// none of the seven TransportStates cases keeps the previous string, so the number and the
        /// string can then disagree.
        /// </summary>
        public int TransportState {
            get { return m_nTransportState; }
            set {
                m_nTransportState = value;
                switch (value) {
                    case (int)MediaRenderer.TransportStates.STATE_STOPPED:
                        m_strTransportState = "STOPPED";
                        break;
                    case (int)MediaRenderer.TransportStates.STATE_PLAYING:
                        m_strTransportState = "PLAYING";
                        break;
                    case (int)MediaRenderer.TransportStates.STATE_TRANSITIONING:
                        m_strTransportState = "TRANSITIONING";
                        break;
                    case (int)MediaRenderer.TransportStates.STATE_PAUSED_PLAYBACK:
                        m_strTransportState = "PAUSED_PLAYBACK";
                        break;
                    case (int)MediaRenderer.TransportStates.STATE_PAUSED_RECORDING:
                        m_strTransportState = "PAUSED_RECORDING";
                        break;
                    case (int)MediaRenderer.TransportStates.STATE_RECORDING:
                        m_strTransportState = "RECORDING";
                        break;
                    case (int)MediaRenderer.TransportStates.STATE_NOMEDIAPRESENT:
                        m_strTransportState = "NO_MEDIA_PRESENT";
                        break;
                }
            }
        }

        /// <summary>
        /// Null until a recognised state has been set through TransportState or
        /// SetChangedStateTransport.
        /// </summary>
        private string m_strTransportState;
        public string TransportStateString {
            get { return m_strTransportState; }
        }

        // ミュート状態確定
        public int SetChangedStateMute(int nIsMute) {
            // The cache is written before the native call, so it holds the new value even when
            // that call returns a failure code. The other SetChangedState* methods use the same
            // order.
            m_nIsMute = (uint)nIsMute;
            return Module1.MediaRenderer_SetChangedStateMute(m_pRenderer, nIsMute);
        }

        // 音量状態確定
        public int SetChangedStateVolume(int nVolume) {
            m_nVolume = (uint)nVolume;
            return Module1.MediaRenderer_SetChangedStateVolume(m_pRenderer, nVolume);
        }

        // シーク状態確定
        public int SetChangedStateSeek(int nSec) {
            m_nPlaySecond = (uint)nSec;
            return Module1.MediaRenderer_SetChangedStateSeek(m_pRenderer, nSec);
        }

        // 再生時刻状態確定
        public int SetChangedStatePosition(int nSec) {
            // Writes the same field as the seek method; only the native function that gets
            // notified differs.
            m_nPlaySecond = (uint)nSec;
            return Module1.MediaRenderer_SetChangedStatePosition(m_pRenderer, nSec);
        }

        // Transport状態確定
        public int SetChangedStateTransport(int nState) {
            m_nTransportState = nState;

            // This mapping repeats the one in the TransportState setter; a change to one needs the
            // same change in the other to keep TransportStateString consistent.
            switch (nState) {
                case (int)MediaRenderer.TransportStates.STATE_STOPPED:
                    m_strTransportState = "STOPPED";
                    break;
                case (int)MediaRenderer.TransportStates.STATE_PLAYING:
                    m_strTransportState = "PLAYING";
                    break;
                case (int)MediaRenderer.TransportStates.STATE_TRANSITIONING:
                    m_strTransportState = "TRANSITIONING";
                    break;
                case (int)MediaRenderer.TransportStates.STATE_PAUSED_PLAYBACK:
                    m_strTransportState = "PAUSED_PLAYBACK";
                    break;
                case (int)MediaRenderer.TransportStates.STATE_PAUSED_RECORDING:
                    m_strTransportState = "PAUSED_RECORDING";
                    break;
                case (int)MediaRenderer.TransportStates.STATE_RECORDING:
                    m_strTransportState = "RECORDING";
                    break;
                case (int)MediaRenderer.TransportStates.STATE_NOMEDIAPRESENT:
                    m_strTransportState = "NO_MEDIA_PRESENT";
                    break;
            }
            return Module1.MediaRenderer_SetChangedStateTransport(m_pRenderer, nState);
        }

        // Speed状態確定
        public int SetChangedStateSpeed(int nSpeed) {
            m_nPlaySpeed = nSpeed;
            return Module1.MediaRenderer_SetChangedStateSpeed(m_pRenderer, nSpeed);
        }

        /// <summary>
        /// Any nonzero IsStarted flag counts as started; only zero means not started.
        /// </summary>
        public bool IsStartService() {
            if (m_pUpnp->IsStarted != 0) {
                return true;
            }
            return false;
        }

        #region "IDisposable Support"
        /// <summary>
        /// Called from Dispose with disposing set to true; being virtual, a subclass override can
        /// add its own cleanup here.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
        }

        /// <summary>
        /// Runs the virtual overload, then suppresses finalization for this object.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
