/*
 * Finds the machine's IPv4 address: the first up network interface that has a gateway whose first
 * address text contains a digit, and that owns a non-loopback IPv4 unicast address. GetIP throws
 * if no interface qualifies, so RunConfig.Init fails at first config load on a machine with no
 * such adapter.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace RestServer.Services.Process
{
    public class GetLocalIP
    {
        public static string GetIP()
        {
            LocalNetworkProperties(out var ipAddress);

            if (string.IsNullOrWhiteSpace(ipAddress))
                throw new Exception("No network adapters with an IPv4 address in the system!");

            return ipAddress;
        }

        private static void LocalNetworkProperties(out string localIP)
        {
            localIP = string.Empty;

            //Select from all Local networks that are Up
            foreach (var ni in NetworkInterface.GetAllNetworkInterfaces().Where(ni => ni.OperationalStatus == OperationalStatus.Up))
            {
                var ipProps = ni.GetIPProperties();

                // Interfaces with no gateway address are skipped.
                if (ipProps.GatewayAddresses.Count <= 0)
                    continue;
                //Check if gateway IP address if not the mask
                if (!ipProps.GatewayAddresses.FirstOrDefault()?.Address.ToString().Any(char.IsDigit) ?? true)
                    continue;

                // Only the first IPv4 non-loopback address of the interface is used.
                var ipInfo = ipProps.UnicastAddresses.FirstOrDefault(
                    ip => ip.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip.Address));

                if (ipInfo == null)
                    continue;

                localIP = ipInfo.Address.ToString();
                break;
            }
        }
    }
}
