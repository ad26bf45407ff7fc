using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using DMCStack.Common;
using DMCStack.Formats.DeviceSpecific;
using DMCStack.Utils;

namespace DMCStack.MediaRenderer
{
    /// <summary>
    /// A renderer state variable changed: TransportState, TransportStatus, CurrentTransportActions,
    /// Volume or Mute ("1"/"0"); TransportInfo carries the state GetCurrentState read.
    /// </summary>
    public delegate void StateChangedDelegate(string name, string value);

    /// <summary>
    /// A media renderer found on the network, controlled over SOAP (AVTransport, RenderingControl,
    /// ConnectionManager). Its state is polled while StateChanged has handlers.
    /// </summary>
    public class Renderer
    {
        private const int PollInterval = 1000;

        private readonly UpnpDevice device;
        private readonly Dictionary<string, string> reported = new Dictionary<string, string>();
        private readonly object pollLock = new object();
        private StateChangedDelegate stateChanged;
        private Timer pollTimer;
        private string sinkProtocolInfo;

        internal Renderer(UpnpDevice device, IRendererManager manager)
        {
            this.device = device;
            RendererManager = manager;
            UniqueDeviceName = device.UniqueDeviceName;
            Name = device.FriendlyName;
            ModelName = device.ModelName;
            ModelNumber = device.ModelNumber;
            Description = device.ModelDescription ?? "";
            IPAddress = device.IPAddress;
        }

        /// <summary>"uuid:..."</summary>
        public string UniqueDeviceName { get; set; }
        public string Name { get; set; }
        public string ModelName { get; set; }
        public string ModelNumber { get; set; }
        public string Description { get; set; }
        public IPAddress IPAddress { get; set; }
        public IRendererManager RendererManager { get; private set; }

        /// <summary>
        /// The reported lock guards stateChanged and pollTimer. The first handler starts the timer
        /// with due time 0, so the first poll runs at once.
        /// </summary>
        public event StateChangedDelegate StateChanged
        {
            add
            {
                lock (reported)
                {
                    stateChanged += value;
                    if (pollTimer == null)
                        pollTimer = new Timer(Poll, null, 0, PollInterval);
                }
            }
            remove
            {
                lock (reported)
                {
                    stateChanged -= value;
                    // When the last handler is removed, polling stops and the reported values are
                    // cleared, so the next subscriber receives every value anew.
                    if (stateChanged == null)
                        StopPolling();
                }
            }
        }

        /// <summary>True while the renderer still answers at its description URL.</summary>
        public bool IsValidCheckAccess()
        {
            return UpnpDiscovery.Describe(device.DescriptionUrl) != null;
        }

        /// <summary>
        /// Hands the item to the renderer: the resource the renderer's [DeviceShim] prefers, else the
        /// first one the renderer can play, with the item's DIDL.
        /// </summary>
        public void SetAVTransportURI(PlayListItem item)
        {
            LibraryContainer content = item.LibraryContainer;
            // The sink list is fetched once per Renderer instance and then reused for every item.
            if (sinkProtocolInfo == null)
                sinkProtocolInfo = GetProtocolInfo();
            // Resources without a protocolInfo are never offered. The sink list is
            // comma-separated, and the shim chooses only among playable resources.
            List<Resolution> playable = content.ResourceItems
                .Where(r => r.ProtocolInfo != null && sinkProtocolInfo.Split(',').Any(sink => CanPlay(sink, r.ProtocolInfo)))
                .Select(r => new Resolution { Protocol = r.ProtocolInfo, Url = r.Url }).ToList();
            Resolution chosen = DeviceShim.SelectResolution(this, playable, content.Type.ToString()) ?? playable.FirstOrDefault();
            if (chosen == null)
                throw new StandardErrorException(StandardError.SE_INVALID_FORMAT);
            Transport("SetAVTransportURI", StandardError.SE_INVALID_FORMAT, "CurrentURI", chosen.Url, "CurrentURIMetaData", Didl(content, chosen));
        }

        /// <summary>Sets the item on the renderer and starts it.</summary>
        public void Play(PlayListItem item)
        {
            SetAVTransportURI(item);
            // The URI must be set before Play, which starts whatever the renderer currently holds.
            Play();
        }

        /// <summary>Starts or resumes what the renderer holds.</summary>
        public void Play()
        {
            Transport("Play", StandardError.SE_PLAY, "Speed", "1");
        }

        public void Pause()
        {
            Transport("Pause", StandardError.SE_PAUSE);
        }

