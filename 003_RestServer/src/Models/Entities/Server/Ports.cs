/*
 * One input port number with a flag saying whether it is enabled.
 */
namespace RestServer.Models.Entities.Server
{
    public class Ports
    {
        public int Port { get; set; }
        public bool Enabled { get; set; }
    }
}
