/*
 * Builds the LOG_OUT record from a log-out event with the same header and employee fields as
 * LOG_IN. It differs only in its Posaction and Linetypeid, and its transaction, item and amount
 * fields are left empty.
 */
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;
using System.Xml.Linq;

namespace RestServer.Senders.ActionStrategies
{
    public class LogOutStrategy : ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            // A missing Dvrguid in configuration becomes an empty string in the record.
            string dvrguid = Config?.Outputs?.Dvrguid;
            // When this is null or empty, Postypeid in the record falls back to "18".
            string postypeid = Config?.Outputs?.Postypeid;
            // Camera lookup matches TerminalNumber against the workstation number and falls back to the
            // configured default camera, then to an empty string.
            string camera =
                Config?.Outputs?.CloudOutput?.CamerasAssignments
                    ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath))?.CameraNumber ??
                Config?.Outputs?.DefaultCameraNumber;

            // Linetypeid "32" is paired with Posaction "LOG_OUT". Transid is always "" here
            // because a log-out is not tied to a check.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = "",
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = $"{ GetValue(xElement, LocalDatePath) } { GetValue(xElement, LocalTimePath) }",
                Linetypeid = "32",
                Posaction = "LOG_OUT",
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
