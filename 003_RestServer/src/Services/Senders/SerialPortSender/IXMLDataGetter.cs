/*
 * Contract that extracts a list of strings from an XML element.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace RestServer.Services.Senders.SerialPortSender
{
    public interface IXMLDataGetter
    {
        List<string> GetDataFromXML(XElement xmlWithData);
    }
}
