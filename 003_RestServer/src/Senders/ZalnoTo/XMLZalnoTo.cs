/*
 * Parses an XML event message and uploads one line built from it. Every "$" is removed first, and
 * the text is parsed with DTDs prohibited. Three values are then read through ActionStrategy, and
 * SimphonyActionSetter builds the line from the document and the event name. Any exception, from
 * parsing through upload, is logged and not rethrown.
 */
namespace RestServer.Senders.ZalnoTo
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using RestServer.Models.Enums;
    using ActionStrategies;
    using Services.Senders;
    using Services.Logging;

    public class XMLZalnoTo : IXMLZalnoTo
    {
        public readonly ZalnoTo _zalnoTo;

        public XMLZalnoTo(ZalnoTo zalnoTo)
        {
            _zalnoTo = zalnoTo;
        }

        public void SendDataFromXML(string file)
        {
            string cleanedXmlString = file.Replace("$", "");
            try
            {
                // Prohibiting DTDs makes a document with a DOCTYPE fail with an XmlException, and
                // the null resolver keeps external resources from being loaded.
                var readerSettings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };
                XElement xmlDocument;
                using (XmlReader xmlReader = XmlReader.Create(new StringReader(cleanedXmlString), readerSettings))
                {
                    xmlDocument = XElement.Load(xmlReader);
                }

                string checkNumber = ActionStrategy.GetValue(xmlDocument, ActionStrategy.CheckNumberPath);
                string terminalId = ActionStrategy.GetValue(xmlDocument, ActionStrategy.WorkstationObjectNumberPath);
                string eventName = ActionStrategy.GetValue(xmlDocument, ActionStrategy.EventName);

                SimphonyActionSetter simphonyActionSetter = new SimphonyActionSetter();
                _zalnoTo.SendDataToSolvoTro(simphonyActionSetter.SetAction(xmlDocument, eventName, false));
                Logger.Info("XML message has been sent to cloud");

                // A missing check number or terminal id only produces a warning after the upload;
                // it never stops the send.
                if (String.IsNullOrEmpty(checkNumber))
                {
                    Logger.Warn("Transaction number - not found.");
                }
                if (String.IsNullOrEmpty(terminalId))
                {
                    Logger.Warn("Terminal ID - not found.");
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }
    }
}