        public void Stop(PlayListItem item)
        {
            Transport("Stop", StandardError.SE_STOP);
        }

        /// <summary>Seeks to the time from the start of the track; false when the renderer refuses.</summary>
        public bool Seek(PlayListItem item, TimeSpan time)
        {
            try
            {
                // REL_TIME is measured from the track start. FormatTime uses whole seconds, so
                // 90.7 minutes is sent as "1:30:42".
                Transport("Seek", StandardError.SE_SEEK, "Unit", "REL_TIME", "Target", FormatTime(time));
                return true;
            }
            catch (StandardErrorException)
            {
                return false;
            }
        }

        public PlayListItemPosition GetCurrentTrackPosition(PlayListItem item)
        {
            Dictionary<string, string> info = Transport("GetPositionInfo", StandardError.SE_PLAY);
            // An answer without RelTime or TrackDuration throws KeyNotFoundException. A value that
            // does not parse becomes zero.
            return new PlayListItemPosition(ParseTime(info["RelTime"]), ParseTime(info["TrackDuration"]));
        }

        public PlayState GetCurrentState()
        {
            string state = Transport("GetTransportInfo", StandardError.SE_PLAY)["CurrentTransportState"];
            // This is raised on every call, whether or not polling is on and whether or not the
            // state changed, unlike Report.
            Raise("TransportInfo", state);
            PlayState result;
            // A state name that is not in PlayState reads as STOPPED.
            return Enum.TryParse(state, true, out result) ? result : PlayState.STOPPED;
        }

        public double GetVolume()
        {
            return double.Parse(Rendering("GetVolume", StandardError.SE_SETVOLUME)["CurrentVolume"], CultureInfo.InvariantCulture);
        }

        public void SetVolume(double volume)
        {
            // Math.Round rounds half to even: 42.5 becomes 42 and 43.5 becomes 44.
            Rendering("SetVolume", StandardError.SE_SETVOLUME, "DesiredVolume", ((int)Math.Round(volume)).ToString(CultureInfo.InvariantCulture));
        }

        public bool GetMute()
        {
            // Renderers answer either "1"/"0" or "true"/"false"; MuteFlag maps both forms to
            // "1"/"0".
            return MuteFlag(Rendering("GetMute", StandardError.SE_SETVOLUME)["CurrentMute"]) == "1";
        }

        public void SetMute(bool mute)
        {
            Rendering("SetMute", StandardError.SE_SETVOLUME, "DesiredMute", mute ? "1" : "0");
        }

        /// <summary>The protocolInfo list of what the renderer can play (ConnectionManager Sink).</summary>
        public string GetProtocolInfo()
        {
            return Invoke("ConnectionManager", "GetProtocolInfo", StandardError.SE_INVALID_FORMAT)["Sink"];
        }

        internal void StopPolling()
        {
            lock (reported)
            {
                if (pollTimer != null)
                    pollTimer.Dispose();
                pollTimer = null;
                reported.Clear();
            }
        }

        /// <summary>Reads the state variables and raises StateChanged for each one that changed.</summary>
        private void Poll(object state)
        {
            // A tick that comes while the previous poll is still running is skipped. Each SOAP
            // call can take up to 30 seconds, so polls would otherwise pile up on the timer
            // threads.
            if (!Monitor.TryEnter(pollLock))
                return;
            try
            {
                Dictionary<string, string> info = Transport("GetTransportInfo", StandardError.SE_PLAY);
                Report("TransportState", info["CurrentTransportState"]);
                Report("TransportStatus", info["CurrentTransportStatus"]);
                Report("Volume", Rendering("GetVolume", StandardError.SE_SETVOLUME)["CurrentVolume"]);
                Report("Mute", MuteFlag(Rendering("GetMute", StandardError.SE_SETVOLUME)["CurrentMute"]));
                Report("CurrentTransportActions", Transport("GetCurrentTransportActions", StandardError.SE_PLAY)["Actions"]);
            }
            catch (Exception e)
            {
                // A failed poll is only logged, and the next tick tries again.
                FileLogger.Instance.Log(LogLevel.DEBUG, "Renderer poll: " + e.Message);
            }
            finally
            {
                Monitor.Exit(pollLock);
            }
        }

        private void Report(string name, string value)
        {
            string last;
            lock (reported)
            {
                // A poll still running after StopPolling finds pollTimer null and reports nothing.
                // A value equal to the last one reported raises nothing.
                if (pollTimer == null || reported.TryGetValue(name, out last) && last == value)
                    return;
                reported[name] = value;
            }
            // The event is raised outside the lock, so a slow handler does not hold up subscribing
            // and unsubscribing.
            Raise(name, value);
        }

