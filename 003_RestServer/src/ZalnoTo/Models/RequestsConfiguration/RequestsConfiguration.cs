/*
 * Holds the configured action entries that LinesToSendCreator searches by name for each action.
 */
using System.Collections.Generic;
using RestServer.Senders.ZalnoTo.Models.RequestsConfiguration;

namespace ZalnoTo.Models.RequestsConfiguration
{
    public class RequestsConfiguration
    {
        public IEnumerable<SOLLETIXAction> SOLLETIXActions { get; set; }
    }
}
