// Stand-in for a network media renderer (a TV or player with the UPnP MediaRenderer:1 role), which cannot
// be had here. It serves its device description and answers AVTransport, RenderingControl and
// ConnectionManager SOAP actions over HTTP on 127.0.0.1 only, keeps its transport state, volume and mute,
// advances the position while playing, answers UPnP faults (716 for a bad URI), and stops by itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace RendererStandIn
{
    public class StandInRenderer : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Device = "urn:schemas-upnp-org:device-1-0";
        public const string Sink = "http-get:*:video/mpeg:*,http-get:*:audio/mpeg:*,http-get:*:audio/L16:*,http-get:*:image/jpeg:*";

        readonly HttpListener listener = new HttpListener();
        readonly Timer lifetimeTimer;
        readonly object sync = new object();
        readonly string modelName, modelNumber;
        TimeSpan position, duration;
        DateTime playStarted;

        public string DescriptionUrl { get; private set; }
        public string UniqueDeviceName { get; private set; }
        public string TransportState { get; private set; }
        public string CurrentUri { get; private set; }
        public string CurrentUriMetaData { get; private set; }
        public int Volume { get; private set; }
        public bool Mute { get; private set; }

        /// <summary>Listens on a free port of 127.0.0.1 until Dispose or until the lifetime ends.</summary>
        public StandInRenderer(string modelName, string modelNumber, TimeSpan lifetime)
        {
            this.modelName = modelName;
            this.modelNumber = modelNumber;
            UniqueDeviceName = "uuid:" + Guid.NewGuid();
            TransportState = "NO_MEDIA_PRESENT";
            Volume = 50;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefix);
            listener.Start();
            DescriptionUrl = prefix + "description.xml";
            new Thread(Serve) { IsBackground = true }.Start();
            lifetimeTimer = new Timer(delegate { Dispose(); }, null, lifetime, Timeout.InfiniteTimeSpan);
        }

        public TimeSpan Position
        {
            get { lock (sync) { Advance(); return position; } }
        }

        public void Dispose()
        {
            lifetimeTimer.Dispose();
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { context.Response.StatusCode = 500; }
                try { context.Response.Close(); } catch (Exception) { }
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (path == "/description.xml")
            {
                Write(context.Response, 200, Description());
                return;
            }
            // Only the description is served. A GET of the SCPDURL or a SUBSCRIBE to the
            // eventSubURL that the description advertises falls into SOAP parsing and ends in
            // status 500, whereas a UPnP device serves its service descriptions and accepts event
            // subscriptions.
            string service = path.Split('/')[1];
            XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
            Dictionary<string, string> args = call.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            XNamespace serviceType = "urn:schemas-upnp-org:service:" + service + ":1";
            XElement body;
            try
            {
                Dictionary<string, string> outArgs;
                lock (sync)
                {
                    Advance();
                    outArgs = Act(call.Name.LocalName, args);
                }
                body = new XElement(serviceType + (call.Name.LocalName + "Response"), new XAttribute(XNamespace.Xmlns + "u", serviceType),
                    outArgs.Select(a => new XElement(a.Key, a.Value)));
            }
            catch (FaultException fault)
            {
                XNamespace control = "urn:schemas-upnp-org:control-1-0";
                body = new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", "UPnPError"),
                    new XElement("detail", new XElement(control + "UPnPError",
                        new XElement(control + "errorCode", fault.Code), new XElement(control + "errorDescription", fault.Message))));
                context.Response.StatusCode = 500;
            }
            XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XAttribute(Soap + "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/"), new XElement(Soap + "Body", body));
            Write(context.Response, context.Response.StatusCode, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope);
        }

        /// <summary>
        /// InstanceID is never read, so any value is accepted, whereas a real AVTransport answers
        /// fault 718 for an unknown InstanceID. An action missing an expected argument throws
        /// KeyNotFoundException and gets a bare 500 rather than the UPnP fault 402.
        /// </summary>
        Dictionary<string, string> Act(string action, Dictionary<string, string> args)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            switch (action)
            {
                case "SetAVTransportURI":
                    Uri uri;
                    if (!Uri.TryCreate(args["CurrentURI"], UriKind.Absolute, out uri) || uri.Scheme != Uri.UriSchemeHttp)
                        throw new FaultException(716, "Resource not found");
                    CurrentUri = args["CurrentURI"];
                    CurrentUriMetaData = args["CurrentURIMetaData"];
                    Match length = Regex.Match(CurrentUriMetaData, "duration=\"([^\"]+)\"");
                    if (!length.Success || !TimeSpan.TryParse(length.Groups[1].Value, CultureInfo.InvariantCulture, out duration))
                        duration = TimeSpan.FromHours(1);
                    position = TimeSpan.Zero;
                    TransportState = "STOPPED";
                    break;
                case "Play":
                    if (CurrentUri == null)
                        throw new FaultException(701, "Transition not available");
                    playStarted = DateTime.UtcNow;
                    TransportState = "PLAYING";
                    break;
                case "Pause":
                    if (TransportState != "PLAYING")
                        throw new FaultException(701, "Transition not available");
                    TransportState = "PAUSED_PLAYBACK";
                    break;
                case "Stop":
                    if (CurrentUri != null)
                        TransportState = "STOPPED";
                    position = TimeSpan.Zero;
                    break;
                case "Seek":
                    TimeSpan target;
                    if (args["Unit"] != "REL_TIME")
                        throw new FaultException(710, "Seek mode not supported");
                    if (CurrentUri == null || !TimeSpan.TryParse(args["Target"], CultureInfo.InvariantCulture, out target) || target > duration)
                        throw new FaultException(711, "Illegal seek target");
                    position = target;
                    playStarted = DateTime.UtcNow;
                    break;
                case "GetPositionInfo":
                    result["Track"] = CurrentUri == null ? "0" : "1";
                    result["TrackDuration"] = Format(duration);
                    result["TrackMetaData"] = CurrentUriMetaData ?? "";
                    result["TrackURI"] = CurrentUri ?? "";
                    result["RelTime"] = result["AbsTime"] = Format(position);
                    result["RelCount"] = result["AbsCount"] = "2147483647";
                    break;
                case "GetTransportInfo":
                    result["CurrentTransportState"] = TransportState;
                    result["CurrentTransportStatus"] = "OK";
                    result["CurrentSpeed"] = "1";
                    break;
                case "GetCurrentTransportActions":
                    result["Actions"] = TransportState == "PLAYING" ? "Pause,Stop,Seek" : CurrentUri == null ? "" : "Play,Stop,Seek";
                    break;
                case "GetVolume":
                    result["CurrentVolume"] = Volume.ToString(CultureInfo.InvariantCulture);
                    break;
                case "SetVolume":
                    int volume;
                    if (!int.TryParse(args["DesiredVolume"], out volume) || volume < 0 || volume > 100)
                        throw new FaultException(402, "Invalid Args");
                    Volume = volume;
                    break;
                case "GetMute":
                    result["CurrentMute"] = Mute ? "1" : "0";
                    break;
                case "SetMute":
                    // Only "1" and "true" mean muted here, so "yes" unmutes, although UPnP
                    // booleans also accept "yes" as true.
                    Mute = args["DesiredMute"] == "1" || args["DesiredMute"].Equals("true", StringComparison.OrdinalIgnoreCase);
                    break;
                case "GetProtocolInfo":
                    result["Source"] = "";
                    result["Sink"] = Sink;
                    break;
                default:
                    throw new FaultException(401, "Invalid Action");
            }
            return result;
        }

        /// <summary>Moves the position on by the time played since the last look; at the end the renderer stops.</summary>
        void Advance()
        {
            if (TransportState != "PLAYING")
                return;
            DateTime now = DateTime.UtcNow;
            position += now - playStarted;
            playStarted = now;
            if (position >= duration)
            {
                position = TimeSpan.Zero;
                TransportState = "STOPPED";
            }
        }

        static string Format(TimeSpan time)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        string Description()
        {
            XElement services = new XElement(Device + "serviceList",
                new[] { "AVTransport", "RenderingControl", "ConnectionManager" }.Select(s => new XElement(Device + "service",
                    new XElement(Device + "serviceType", "urn:schemas-upnp-org:service:" + s + ":1"),
                    new XElement(Device + "serviceId", "urn:upnp-org:serviceId:" + s),
                    new XElement(Device + "SCPDURL", "/" + s + "/scpd.xml"),
                    new XElement(Device + "controlURL", "/" + s + "/control"),
                    new XElement(Device + "eventSubURL", "/" + s + "/event"))));
            return new XElement(Device + "root",
                new XElement(Device + "specVersion", new XElement(Device + "major", "1"), new XElement(Device + "minor", "0")),
                new XElement(Device + "device",
                    new XElement(Device + "deviceType", "urn:schemas-upnp-org:device:MediaRenderer:1"),
                    new XElement(Device + "friendlyName", "Stand-in renderer"),
                    new XElement(Device + "manufacturer", "Stand-in"),
                    new XElement(Device + "modelDescription", "Renderer stand-in for tests"),
                    new XElement(Device + "modelName", modelName),
                    new XElement(Device + "modelNumber", modelNumber),
                    new XElement(Device + "UDN", UniqueDeviceName),
                    services)).ToString();
        }

        static void Write(HttpListenerResponse response, int status, string text)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = "text/xml; charset=\"utf-8\"";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }

        class FaultException : Exception
        {
            public readonly int Code;
            public FaultException(int code, string description) : base(description) { Code = code; }
        }
    }
}
