using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using DMCStack.Common;
using DMCStack.MediaServer;
using DMCStack.Utils;
using libDragType;

namespace DMCStack.MediaServerAggregation
{
    public delegate void AggregationCompleted(Server server);

    public class LibraryAggregationEventArgs : EventArgs
    {
        public LibraryAggregationEventArgs(LibraryContainer newItem)
        {
            NewItem = newItem;
        }

        public LibraryContainer NewItem { get; private set; }
    }

    /// <summary>
    /// Gathers the libraries of the media servers, each on its own worker thread: one ItemAdded
    /// per media item, then AggregationCompleted. A server's library is kept in CacheFolder
    /// (&lt;uuid&gt;.xml, listed in CacheList.xml) and read from there until ClearServer(server,
    /// true) drops it. The local server's library is read from its database.
    /// </summary>
    public class LibraryAggregation
    {
        private static readonly object cacheListLock = new object();
        private readonly Dictionary<string, Run> runs = new Dictionary<string, Run>();

        /// <summary>One server's run; StopAggregation marks it stopped, and its thread then ends.</summary>
        private class Run
        {
            public Thread Thread;
            public volatile bool Stopped;
        }

        public event EventHandler<LibraryAggregationEventArgs> ItemAdded;
        public event EventHandler<LibraryAggregationEventArgs> ItemRemoved;
        public event AggregationCompleted AggregationCompleted;

