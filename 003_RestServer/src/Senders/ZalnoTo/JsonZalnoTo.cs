/*
 * Turns a transaction JSON text into comma-separated lines and uploads them one at a time. The
 * text is deserialized, and the action configuration is read from an embedded resource.
 * ActionsQueueCreator turns the checks into an ordered action queue tagged with check indexes.
 * LinesToSendCreator then turns that queue into lines using the same checks and configuration.
 * Both queues are fully built before the first upload starts.
 */
namespace RestServer.Senders.ZalnoTo
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using global::ZalnoTo.Creators.JSON;
    using Models.RequestsConfiguration;
    using Models.TransactionsRequests;
    using RestServer.Models.Enums;
    using Newtonsoft.Json;
    using Services.Logging;

    internal class JsonZalnoTo : IJsonZalnoTo
    {
        private readonly ZalnoTo _zalnoTo;
        private const string ResourceName = "RestServer.Resources.ZalnoToConfiguration.json";

        public JsonZalnoTo(ZalnoTo zalnoTo)
        {
            _zalnoTo = zalnoTo;
        }

        public void SendDataFromJson(string jsonString)
        {
            // Deserialization errors are not caught here and reach the caller, so nothing is
            // queued or sent.
            var jsonObject = JsonConvert.DeserializeObject<MainTransactionsRequestModel>(jsonString);
            Logger.Info("Create Json object.");

            string json;
            // The configuration is read from the assembly again on every call; a missing resource
            // fails here, outside the try block, so the exception reaches the caller.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                json = reader.ReadToEnd();
            }

            var credentials = JsonConvert.DeserializeObject<MainRequestsConfigurationModel>(json);
            Logger.Info("Get requests from configuration file.");

            ActionsQueueCreator actionsQueueCreator = new ActionsQueueCreator();
            Queue<Tuple<SOLLETIXActions, int>> solletixActionsQueue = actionsQueueCreator.CreateSOLLETIXActionsQueue(jsonObject);
            Logger.Info("Create queue with actions to make.");

            LinesToSendCreator linesToSendCreator = new LinesToSendCreator();
            Queue<string> linesToSendQueue = linesToSendCreator.CreateLinesToSend(jsonObject, credentials, solletixActionsQueue);
            Logger.Info("Create queue with lines (with data) to send.");

            Logger.Info("Start sending lines to the SOLLETIX cloud.");
            // Collects the lines already sent, so the trace log can show the whole message once
            // every upload has succeeded.
            StringBuilder messageBuilder = new StringBuilder();

            try
            {
                // Lines are uploaded one by one in queue order; a failed upload is logged below and
                // ends the sending.
                foreach (string lineToSend in linesToSendQueue)
                {
                    _zalnoTo.SendDataToSolvoTro(lineToSend);
                    messageBuilder.AppendLine(lineToSend);
                }
                Logger.Info("Finish sending lines to the SOLLETIX cloud.");
                Logger.Trace($"Message: {messageBuilder}");
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            solletixActionsQueue.Clear();
            linesToSendQueue.Clear();
        }
    }
}
