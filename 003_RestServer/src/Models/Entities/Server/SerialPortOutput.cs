/*
 * One serial port target: port name and line settings using the System.IO.Ports enums, plus a
 * workstation number kept as a string, alongside the shared output fields.
 */
using RestServer.Models.Abstraction;
using System.IO.Ports;

namespace RestServer.Models.Entities.Server
{
    public class SerialPortOutput : OutputsAbstract
    {
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public Handshake Handshake { get; set; }
        public string WorkstationNumber { get; set; }
    }
}
