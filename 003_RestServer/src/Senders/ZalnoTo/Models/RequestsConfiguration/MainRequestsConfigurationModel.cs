namespace RestServer.Senders.ZalnoTo.Models.RequestsConfiguration
{
    public class MainRequestsConfigurationModel
    {
        public ZalnoTo.Models.RequestsConfiguration.RequestsConfiguration RequestsConfiguration { get; set; }
    }
}
