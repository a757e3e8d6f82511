/*
 * Holds connection settings as plain strings: server name, IP, port and key.
 */
namespace RestServer.Senders.ZalnoTo.Models.Config
{
    public class ConnectionConfigurationModel
    {
        public string ServerName { get; set; }

        public string Ip { get; set; }

        public string Port { get; set; }

        public string Key { get; set; }
    }
}
