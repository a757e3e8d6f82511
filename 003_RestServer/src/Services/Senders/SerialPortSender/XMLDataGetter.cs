/*
 * Converts one XML event into at most one output line. GetDataFromXML reads the event name through
 * ActionStrategy.GetValue and has SimphonyActionSetter build the action text for it. It returns a
 * one-element list when that text is non-empty, and an empty list otherwise or on any error.
 */
using RestServer.Senders.ActionStrategies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using RestServer.Services.Logging;

namespace RestServer.Services.Senders.SerialPortSender
{
    public class XMLDataGetter : IXMLDataGetter
    {
        public List<string> GetDataFromXML(XElement xmlWithData)
        {
            var dataFromXML = new List<string>();
            try
            {
                Logger.Trace("Getting data from xml");

                string actionValue = ActionStrategy.GetValue(xmlWithData, ActionStrategy.EventName);
                var actionSetter = new SimphonyActionSetter();
                string finalAction = actionSetter.SetAction(xmlWithData, actionValue, true);
                if (!string.IsNullOrEmpty(finalAction))
                {
                    dataFromXML.Add(finalAction);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return dataFromXML;
        }

        /// <summary>
        /// Splits every line on commas into separate entries, so ["A,B", "C"] gives "A", "B" and
        /// "C".
        /// </summary>
        private static List<string> SetEveryValueInNewLine(List<string> lines)
        {
            var batchedCheckLineItems = new List<string>();

            foreach (var line in lines)
            {
                foreach (var each in line.Split(','))
                {
                    batchedCheckLineItems.Add(each);
                }
            }

            return batchedCheckLineItems;
        }
    }
}
