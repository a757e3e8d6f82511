/*
 * Contract that returns a string for an XML element, an action name and a serial-port flag.
 */
using System.Xml.Linq;

namespace RestServer.Services.Senders
{
    public interface ISimphonyActionSetter
    {
        string SetAction(XElement xmlElement, string actionName, bool isToSerialPort);
    }
}