        /// <summary>&lt;data&gt;User\&lt;user&gt;\Cache\, with its trailing separator.</summary>
        public static string CacheFolder
        {
            get
            {
                string folder = string.Format("{0}User\\{1}\\Cache\\", UserSettings.Instance.UserApplicationDirectory, UserInfo.UserName);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        private static string CacheFile(Server server)
        {
            return Path.Combine(CacheFolder, server.UniqueDeviceName.Replace(":", "") + ".xml");
        }

        private static bool IsLocalServer(Server server)
        {
            string uuid = DMSSQLControl.Instance.GetUUID();
            return uuid != "" && server.UniqueDeviceName == "uuid:" + uuid;
        }

        /// <summary>
        /// Starts gathering the server's library on a worker thread and returns at once. A server
        /// already being gathered is left to finish its run.
        /// </summary>
        public void StartAggregation(Server server)
        {
            lock (runs)
            {
                Run run;
                if (runs.TryGetValue(server.UniqueDeviceName, out run) && !run.Stopped && run.Thread.IsAlive)
                    return;
                run = new Run();
                run.Thread = new Thread(() => Aggregate(server, run)) { IsBackground = true, Name = "Aggregation " + server.Name };
                runs[server.UniqueDeviceName] = run;
                run.Thread.Start();
            }
        }

        /// <summary>
        /// Ends the server's run without AggregationCompleted; with clearCache its cache goes too.
        /// </summary>
        public void StopAggregation(Server server, bool clearCache)
        {
            lock (runs)
            {
                Run run;
                if (runs.TryGetValue(server.UniqueDeviceName, out run))
                    run.Stopped = true;
            }
            if (clearCache)
                ClearServer(server, true);
        }

        /// <summary>
        /// With clearCache the server's cached library and its CacheList.xml entry are dropped, so
        /// the next StartAggregation browses the server again.
        /// </summary>
        public void ClearServer(Server server, bool clearCache)
        {
            if (!clearCache)
                return;
            lock (cacheListLock)
            {
                File.Delete(CacheFile(server));
                XDocument list = LoadCacheList();
                list.Root.Elements("LIST").Where(e => (string)e.Attribute("UUID") == server.UniqueDeviceName).Remove();
                list.Save(Path.Combine(CacheFolder, "CacheList.xml"));
            }
        }

        /// <summary>
        /// Adds the local server's newly shared files (those not yet in its content directory)
        /// and returns the next index to load from.
        /// </summary>
        public int SubAggregation(int startIndex, Server server)
        {
            LibraryCollection collection = new LibraryCollection();
            DMSSQLControl.Instance.ProcGetContentList(collection, ref startIndex, server);
            foreach (LibraryContainer item in collection.Items)
                Raise(ItemAdded, item);
            return startIndex;
        }

        private void Raise(EventHandler<LibraryAggregationEventArgs> handler, LibraryContainer item)
        {
            if (handler != null)
                handler(this, new LibraryAggregationEventArgs(item));
        }

        private static bool IsMediaItem(LibraryContainer item)
        {
            return item.Type == LibraryObjectType.AudioItem || item.Type == LibraryObjectType.VideoItem || item.Type == LibraryObjectType.ImageItem;
        }

        private void Aggregate(Server server, Run run)
        {
            try
            {
                LibraryCollection library = IsLocalServer(server) ? LocalLibrary(server) : CachedLibrary(server);
                if (library == null)
                    library = Browse(server, run);
                else
                {
                    foreach (LibraryContainer item in library.Items)
                    {
                        if (run.Stopped)
                            return;
                        Raise(ItemAdded, item);
                    }
                }
                if (run.Stopped)
                    return;
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.ERROR, "Aggregation of " + server.Name + " failed: " + e);
            }
            AggregationCompleted handler = AggregationCompleted;
            if (handler != null)
                handler(server);
        }

        private static LibraryCollection LocalLibrary(Server server)
        {
            return DMSSQLControl.Instance.ProcGetContents(server, new LibraryCollection()) ?? new LibraryCollection();
        }

        private static LibraryCollection CachedLibrary(Server server)
        {
            lock (cacheListLock)
            {
                if (!File.Exists(CacheFile(server)))
                    return null;
                try
                {
                    LibraryCollection library;
                    using (FileStream stream = File.OpenRead(CacheFile(server)))
                    {
                        library = (LibraryCollection)new XmlSerializer(typeof(LibraryCollection)).Deserialize(stream);
                    }
                    foreach (LibraryContainer item in library.Items)
                        item.Server = server;
                    return library;
                }
                catch (Exception e)
                {
                    FileLogger.Instance.Log(LogLevel.ERROR, "Cache of " + server.Name + " not read: " + e.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Walks the server's tree from the root container "0", raising ItemAdded for each media
        /// item as it is found. A container whose Browse faults is skipped; a network error ends
        /// the walk. Only a walk that reached every container is written to the cache.
        /// </summary>
        private LibraryCollection Browse(Server server, Run run)
        {
            LibraryCollection library = new LibraryCollection();
            Queue<string> containers = new Queue<string>();
            containers.Enqueue("0");
            bool complete = true;
            while (containers.Count > 0 && !run.Stopped)
            {
                string id = containers.Dequeue();
                List<string> children = new List<string>();
                try
                {
                    foreach (LibraryContainer item in ContentDirectory.BrowseChildren(server, id, children).Where(IsMediaItem))
                    {
                        library.AddItem(item);
                        Raise(ItemAdded, item);
                    }
                }
                catch (UpnpFaultException e)
                {
                    FileLogger.Instance.Log(LogLevel.ERROR, string.Format("Browse {0} on {1}: UPnP error {2} {3}", id, server.Name, e.ErrorCode, e.Message));
                    complete = false;
                }
                catch (WebException e)
                {
                    FileLogger.Instance.Log(LogLevel.ERROR, string.Format("Browse {0} on {1}: {2}", id, server.Name, e.Message));
                    return library;
                }
                foreach (string child in children)
                    containers.Enqueue(child);
            }
            if (complete && !run.Stopped)
                SaveCache(server, library);
            return library;
        }

        private static void SaveCache(Server server, LibraryCollection library)
        {
            lock (cacheListLock)
            {
                using (FileStream stream = File.Create(CacheFile(server)))
                {
                    new XmlSerializer(typeof(LibraryCollection)).Serialize(stream, library);
                }
                // A loopback server is listed under this machine's address, as the callers compare it.
                IPAddress address = IPAddress.IsLoopback(server.IPAddress) ? NetUtils.GetCurrentIPAddress() : server.IPAddress;
                XDocument list = LoadCacheList();
                list.Root.Elements("LIST").Where(e => (string)e.Attribute("UUID") == server.UniqueDeviceName).Remove();
                list.Root.Add(new XElement("LIST", new XAttribute("UUID", server.UniqueDeviceName), new XAttribute("IPADDR", address.ToString()),
                    new XAttribute("NAME", server.Name ?? "")));
                list.Save(Path.Combine(CacheFolder, "CacheList.xml"));
            }
        }

        private static XDocument LoadCacheList()
        {
            try
            {
                return XDocument.Load(Path.Combine(CacheFolder, "CacheList.xml"));
            }
            catch (Exception)
            {
                return new XDocument(new XElement("CACHELIST"));
            }
        }
    }
}
