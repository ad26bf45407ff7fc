// Stand-in for a UPnP/DLNA media server on the home network (a MediaServer:1 device such as the PC's own
// server or a NAS), which cannot be had here. It listens with HttpListener on 127.0.0.1 only, serves its
// device description and answers ContentDirectory Browse (BrowseDirectChildren, with paging) from the tree
// the test hands it; an object id that is not in the tree gets the SOAP fault UPnPError 701. It stops by
// itself after a time limit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace MediaServerStandIn
{
    /// <summary>One resource of an item: its protocolInfo, URL and attributes (size, duration, ...).</summary>
    public class Res
    {
        public string ProtocolInfo;
        public string Url;
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
    }

    /// <summary>A container or item of the served tree. Fields are DIDL elements by qualified name ("dc:date").</summary>
    public class Node
    {
        public string Id;
        public string Title;
        public string Class;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public List<Res> Resources = new List<Res>();
        public List<Node> Children = new List<Node>();
        public bool IsContainer { get { return Class.StartsWith("object.container"); } }
    }

    public class MediaServer : IDisposable
    {
        const string Cds = "urn:schemas-upnp-org:service:ContentDirectory:1";
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Node> nodes = new Dictionary<string, Node>();
        readonly Dictionary<string, string> parents = new Dictionary<string, string>();
        readonly string friendlyName, udn;
        readonly Timer stopTimer;

        /// <summary>Number of Browse requests answered (faults included).</summary>
        public int BrowseCount;

        public string BaseUrl { get; private set; }
        public string DescriptionUrl { get { return BaseUrl + "description.xml"; } }

        /// <param name="port">0 picks a free port.</param>
        public MediaServer(Node root, string friendlyName, string udn, int port = 0, int lifetimeSeconds = 120)
        {
            this.friendlyName = friendlyName;
            this.udn = udn;
            Index(root, "-1");
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            // Unlike a real media server, this one sends no SSDP announcements and answers only on
            // the loopback address, so a client can reach it only by being handed DescriptionUrl.
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            stopTimer = new Timer(s => Dispose(), null, lifetimeSeconds * 1000, Timeout.Infinite);
        }

        void Index(Node node, string parentId)
        {
            nodes[node.Id] = node;
            parents[node.Id] = parentId;
            foreach (Node child in node.Children)
                Index(child, node.Id);
        }

        public void Dispose()
        {
            stopTimer.Dispose();
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(s => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            int status = 200;
            string body;
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod == "GET" && path == "/description.xml")
                body = Description();
            else if (context.Request.HttpMethod == "POST" && path == "/cds/control")
                body = Control(context, ref status);
            else
            {
                // Every other path gets 404 here, including the SCPD and event URLs that the
                // description lists; a real device serves its service descriptions at those URLs
                // and takes event subscriptions there.
                status = 404;
                body = "";
            }
            byte[] data = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=\"utf-8\"";
            context.Response.ContentLength64 = data.Length;
            try
            {
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        string Description()
        {
            return "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\">"
                + "<specVersion><major>1</major><minor>0</minor></specVersion><device>"
                + "<deviceType>urn:schemas-upnp-org:device:MediaServer:1</deviceType>"
                + "<friendlyName>" + SecurityElement.Escape(friendlyName) + "</friendlyName>"
                + "<manufacturer>Stand-in</manufacturer><modelName>MediaServerStandIn</modelName>"
                + "<UDN>" + udn + "</UDN><serviceList>"
                + "<service><serviceType>" + Cds + "</serviceType><serviceId>urn:upnp-org:serviceId:ContentDirectory</serviceId>"
                + "<SCPDURL>/cds/scpd.xml</SCPDURL><controlURL>/cds/control</controlURL><eventSubURL>/cds/event</eventSubURL></service>"
                + "<service><serviceType>urn:schemas-upnp-org:service:ConnectionManager:1</serviceType><serviceId>urn:upnp-org:serviceId:ConnectionManager</serviceId>"
                + "<SCPDURL>/cm/scpd.xml</SCPDURL><controlURL>/cm/control</controlURL><eventSubURL>/cm/event</eventSubURL></service>"
                + "</serviceList></device></root>";
        }

        string Control(HttpListenerContext context, ref int status)
        {
            Interlocked.Increment(ref BrowseCount);
            XElement action = XDocument.Load(context.Request.InputStream).Descendants()
                .First(e => e.Name.LocalName == "Body").Elements().First();
            Func<string, string> arg = name => (string)action.Element(name) ?? "";
            Node node;
            if (action.Name.LocalName != "Browse" || arg("BrowseFlag") != "BrowseDirectChildren")
                return Fault(401, "Invalid Action", ref status);
            if (!nodes.TryGetValue(arg("ObjectID"), out node))
                return Fault(701, "No such object", ref status);
            int start = int.Parse(arg("StartingIndex"));
            int count = int.Parse(arg("RequestedCount"));
            // The Filter and SortCriteria arguments are never read, so children come back in tree
            // order with every field included. For example, StartingIndex 2 with RequestedCount 0
            // on five children returns the last three, with TotalMatches 5.
            List<Node> page = node.Children.Skip(start).Take(count == 0 ? int.MaxValue : count).ToList();
            StringBuilder didl = new StringBuilder("<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" "
                + "xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\">");
            foreach (Node child in page)
                didl.Append(Didl(child));
            didl.Append("</DIDL-Lite>");
            return Envelope("<u:BrowseResponse xmlns:u=\"" + Cds + "\"><Result>" + SecurityElement.Escape(didl.ToString())
                + "</Result><NumberReturned>" + page.Count + "</NumberReturned><TotalMatches>" + node.Children.Count
                + "</TotalMatches><UpdateID>1</UpdateID></u:BrowseResponse>");
        }

        string Didl(Node node)
        {
            string tag = node.IsContainer ? "container" : "item";
            StringBuilder xml = new StringBuilder("<" + tag + " id=\"" + SecurityElement.Escape(node.Id) + "\" parentID=\""
                + SecurityElement.Escape(parents[node.Id]) + "\" restricted=\"1\"" + (node.IsContainer ? " childCount=\"" + node.Children.Count + "\"" : "") + ">");
            xml.Append("<dc:title>" + SecurityElement.Escape(node.Title) + "</dc:title><upnp:class>" + node.Class + "</upnp:class>");
            foreach (KeyValuePair<string, string> field in node.Fields)
                xml.Append("<" + field.Key + ">" + SecurityElement.Escape(field.Value) + "</" + field.Key + ">");
            foreach (Res res in node.Resources)
            {
                xml.Append("<res protocolInfo=\"" + SecurityElement.Escape(res.ProtocolInfo) + "\"");
                foreach (KeyValuePair<string, string> attribute in res.Attributes)
                    xml.Append(" " + attribute.Key + "=\"" + SecurityElement.Escape(attribute.Value) + "\"");
                xml.Append(">" + SecurityElement.Escape(res.Url) + "</res>");
            }
            return xml.Append("</" + tag + ">").ToString();
        }

        static string Fault(int code, string description, ref int status)
        {
            status = 500;
            return Envelope("<s:Fault><faultcode>s:Client</faultcode><faultstring>UPnPError</faultstring><detail>"
                + "<UPnPError xmlns=\"urn:schemas-upnp-org:control-1-0\"><errorCode>" + code + "</errorCode><errorDescription>"
                + description + "</errorDescription></UPnPError></detail></s:Fault>");
        }

        static string Envelope(string body)
        {
            return "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" "
                + "s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body>" + body + "</s:Body></s:Envelope>";
        }
    }
}
