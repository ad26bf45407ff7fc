using System.Net;
using DMCStack.Common;

namespace DMCStack.MediaServer
{
    /// <summary>
    /// A media server found on the network.
    /// </summary>
    public class Server
    {
        /// <summary>"uuid:..."</summary>
        public string UniqueDeviceName { get; set; }
        public string Name { get; set; }
        public IPAddress IPAddress { get; set; }

        /// <summary>Set by the callers once the server's library is gathered (or is being gathered).</summary>
        public bool IsAggregation { get; set; }
        public bool IsAggregationCompleted { get; set; }
        public int ContentsCount { get; set; }
        public int MovieCount { get; set; }
        public int MusicCount { get; set; }
        public int PhotoCount { get; set; }
        public IServerManager ServerManager { get; set; }

        /// <summary>The description the server was found with; it holds the ContentDirectory URLs.</summary>
        internal UpnpDevice Device;

        /// <summary>
        /// True while the server still answers with its description under the same UDN.
        /// </summary>
        public bool IsValid()
        {
            if (Device == null)
                return false;
            UpnpDevice now = UpnpDiscovery.Describe(Device.DescriptionUrl, Device.DeviceType);
            return now != null && now.UniqueDeviceName == UniqueDeviceName;
        }
    }
}
