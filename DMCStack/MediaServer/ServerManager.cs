using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DMCStack.Common;
using DMCStack.Utils;

namespace DMCStack.MediaServer
{
    /// <summary>
    /// Finds the media servers (MediaServer:1 devices) and keeps those found, by UDN.
    /// </summary>
    public class ServerManager : IServerManager
    {
        private const string MediaServerType = "urn:schemas-upnp-org:device:MediaServer:1";
        private readonly List<IServerManagerCallback> observers = new List<IServerManagerCallback>();
        private readonly Dictionary<string, Server> servers = new Dictionary<string, Server>();
        // Reports go here when FindServers is called from a thread without a context.
        private readonly SynchronizationContext creatorContext = SynchronizationContext.Current;

        public ICollection<IServerManagerCallback> Observers
        {
            get { return observers; }
        }

        private IServerManagerCallback[] Callbacks()
        {
            lock (observers)
            {
                return observers.ToArray();
            }
        }

        /// <summary>
        /// Searches on a worker thread and returns at once. Every server found, known or new, is
        /// reported through ServerAdded, then ServerSearchComplete follows; the observers are called
        /// on the caller's SynchronizationContext (such as the UI thread's), else on the one of the
        /// thread that created the manager, else on the worker.
        /// </summary>
        public void FindServers()
        {
            SynchronizationContext context = SynchronizationContext.Current ?? creatorContext;
            new Thread(() =>
            {
                List<UpnpDevice> devices = UpnpDiscovery.Search(MediaServerType);
                SendOrPostCallback report = state => ReportFound(devices);
                if (context != null)
                    context.Post(report, null);
                else
                    report(null);
            }) { IsBackground = true, Name = "ServerManager.FindServers" }.Start();
        }

        private void ReportFound(List<UpnpDevice> devices)
        {
            foreach (UpnpDevice device in devices)
            {
                Server server;
                lock (servers)
                {
                    if (!servers.TryGetValue(device.UniqueDeviceName, out server))
                    {
                        server = new Server { UniqueDeviceName = device.UniqueDeviceName, ServerManager = this };
                        servers[device.UniqueDeviceName] = server;
                    }
                    server.Name = device.FriendlyName;
                    server.IPAddress = device.IPAddress;
                    server.Device = device;
                }
                foreach (IServerManagerCallback callback in Callbacks())
                    Report(() => callback.ServerAdded(server));
            }
            foreach (IServerManagerCallback callback in Callbacks())
                Report(callback.ServerSearchComplete);
        }

        private static void Report(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, e);
            }
        }

        public Server FindByUDN(string uniqueDeviceName)
        {
            lock (servers)
            {
                Server server;
                return uniqueDeviceName != null && servers.TryGetValue(uniqueDeviceName, out server) ? server : null;
            }
        }

        public void ServerRemove(string uniqueDeviceName)
        {
            Server server = FindByUDN(uniqueDeviceName);
            if (server != null)
                ReportRemoval(server);
        }

        /// <summary>
        /// Forgets the server and tells every observer, before it returns.
        /// </summary>
        public void ReportRemoval(Server server)
        {
            lock (servers)
            {
                servers.Remove(server.UniqueDeviceName);
            }
            foreach (IServerManagerCallback callback in Callbacks())
                Report(() => callback.ServerRemoved(server));
        }
    }
}
