using System.Xml.Linq;
using RestServer.Services.Senders.Abstract;

namespace RestServer.Services.Senders
{
    /// <summary>
    /// Builds the text for one XML event: overlay text for the serial port, an action line for the
    /// cloud.
    /// </summary>
    public class SimphonyActionSetter : ISimphonyActionSetter
    {
        public string SetAction(XElement xmlElement, string actionName, bool isToSerialPort)
        {
            IOutputActionsStrategy strategy = isToSerialPort
                ? (IOutputActionsStrategy)new SerialPortOutputAction()
                : new SolvoTroOutputAction();
            return strategy.GetOutputActionsModel(actionName, xmlElement).Message;
        }
    }
}
