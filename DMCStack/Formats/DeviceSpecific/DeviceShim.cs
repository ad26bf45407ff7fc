using System;
using System.Collections.Generic;
using System.Linq;
using DMCStack.Common;
using DMCStack.MediaRenderer;

namespace DMCStack.Formats.DeviceSpecific
{
    /// <summary>
    /// Base of the device-specific resource choices. Each subclass marked [DeviceShim] names the
    /// renderers it is for (VerifyDevice) and the resource it prefers for them.
    /// </summary>
    internal abstract class DeviceShim
    {
        protected abstract Resolution GetPreferredResolution(List<Resolution> selected, string type);

        protected abstract bool VerifyDevice(Renderer renderer);

        private static readonly DeviceShim[] shims = typeof(DeviceShim).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(DeviceShim)) && !t.IsAbstract && t.IsDefined(typeof(DeviceShimAttribute), false))
            .Select(t => (DeviceShim)Activator.CreateInstance(t, true))
            .ToArray();

        /// <summary>
        /// The resource that the first shim matching the renderer prefers; null when no shim
        /// matches the renderer or the matching one prefers none.
        /// </summary>
        internal static Resolution SelectResolution(Renderer renderer, List<Resolution> selected, string type)
        {
            DeviceShim shim = shims.FirstOrDefault(s => s.VerifyDevice(renderer));
            return shim != null ? shim.GetPreferredResolution(selected, type) : null;
        }
    }
}
