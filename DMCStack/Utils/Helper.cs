using System;
using System.Net;
using System.Runtime.InteropServices;

namespace DMCStack.Utils
{
    /// <summary>
    /// Looks up a device's MAC address on the local network (ARP).
    /// </summary>
    public static class Helper
    {
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(int destIp, int srcIp, byte[] macAddr, ref int macAddrLength);

        /// <summary>
        /// The MAC address as "XX-XX-XX-XX-XX-XX"; "" when it cannot be found (no ARP answer, or
        /// no ARP here).
        /// </summary>
        public static string GetMacAddress(string ipAddress)
        {
            try
            {
                byte[] mac = new byte[6];
                int length = mac.Length;
                if (SendARP(BitConverter.ToInt32(IPAddress.Parse(ipAddress).GetAddressBytes(), 0), 0, mac, ref length) != 0)
                    return "";
                return BitConverter.ToString(mac, 0, length);
            }
            catch (Exception e)
            {
                FileLogger.Instance.Log(LogLevel.DEBUG, "GetMacAddress " + ipAddress + " : " + e.Message);
                return "";
            }
        }
    }
}
