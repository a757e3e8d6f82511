/*
 * Holds the 21 text fields of one outgoing line and joins them into a comma-separated string in
 * declaration order. LinesToSendCreator fills each field either from a check or with an empty
 * string, depending on the configured flags.
 */
namespace RestServer.Senders.ZalnoTo.Models.General
{
    using System.Text;

    public class DataToSendModel
    {
        /// <summary>
        /// Filled from the check's CheckId when its flag is set.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Filled with a new GUID for each line when its flag is set, so it differs from line to
        /// line.
        /// </summary>
        public string Dvrguid { get; set; }

        public string Transid { get; set; }

        public string Systime { get; set; }

        public string Postime { get; set; }

        public string Linetypeid { get; set; }

        public string Posaction { get; set; }

        public string Postypeid { get; set; }

        public string Termid { get; set; }

        public string Camera { get; set; }

        public string Empid { get; set; }

        public string Empname { get; set; }

        public string Mgrid { get; set; }

        public string Mgrname { get; set; }

        public string Tableid { get; set; }

        public string Descrip { get; set; }

        public string Miscdescrip { get; set; }

        public string Sku { get; set; }

        public string Qty { get; set; }

        public string Amount { get; set; }

        public string Miscamount { get; set; }

        /// <summary>
        /// Values are appended without quoting or escaping, so a comma inside a value adds an extra
        /// column. A null field appends nothing and looks the same as an empty one. With only Id
        /// set to "5", the result is "5" followed by 20 commas; LinesToSendCreator then appends one
        /// more.
        /// </summary>
        public override string ToString()
        {
            StringBuilder message = new StringBuilder();

            message.Append(this.Id);
            message.Append(",");
            message.Append(this.Dvrguid);
            message.Append(",");
            message.Append(this.Transid);
            message.Append(",");
            message.Append(this.Systime);
            message.Append(",");
            message.Append(this.Postime);
            message.Append(",");
            message.Append(this.Linetypeid);
            message.Append(",");
            message.Append(this.Posaction);
            message.Append(",");
            message.Append(this.Postypeid);
            message.Append(",");
            message.Append(this.Termid);
            message.Append(",");
            message.Append(this.Camera);
            message.Append(",");
            message.Append(this.Empid);
            message.Append(",");
            message.Append(this.Empname);
            message.Append(",");
            message.Append(this.Mgrid);
            message.Append(",");
            message.Append(this.Mgrname);
            message.Append(",");
            message.Append(this.Tableid);
            message.Append(",");
            message.Append(this.Descrip);
            message.Append(",");
            message.Append(this.Miscdescrip);
            message.Append(",");
            message.Append(this.Sku);
            message.Append(",");
            message.Append(this.Qty);
            message.Append(",");
            message.Append(this.Amount);
            message.Append(",");
            // Miscamount is the last field and gets no separator here.
            message.Append(this.Miscamount);
            
            return message.ToString();
        }
    }
}
