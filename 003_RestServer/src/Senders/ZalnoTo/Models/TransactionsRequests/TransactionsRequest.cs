/*
 * Holds the checks; each check's position in CheckDetails is the index carried with all of its
 * actions.
 */
using System.Collections.Generic;

namespace RestServer.Senders.ZalnoTo.Models.TransactionsRequests
{
    public class TransactionsRequest
    {
        public string LocationNumber { get; set; }

        public string RegisterNumber { get; set; }

        public IEnumerable<CheckDetail> CheckDetails { get; set; }
    }
}
