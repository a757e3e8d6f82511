using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;
using System.Xml.Linq;

namespace RestServer.Senders.ActionStrategies
{
    public class ClearOrderStrategy : ActionStrategy
    {
        /// <summary>
        /// Produces a CLR_ORD record with line type 76; Transid is the check number and every
        /// amount and description field is empty.
        /// </summary>
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            string transactionId = GetValue(xElement, CheckNumberPath);
            string dvrguid = Config?.Outputs?.Dvrguid;
            string postypeid = Config?.Outputs?.Postypeid;
            // The camera is looked up by comparing each assignment's TerminalNumber with the workstation
            // number; when nothing matches, the default camera from configuration is used, and an
            // empty string when that is missing too.
            string camera =
                Config?.Outputs?.CloudOutput?.CamerasAssignments
                    ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath))?.CameraNumber ??
                Config?.Outputs?.DefaultCameraNumber;

            // A fresh GUID makes each record unique even when the same event arrives twice.
            // Systime is the local time on a 24-hour clock.
            // Missing header or employee fields give null Termid or Empid and a lone space in
            // Postime or Empname.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = transactionId,
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = $"{ GetValue(xElement, LocalDatePath) } { GetValue(xElement, LocalTimePath) }",
                Linetypeid = "76",
                Posaction = "CLR_ORD",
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
