/*
 * Root object of the embedded configuration JSON, wrapping the list of action entries.
 */
namespace RestServer.Senders.ZalnoTo.Models.RequestsConfiguration
{
    public class MainRequestsConfigurationModel
    {
        public global::ZalnoTo.Models.RequestsConfiguration.RequestsConfiguration RequestsConfiguration { get; set; }
    }
}
