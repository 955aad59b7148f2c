/*
 * Finds the first adapter that is up, is not loopback and has an IPv4 unicast address, and returns
 * its MAC as colon-separated uppercase hex. Adapters whose names contain any of four listed
 * substrings, ignoring case, are skipped. Any exception, or no matching adapter, yields the
 * all-zero fallback string.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Briviro.Utils
{
    public static class MacAddress
    {
        private const string DefaultMacAddress = "00:00:00:00:00:00";
        public static string GetActiveMacAddress()
        {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (networkInterfaces == null || networkInterfaces.Length < 1)
            {
                return DefaultMacAddress;
            }

            // Exceptions from querying adapter names or properties are swallowed and fall through
            // to the fallback.
            try
            {
                foreach (NetworkInterface network in networkInterfaces.Where(c => c.NetworkInterfaceType != NetworkInterfaceType.Loopback && c.OperationalStatus == OperationalStatus.Up))
                {
                    if (network.Name.ContainsWithOrdinalIgnoreCase("VMware")
                        || network.Name.ContainsWithOrdinalIgnoreCase("Npcap")
                        || network.Name.ContainsWithOrdinalIgnoreCase("VirtualBox")
                        || network.Name.ContainsWithOrdinalIgnoreCase("Sangfor")) continue;
                    if (network.GetIPProperties().UnicastAddresses.Any(temp => temp.Address.AddressFamily == AddressFamily.InterNetwork))
                    {
                        PhysicalAddress address = network.GetPhysicalAddress();
                        // For example, the bytes 0x0A, 0xBC, 0x01 give "0A:BC:01".
                        return string.Join(":", address.GetAddressBytes().Select(c => c.ToString("X2")));
                    }
                }
            }
            catch (Exception)
            {
            }

            return DefaultMacAddress;
        }

        private static bool ContainsWithOrdinalIgnoreCase(this string originText, string pattern)
        {
            // IndexOf returns -1 when the pattern is absent, so a result of 0 or more means found.
            return originText.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
