/*
 * Chooses the JSON or XML sender by the flag and passes it the message text itself, not a file
 * path.
 */
using RestServer.Services.Logging;

namespace RestServer.Senders.ZalnoTo
{
    public class SendingOptionSetter
    {
        /// <summary>
        /// A new uploader, with its own S3 client, is built on every call.
        /// </summary>
        public static void RunZalnoTo(string file, bool isJson)
        {
            ZalnoTo zalnoTo = new ZalnoTo();

            if (isJson)
            {
                Logger.Info("Received JSON file.");
                JsonZalnoTo jsonZalnoTo = new JsonZalnoTo(zalnoTo);
                jsonZalnoTo.SendDataFromJson(file);
            }
            else
            {
                Logger.Info("Received XML file.");
                XMLZalnoTo xmlZalnoTo = new XMLZalnoTo(zalnoTo);
                xmlZalnoTo.SendDataFromXML(file);
            }
        }
    }
}