        private void Raise(string name, string value)
        {
            // The delegate is copied first, so that a removal on another thread between the null
            // check and the call cannot null it.
            StateChangedDelegate handler = stateChanged;
            if (handler != null)
                handler(name, value);
        }

        private Dictionary<string, string> Transport(string action, StandardError error, params string[] args)
        {
            // Every AVTransport and RenderingControl action here targets instance 0, and the
            // RenderingControl actions also target the Master channel.
            return Invoke("AVTransport", action, error, new[] { "InstanceID", "0" }.Concat(args).ToArray());
        }

        private Dictionary<string, string> Rendering(string action, StandardError error, params string[] args)
        {
            return Invoke("RenderingControl", action, error, new[] { "InstanceID", "0", "Channel", "Master" }.Concat(args).ToArray());
        }

        /// <summary>A fault or a failed request becomes a StandardErrorException with the action's error.</summary>
        private Dictionary<string, string> Invoke(string service, string action, StandardError error, params string[] args)
        {
            UpnpService upnpService;
            // When the device lacks the service, the action's error is thrown and no request is
            // sent.
            if (!device.Services.TryGetValue(service, out upnpService))
                throw new StandardErrorException(error);
            try
            {
                return UpnpSoap.Invoke(upnpService, action, args);
            }
            catch (UpnpFaultException e)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, string.Format("{0} {1}: UPnP error {2} {3}", Name, action, e.ErrorCode, e.Message));
                // Fault 701 maps to STD_ERR_701 whatever the action; every other code maps to the
                // action's own error.
                throw new StandardErrorException(e.ErrorCode == 701 ? StandardError.STD_ERR_701 : error);
            }
            catch (WebException e)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, string.Format("{0} {1}: {2}", Name, action, e.Message));
                throw new StandardErrorException(error);
            }
        }

        /// <summary>A sink entry "protocol:network:mime:info" plays a resource of the same protocol and MIME type.</summary>
        private static bool CanPlay(string sink, string protocolInfo)
        {
            // The sink "http-get:*:audio/mpeg:*" matches "http-get:*:audio/mpeg:DLNA.ORG_PN=MP3".
            // The protocol must match exactly and the MIME type without regard to case. The
            // network and info fields are ignored, and an entry that does not split into exactly 4
            // fields never matches.
            string[] s = sink.Trim().Split(':'), r = protocolInfo.Split(':');
            return s.Length == 4 && r.Length == 4 && (s[0] == "*" || s[0] == r[0])
                && (s[2] == "*" || s[2].Equals(r[2], StringComparison.OrdinalIgnoreCase));
        }

        private static string Didl(LibraryContainer content, Resolution res)
        {
            XNamespace didl = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/", dc = "http://purl.org/dc/elements/1.1/", upnp = "urn:schemas-upnp-org:metadata-1-0/upnp/";
            // The checks run video, then music, then photo, so an item flagged as more than one
            // takes the first class that applies.
            string upnpClass = content.IsVideoItem ? "object.item.videoItem" : content.IsMusicItem ? "object.item.audioItem.musicTrack" : content.IsPhotoItem ? "object.item.imageItem.photo" : "object.item";
            XElement resource = new XElement(didl + "res", new XAttribute("protocolInfo", res.Protocol), res.Url);
            if (!string.IsNullOrEmpty(content.Duration))
                resource.Add(new XAttribute("duration", content.Duration));
            // A missing id becomes "0" and a missing parentID becomes "-1". The document is kept
            // on one line and is escaped later as an argument value.
            return new XElement(didl + "DIDL-Lite", new XAttribute(XNamespace.Xmlns + "dc", dc), new XAttribute(XNamespace.Xmlns + "upnp", upnp),
                new XElement(didl + "item", new XAttribute("id", content.Id ?? "0"), new XAttribute("parentID", content.ParentID ?? "-1"), new XAttribute("restricted", "1"),
                    new XElement(dc + "title", content.Title ?? ""), new XElement(upnp + "class", upnpClass), resource)).ToString(SaveOptions.DisableFormatting);
        }

        private static string MuteFlag(string value)
        {
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) ? "1" : "0";
        }

        private static string FormatTime(TimeSpan time)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        /// <summary>"H:MM:SS[.F]"; NOT_IMPLEMENTED or an empty value is zero.</summary>
        private static TimeSpan ParseTime(string value)
        {
            TimeSpan time;
            return TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out time) ? time : TimeSpan.Zero;
        }
    }
}
