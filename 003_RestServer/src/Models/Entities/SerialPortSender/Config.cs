/*
 * Serial port settings held as settable properties, using the System.IO.Ports enums for parity,
 * stop bits and handshake, plus integer read and write timeouts.
 */
using NLog;
using System.IO.Ports;

namespace RestServer.Models.Entities.SerialPortSender
{
    public class Config
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public Handshake Handshake { get; set; }
        public int ReadTimeout { get; set; }
        public int WriteTimeout { get; set; }
    }
}
