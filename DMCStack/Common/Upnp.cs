using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Xml.Linq;
using DMCStack.Utils;

namespace DMCStack.Common
{
    /// <summary>
    /// One service of a device, with absolute URLs.
    /// </summary>
    internal class UpnpService
    {
        public string ServiceType;
        public string ControlUrl;
        public string EventSubUrl;
    }

    /// <summary>
    /// A device as its description document tells it.
    /// </summary>
    internal class UpnpDevice
    {
        public string DeviceType, UniqueDeviceName, FriendlyName, Manufacturer, ModelName, ModelNumber, ModelDescription, DescriptionUrl;
        /// <summary>Host of the description URL.</summary>
        public IPAddress IPAddress;
        /// <summary>Key: the short service name, e.g. "ContentDirectory", "AVTransport".</summary>
        public Dictionary<string, UpnpService> Services = new Dictionary<string, UpnpService>();
    }

    /// <summary>
    /// Finds devices: through the device-description URLs of UserSettings.DeviceDescriptionUrls
    /// when that is set, else by an SSDP M-SEARCH on the local network.
    /// </summary>
    internal static class UpnpDiscovery
    {
        private const int TimeoutMilliseconds = 5000;
        private static readonly XNamespace DeviceNamespace = "urn:schemas-upnp-org:device-1-0";

        /// <summary>
        /// Every reachable device of the type; unreachable descriptions and other types are skipped.
        /// </summary>
        public static List<UpnpDevice> Search(string deviceType)
        {
            string urls = UserSettings.Instance.DeviceDescriptionUrls;
            IEnumerable<string> locations = string.IsNullOrEmpty(urls)
                ? SsdpSearch(deviceType)
                : urls.Split(';').Select(u => u.Trim()).Where(u => u.Length > 0);
            // Distinct drops locations listed twice. The type filter drops descriptions that hold
            // no device of the type, because Describe then falls back to the root device.
            return locations.Distinct().Select(u => Describe(u, deviceType)).Where(d => d != null && d.DeviceType == deviceType).ToList();
        }

