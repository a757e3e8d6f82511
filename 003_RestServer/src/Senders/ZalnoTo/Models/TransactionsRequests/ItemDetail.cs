/*
 * Holds one ordered item; IsVoid and IsErrorCorrect are compared as the strings "0" and "1" to
 * choose its action.
 */
using System.Collections.Generic;

namespace RestServer.Senders.ZalnoTo.Models.TransactionsRequests
{
    public class ItemDetail
    {
        public string RefNo { get; set; }

        public string ItemId { get; set; }

        public string ItemName { get; set; }

        /// <summary>
        /// Nested side items; each adds an Add_Side_Item or Remove_Side_Item action, chosen by this
        /// item's flags.
        /// </summary>
        public IEnumerable<ItemDetail> AssocItem { get; set; }

        public string UnitPrice { get; set; }

        /// <summary>
        /// Nullable; a null value becomes an empty Qty field in the lines.
        /// </summary>
        public int? Qty { get; set; }

        public string IsVoid { get; set; }

        public string VoidRefNo { get; set; }

        public string ItemDiscount { get; set; }

        public string IsErrorCorrect { get; set; }

        public string ErrorCorrectRefNo { get; set; }

        public string VoidApprovedByEmpNo { get; set; }

        public string VoidApprovedByEmpName { get; set; }

        public string MajorGroup { get; set; }

        public string FamilyGroup { get; set; }

        public string PostedTime { get; set; }
    }
}
