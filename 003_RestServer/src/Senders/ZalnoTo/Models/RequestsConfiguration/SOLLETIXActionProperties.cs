/*
 * Holds per-action flags, one for each DataToSendModel field. A true flag makes LinesToSendCreator
 * fill that field, and a false one leaves it as an empty string.
 */
namespace RestServer.Senders.ZalnoTo.Models.RequestsConfiguration
{
    public class SOLLETIXActionProperties
    {
        /// <summary>
        /// A property absent from the configuration JSON keeps the default false, so its field
        /// stays empty.
        /// </summary>
        public bool Id { get; set; }

        public bool Dvrguid { get; set; }

        public bool Transid { get; set; }

        public bool Systime { get; set; }

        public bool Postime { get; set; }

        public bool Linetypeid { get; set; }

        public bool Posaction { get; set; }

        public bool Postypeid { get; set; }

        public bool Termid { get; set; }

        public bool Camera { get; set; }

        public bool Empid { get; set; }

        public bool Empname { get; set; }

        public bool Mgrid { get; set; }

        public bool Mgrname { get; set; }

        public bool Tableid { get; set; }

        public bool Descrip { get; set; }

        public bool Miscdescrip { get; set; }

        public bool Sku { get; set; }

        public bool Qty { get; set; }

        public bool Amount { get; set; }

        public bool Miscamount { get; set; }
    }
}
