/*
 * Input settings: host, port list, and reconnection, which is on by default with TimeToReconnect
 * 60.
 */
using System.Collections.Generic;

namespace RestServer.Models.Entities.Server
{
    public class Input
    {
        public string Host { get; set; }
        public List<Ports> PortList { get; set; }
        public bool ReconnectOption { get; set; } = true;
        public int TimeToReconnect { get; set; } = 60;
    }
}
