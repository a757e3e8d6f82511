/*
 * Each entry in a check's list adds one Disc_Order action; its field values do not change that
 * action.
 */
namespace RestServer.Senders.ZalnoTo.Models.TransactionsRequests
{
    public class DiscountDetail
    {
        public string RefNo { get; set; }

        public string DiscountId { get; set; }

        public string DiscountName { get; set; }

        public string DiscountAmount { get; set; }
    }
}
