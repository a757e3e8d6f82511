/*
 * Translates an incoming action name into an output request name and builds the message text for
 * it. SolvoTroOutputAction maps each recognised name to a request such as "Add_Check". It asks a
 * new ActionStrategyFactory for the strategy behind that request and wraps the formatted text in
 * an OutputActionsModel. OutputActionsStrategy declares the same single method as an abstract
 * base.
 */
using RestServer.Services.Senders.Models;
using System.Linq;
using System.Text;
using RestServer.Senders.ActionStrategies;
using System.Xml.Linq;

namespace RestServer.Services.Senders.Abstract
{
    public class SolvoTroOutputAction : IOutputActionsStrategy
    {
        public OutputActionsModel GetOutputActionsModel(string actionName, XElement xmlElement)
        {
            StringBuilder dataWithActionBuilder = new StringBuilder();
            
            // Each case appends at most one line, so the builder ends holding one line or nothing.
            // An unrecognised action name reaches default and yields a model whose Message is an
            // empty string.
            switch (actionName)
            {
                case "BeginCheck":
                    dataWithActionBuilder.Append(CreateLineToSend("Add_Check", xmlElement));
                    break;

                case "Mi":
                    dataWithActionBuilder.Append(CreateLineToSend("Add_Item", xmlElement));
                    break;

                case "FinalTender":
                    dataWithActionBuilder.Append(CreateLineToSend("Apply_Payment", xmlElement));
                    break;

                case "CloseCheck":
                    dataWithActionBuilder.Append(CreateLineToSend("Close_Check", xmlElement));
                    break;

                case "SignIn":
                    dataWithActionBuilder.Append(CreateLineToSend("Log_In", xmlElement));
                    break;

                case "SignOut":
                    dataWithActionBuilder.Append(CreateLineToSend("Log_Out", xmlElement));
                    break;

                case "NoSale":
                    dataWithActionBuilder.Append(CreateLineToSend("No_Sale", xmlElement));
                    break;

                case "MiVoid":
                    dataWithActionBuilder.Append(CreateLineToSend("Void_Item", xmlElement));
                    break;

                case "TransactionCancel":
                    dataWithActionBuilder.Append(CreateLineToSend("Clear_Order", xmlElement));
                    break;

                case "Dsc":
                    dataWithActionBuilder.Append(CreateLineToSend("Disc_Order", xmlElement));
                    break;

                case "DscVoid":
                    dataWithActionBuilder.Append(CreateLineToSend("Void_Discount", xmlElement));
                    break;

                default:
                    break;
            }

            return new OutputActionsModel
            {
                Message = dataWithActionBuilder.ToString()
            };
        }

        /// <summary>
        /// Returns the strategy's text with a trailing comma, so "X" becomes "X,". When the factory
        /// has no strategy for the request, it returns the literal "Empty_Action" with no comma,
        /// and that becomes the message.
        /// </summary>
        private static string CreateLineToSend(string request, XElement element)
        {
            IActionStrategy actionStrategy = new ActionStrategyFactory().GetActionStrategy(request);
            if (actionStrategy != null)
            {
                return $"{actionStrategy.GetActionModel(element)},";
            }
            return "Empty_Action";
        }
    }

    /// <summary>
    /// Declares the same contract as the interface; SolvoTroOutputAction implements
    /// IOutputActionsStrategy directly rather than deriving from this class.
    /// </summary>
    public abstract class OutputActionsStrategy : IOutputActionsStrategy
    {
        public abstract OutputActionsModel GetOutputActionsModel(string actionName, XElement xmlElement);
    }
}