        /// <summary>
        /// The LOCATION headers of the devices answering an M-SEARCH for the type within 3 seconds.
        /// </summary>
        private static List<string> SsdpSearch(string deviceType)
        {
            List<string> locations = new List<string>();
            IPEndPoint group = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
            // MX: 3 lets each device delay its answer by up to 3 seconds, so the receive loop
            // waits 4 seconds.
            byte[] request = Encoding.ASCII.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nMAN: \"ssdp:discover\"\r\nMX: 3\r\nST: "
                + deviceType + "\r\n\r\n");
            try
            {
                // Binding to the current address sends the multicast out of that interface; port 0
                // takes any free port.
                using (UdpClient client = new UdpClient(new IPEndPoint(NetUtils.GetCurrentIPAddress(), 0)))
                {
                    // The request goes out twice because a single UDP datagram can be lost; the
                    // duplicate answers are filtered below.
                    client.Send(request, request.Length, group);
                    client.Send(request, request.Length, group);
                    DateTime end = DateTime.Now.AddSeconds(4);
                    while (DateTime.Now < end)
                    {
                        // The timeout is the time left in the window. It is at least 1 because a
                        // ReceiveTimeout of 0 would wait without limit.
                        client.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
                        IPEndPoint from = null;
                        string answer;
                        try { answer = Encoding.ASCII.GetString(client.Receive(ref from)); }
                        catch (SocketException) { break; }
                        string location = answer.Split(new[] { "\r\n" }, StringSplitOptions.None)
                            .Where(l => l.StartsWith("LOCATION:", StringComparison.OrdinalIgnoreCase))
                            .Select(l => l.Substring(9).Trim()).FirstOrDefault();
                        if (location != null && !locations.Contains(location))
                            locations.Add(location);
                    }
                }
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, "SSDP search failed: " + e.Message);
            }
            return locations;
        }

        /// <summary>
        /// Fetches and parses a description: the root device, or the device of the type when the
        /// root device holds it as an embedded device; null when unreachable or not parseable.
        /// </summary>
        public static UpnpDevice Describe(string descriptionUrl, string deviceType = null)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(descriptionUrl);
                request.Timeout = TimeoutMilliseconds;
                request.ReadWriteTimeout = TimeoutMilliseconds;
                XElement root;
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    root = XElement.Load(stream);
                }
                // An embedded device of the type is preferred; otherwise the first device under
                // root is used.
                XElement device = root.Descendants(DeviceNamespace + "device").FirstOrDefault(d => (string)d.Element(DeviceNamespace + "deviceType") == deviceType)
                    ?? root.Element(DeviceNamespace + "device");
                // When URLBase is present, relative service URLs resolve against it; otherwise
                // they resolve against the description URL.
                Uri baseUri = new Uri((string)root.Element(DeviceNamespace + "URLBase") ?? descriptionUrl);
                Func<string, string> text = name => ((string)device.Element(DeviceNamespace + name) ?? "").Trim();
                UpnpDevice result = new UpnpDevice
                {
                    DeviceType = text("deviceType"),
                    UniqueDeviceName = text("UDN"),
                    FriendlyName = text("friendlyName"),
                    Manufacturer = text("manufacturer"),
                    ModelName = text("modelName"),
                    ModelNumber = text("modelNumber"),
                    ModelDescription = text("modelDescription"),
                    DescriptionUrl = descriptionUrl
                };
                Uri location = new Uri(descriptionUrl);
                IPAddress address;
                // A host name is resolved through DNS and its first address is taken. A name with
                // no address throws, which is caught below and gives null.
                result.IPAddress = IPAddress.TryParse(location.Host, out address) ? address : Dns.GetHostAddresses(location.Host).First();
                // Only services whose parent's parent is this device are taken, so the services of
                // embedded devices are left out.
                foreach (XElement service in device.Descendants(DeviceNamespace + "service").Where(s => s.Parent.Parent == device))
                {
                    UpnpService item = new UpnpService
                    {
                        ServiceType = ((string)service.Element(DeviceNamespace + "serviceType") ?? "").Trim(),
                        ControlUrl = new Uri(baseUri, ((string)service.Element(DeviceNamespace + "controlURL") ?? "").Trim()).AbsoluteUri,
                        EventSubUrl = new Uri(baseUri, ((string)service.Element(DeviceNamespace + "eventSubURL") ?? "").Trim()).AbsoluteUri
                    };
                    // "urn:schemas-upnp-org:service:AVTransport:1" splits into 5 parts, and
                    // parts[3] is "AVTransport". A later service with the same short name replaces
                    // the earlier one.
                    string[] parts = item.ServiceType.Split(':');
                    if (parts.Length > 3)
                        result.Services[parts[3]] = item;
                }
                return result;
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, "Device description " + descriptionUrl + " not read: " + e.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// A SOAP fault of a UPnP action, with the UPnPError errorCode.
    /// </summary>
    internal class UpnpFaultException : Exception
    {
        public int ErrorCode;

        public UpnpFaultException(int code, string description)
            : base(description)
        {
            ErrorCode = code;
        }
    }

    /// <summary>
    /// Invokes UPnP actions over SOAP.
    /// </summary>
    internal static class UpnpSoap
    {
        private static readonly XNamespace Envelope = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// POSTs the action with its in-arguments (name, value, name, value, ...) and returns the
        /// out-arguments by name, unescaped. A SOAP fault throws UpnpFaultException; a network
        /// error throws WebException.
        /// </summary>
        public static Dictionary<string, string> Invoke(UpnpService service, string action, params string[] nameValuePairs)
        {
            StringBuilder body = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"" + Envelope.NamespaceName
                + "\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body><u:" + action + " xmlns:u=\"" + service.ServiceType + "\">");
            // A trailing name with no value is ignored. Values are XML-escaped and a null value is
            // sent empty; the names go in unescaped.
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
                body.Append("<" + nameValuePairs[i] + ">" + SecurityElement.Escape(nameValuePairs[i + 1] ?? "") + "</" + nameValuePairs[i] + ">");
            body.Append("</u:" + action + "></s:Body></s:Envelope>");
            byte[] data = Encoding.UTF8.GetBytes(body.ToString());

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(service.ControlUrl);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=\"utf-8\"";
            // The SOAPACTION value is "serviceType#action" inside double quotes.
            request.Headers.Add("SOAPACTION", "\"" + service.ServiceType + "#" + action + "\"");
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            XElement answer;
            try
            {
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    answer = XElement.Load(stream);
                }
            }
            catch (WebException e)
            {
                // A UPnP fault comes with an HTTP error status, so GetResponse throws, and the
                // fault has to be read from the error response body.
                XElement error = null;
                try
                {
                    if (e.Response != null)
                    {
                        using (Stream stream = e.Response.GetResponseStream())
                        {
                            error = XElement.Load(stream).Descendants().FirstOrDefault(x => x.Name.LocalName == "UPnPError");
                        }
                    }
                }
                catch (Exception)
                {
                }
                // "throw;" rethrows the original WebException with its stack when the body holds
                // no UPnPError.
                if (error == null)
                    throw;
                Func<string, string> text = name => error.Elements().Where(x => x.Name.LocalName == name).Select(x => x.Value.Trim()).FirstOrDefault() ?? "";
                int code;
                // An errorCode that is missing or not numeric stays 0.
                int.TryParse(text("errorCode"), out code);
                throw new UpnpFaultException(code, text("errorDescription"));
            }
            // The first child of Body is the action's response element, and its children are the
            // out-arguments. Two arguments with the same name make ToDictionary throw.
            XElement result = answer.Element(Envelope + "Body").Elements().First();
            return result.Elements().ToDictionary(x => x.Name.LocalName, x => x.Value);
        }
    }
}
