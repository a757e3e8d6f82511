/*
 * Builds the LOG_IN record from a log-in event, taking terminal, camera, employee and POS time
 * from the element. It carries no transaction, so Transid and all item, amount and manager fields
 * are empty strings.
 */
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;
using System.Xml.Linq;

namespace RestServer.Senders.ActionStrategies
{
    public class LogInStrategy : ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            // Dvrguid is copied from configuration and sent as an empty string when missing.
            string dvrguid = Config?.Outputs?.Dvrguid;
            // A null or empty configured Postypeid is replaced by "18" below.
            string postypeid = Config?.Outputs?.Postypeid;
            // Camera lookup matches TerminalNumber against the workstation number and falls back to the
            // configured default camera, then to an empty string.
            string camera =
                Config?.Outputs?.CloudOutput?.CamerasAssignments
                    ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath))?.CameraNumber ??
                Config?.Outputs?.DefaultCameraNumber;

            // Linetypeid "31" goes with Posaction "LOG_IN"; both are fixed here. Termid and Empid
            // come straight from GetValue, so they may be null.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = "",
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = $"{ GetValue(xElement, LocalDatePath) } { GetValue(xElement, LocalTimePath) }",
                Linetypeid = "31",
                Posaction = "LOG_IN",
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
