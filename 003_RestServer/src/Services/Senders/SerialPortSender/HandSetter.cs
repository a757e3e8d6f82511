using System.IO.Ports;
using System.Linq;

namespace RestServer.Services.Senders.SerialPortSender
{
    public static class HandSetter
    {
        /// <summary>
        /// The port to use when the configured one is missing: the first present port, or the
        /// configured name when none is present.
        /// </summary>
        public static string SetPortIfNotExists(SerialPort serialPort, string[] portNames)
        {
            return portNames?.FirstOrDefault() ?? serialPort.PortName;
        }
    }
}
