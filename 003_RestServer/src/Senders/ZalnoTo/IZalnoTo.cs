/*
 * Contracts for sending data taken from a JSON file, an XML file, or one prepared line.
 */
namespace RestServer.Senders.ZalnoTo
{
    public interface IJsonZalnoTo
    {
        void SendDataFromJson(string file);
    }

    public interface IXMLZalnoTo
    {
        void SendDataFromXML(string file);
    }

    public interface IZalnoTo
    {
        void SendDataToSolvoTro(string lineToSend);
    }
}
