/*
 * Builds the NO_SALE record for a no-sale event, using the workstation, employee and POS date and
 * time from the element. No check is involved, so Transid and all description, quantity and amount
 * fields are empty strings.
 */
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;
using System.Xml.Linq;

namespace RestServer.Senders.ActionStrategies
{
    public class NoSaleStrategy : ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            // Dvrguid is taken from configuration and sent as "" when it is not set.
            string dvrguid = Config?.Outputs?.Dvrguid;
            // Postypeid falls back to "18" in the record when this value is null or empty.
            string postypeid = Config?.Outputs?.Postypeid;
            // Camera lookup matches TerminalNumber against the workstation number and falls back to the
            // configured default camera, then to an empty string.
            string camera =
                Config?.Outputs?.CloudOutput?.CamerasAssignments
                    ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath))?.CameraNumber ??
                Config?.Outputs?.DefaultCameraNumber;

            // Linetypeid "33" goes with Posaction "NO_SALE". Termid and Empid are read directly
            // and become null if the header or employee elements are missing.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = "",
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = $"{ GetValue(xElement, LocalDatePath) } { GetValue(xElement, LocalTimePath) }",
                Linetypeid = "33",
                Posaction = "NO_SALE",
                Postypeid = string.IsNullOrEmpty(postypeid) ? "18" : postypeid,
                Termid = GetValue(xElement, WorkstationObjectNumberPath),
                Camera = camera ?? "",
                Empid = GetValue(xElement, EmployeeObjectNumberPath),
                Empname = $"{ GetValue(xElement, EmployeeFirstNamePath) } { GetValue(xElement, EmployeeLastNamePath) }",
                Mgrid = "",
                Mgrname = "",
                Tableid = "",
                Descrip = "",
                Miscdescrip = "",
                Sku = "",
                Qty = "",
                Amount = "",
                Miscamount = ""
            };
        }
    }
}
