using System.Net;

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
    }
}
