/*
 * Holds one payment; a TenderName of exactly "Change Due" yields Change_Due, and any other name
 * yields Apply_Payment.
 */
namespace RestServer.Senders.ZalnoTo.Models.TransactionsRequests
{
    public class TenderDetail
    {
        public string RefNo { get; set; }

        public string TenderId { get; set; }

        public string TenderName { get; set; }

        public string Amount { get; set; }
    }
}
