/*
 * Holds one check from the transaction request, with its item, discount and tender lists; most
 * values are strings copied as they are into outgoing lines.
 */
using System.Collections.Generic;

namespace RestServer.Senders.ZalnoTo.Models.TransactionsRequests
{
    public class CheckDetail
    {
        public string CheckNo { get; set; }

        public string GuestCount { get; set; }

        public string CheckId { get; set; }

        /// <summary>
        /// A non-empty value makes the check open with Reopen_Check instead of Add_Check.
        /// </summary>
        public string ReopenedFromCheckId { get; set; }

        public string ReopenedToCheckId { get; set; }

        public string MergedToCheckId { get; set; }

        public string SplitFromCheckId { get; set; }

        public string TotalDue { get; set; }

        public string Payment { get; set; }
        public string Tax { get; set; }

        /// <summary>
        /// Nullable and check-wide; a value above zero adds a Disc_Item action after every item,
        /// while null or zero adds none.
        /// </summary>
        public float? Discount { get; set; }

        public string ServingPeriod { get; set; }

        public string OrderType { get; set; }

        public string AutoGrtuity { get; set; }

        public string Other { get; set; }

        public string CheckOpenTime { get; set; }

        public string CheckCloseTime { get; set; }

        public string CheckEmployeeNo { get; set; }

        public string CheckEmployeeName { get; set; }

        public string TableId { get; set; }

        public string CashierEmployeeNo { get; set; }

        public string CashierEmployeeName { get; set; }

        /// <summary>
        /// A null list is skipped when the actions are built.
        /// </summary>
        public IEnumerable<ItemDetail> ItemDetails { get; set; }
        public IEnumerable<DiscountDetail> DiscountDetails { get; set; }
        public IEnumerable<TenderDetail> TenderDetails { get; set; }
    }
}
