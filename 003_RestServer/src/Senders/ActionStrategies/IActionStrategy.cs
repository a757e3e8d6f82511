/*
 * Contract that maps one XML element to a model of data to send.
 */
using System.Xml.Linq;
using RestServer.Senders.ZalnoTo.Models.General;

namespace RestServer.Senders.ActionStrategies
{
    public interface IActionStrategy
    {
        DataToSendModel GetActionModel(XElement xElement);
    }
}
