using System.Net;

namespace DMCStack.MediaRenderer
{
    /// <summary>
    /// A media renderer found on the network.
    /// </summary>
    public class Renderer
    {
        /// <summary>"uuid:..."</summary>
        public string UniqueDeviceName { get; set; }
        public string Name { get; set; }
        public string ModelName { get; set; }
        public string ModelNumber { get; set; }
        public string Description { get; set; }
        public IPAddress IPAddress { get; set; }
    }
}
