using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DMCStack.Common;

namespace DMCStack.MediaRenderer
{
    public interface IRendererManagerCallback
    {
        void RendererAdded(Renderer renderer);
        void RendererRemoved(Renderer renderer);
        void RendererSearchComplete();
    }

    public interface IRendererManager
    {
        ICollection<IRendererManagerCallback> Observers { get; }
        void FindRenderers();
        IEnumerable<Renderer> GetRenderers();
        bool CheckAccess(string udn);
        void RendererRemoved(string udn);
        void ReportRemoval(Renderer renderer);
    }

    /// <summary>
    /// Finds the MediaRenderer:1 devices (the device URLs of the setting, else SSDP) and keeps them by
    /// UDN. The search runs on a worker thread; the observers are called on the thread that called
    /// FindRenderers (through its SynchronizationContext, such as the UI thread's), else on the one of
    /// the thread that created the manager, else on the worker.
    /// </summary>
    public class RendererManager : IRendererManager
    {
        private const string DeviceType = "urn:schemas-upnp-org:device:MediaRenderer:1";
        private readonly SynchronizationContext creatorContext = SynchronizationContext.Current;

        public RendererManager()
        {
            Observers = new List<IRendererManagerCallback>();
            RendererMap = new Dictionary<string, Renderer>();
        }

        public ICollection<IRendererManagerCallback> Observers { get; private set; }

        public IDictionary<string, Renderer> RendererMap { get; private set; }

        /// <summary>
        /// Reports every renderer found through RendererAdded (one already known keeps its instance),
        /// then RendererSearchComplete.
        /// </summary>
        public void FindRenderers()
        {
            SynchronizationContext context = SynchronizationContext.Current ?? creatorContext;
            new Thread(() =>
            {
                List<UpnpDevice> devices = UpnpDiscovery.Search(DeviceType);
                SendOrPostCallback report = state => ReportFound(devices);
                if (context != null)
                    context.Post(report, null);
                else
                    report(null);
            }) { IsBackground = true, Name = "RendererManager.FindRenderers" }.Start();
        }

        private void ReportFound(List<UpnpDevice> devices)
        {
            foreach (UpnpDevice device in devices)
            {
                Renderer renderer;
                lock (RendererMap)
                {
                    if (!RendererMap.TryGetValue(device.UniqueDeviceName, out renderer))
                        RendererMap[device.UniqueDeviceName] = renderer = new Renderer(device, this);
                }
                foreach (IRendererManagerCallback observer in Observers.ToArray())
                    observer.RendererAdded(renderer);
            }
            foreach (IRendererManagerCallback observer in Observers.ToArray())
                observer.RendererSearchComplete();
        }

        public IEnumerable<Renderer> GetRenderers()
        {
            lock (RendererMap)
                return RendererMap.Values.ToList();
        }

        /// <summary>True when the renderer is known and still answers.</summary>
        public bool CheckAccess(string udn)
        {
            Renderer renderer;
            lock (RendererMap)
            {
                if (!RendererMap.TryGetValue(udn, out renderer))
                    return false;
            }
            return renderer.IsValidCheckAccess();
        }

        /// <summary>Forgets the renderer, so CheckAccess fails for it from now on.</summary>
        public void RendererRemoved(string udn)
        {
            lock (RendererMap)
                RendererMap.Remove(udn);
        }

        /// <summary>Forgets the renderer and tells the observers it is gone.</summary>
        public void ReportRemoval(Renderer renderer)
        {
            RendererRemoved(renderer.UniqueDeviceName);
            renderer.StopPolling();
            foreach (IRendererManagerCallback observer in Observers.ToArray())
                observer.RendererRemoved(renderer);
        }
    }
}
