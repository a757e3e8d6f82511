/*
 * Contract that builds an output actions model from an action name and an XML element.
 */
using System.Xml.Linq;
using RestServer.Services.Senders.Models;

namespace RestServer.Services.Senders.Abstract
{
    public interface IOutputActionsStrategy
    {
        OutputActionsModel GetOutputActionsModel(string actionName, XElement xmlElement);
    }
}
