using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace DMCStack.Utils
{
    /// <summary>
    /// This computer's IPv4 address and subnet, used to tell whether a server is still on the
    /// same network.
    /// </summary>
    public static class NetUtils
    {
        private static UnicastIPAddressInformation[] IPv4Addresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address))
                .ToArray();
        }

        /// <summary>The first IPv4 address of an active adapter; 127.0.0.1 when there is none.</summary>
        public static IPAddress GetCurrentIPAddress()
        {
            UnicastIPAddressInformation info = IPv4Addresses().FirstOrDefault();
            return info != null ? info.Address : IPAddress.Loopback;
        }

        /// <summary>The subnet mask of the adapter holding the address; 255.0.0.0 for loopback.</summary>
        public static IPAddress GetSubnetMask(IPAddress address)
        {
            UnicastIPAddressInformation info = IPv4Addresses().FirstOrDefault(a => a.Address.Equals(address));
            return info != null && info.IPv4Mask != null ? info.IPv4Mask : IPAddress.Parse("255.0.0.0");
        }

        /// <summary>True when ipAddress lies in the subnet of current under mask.</summary>
        public static bool IsNetworkAreaEqual(string ipAddress, IPAddress current, IPAddress mask)
        {
            IPAddress other;
            if (!IPAddress.TryParse(ipAddress, out other) || current == null || mask == null)
                return false;
            byte[] a = other.GetAddressBytes(), b = current.GetAddressBytes(), m = mask.GetAddressBytes();
            if (a.Length != m.Length || b.Length != m.Length)
                return false;
            for (int i = 0; i < m.Length; i++)
            {
                if ((a[i] & m[i]) != (b[i] & m[i]))
                    return false;
            }
            return true;
        }
    }
}
