/*
 * Serial port output group: shared output fields, the list of port targets, and the text overlay
 * line length kept as a string.
 */
using RestServer.Models.Abstraction;
using System.Collections.Generic;
namespace RestServer.Models.Entities.Server
{
    public class ListOfSerialPortOutput : OutputsAbstract
    {
        public List<SerialPortOutput> SerialPortOutput { get; set; }
        public string TextOverlayMaxLineLength { get; set; }
    }
}
