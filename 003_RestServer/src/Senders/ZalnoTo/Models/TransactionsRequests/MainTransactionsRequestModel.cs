/*
 * Root object of the incoming transaction JSON, holding the transactions request.
 */
namespace RestServer.Senders.ZalnoTo.Models.TransactionsRequests
{
    public class MainTransactionsRequestModel
    {
        public TransactionsRequest TransactionsRequest { get; set; }
    }
}
