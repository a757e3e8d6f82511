/*
 * Maps one XML element to a CHANGE_DUE DataToSendModel whose Amount is read from the tender media
 * change-due path. The description and quantity are empty, and the header fields follow the same
 * config lookups as the sibling strategies.
 */
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;
using System.Xml.Linq;

namespace RestServer.Senders.ActionStrategies
{
    public class ChangeDueStrategy : ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            var dvrguid = Config?.Outputs?.Dvrguid;

            var postypeid = Config?.Outputs?.Postypeid;

            var cameraAssignment = Config?.Outputs?.CloudOutput?.CamerasAssignments
                ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath));

            // An assignment whose CameraNumber is an empty string keeps it; only null falls
            // through to DefaultCameraNumber, and a null default becomes "" in the record.
            var camera = cameraAssignment?.CameraNumber ?? Config?.Outputs?.DefaultCameraNumber;

            // Postime joins the element's local date and time with one space, so when both are
            // missing it is " " rather than empty.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = GetValue(xElement, CheckNumberPath),
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = GetValue(xElement, LocalDatePath)  + " " + GetValue(xElement, LocalTimePath),
                Linetypeid = "14",
                Posaction = "CHANGE_DUE",
                Postypeid = string.IsNullOrEmpty(postypeid) ? "18" : postypeid,
                Termid = GetValue(xElement, WorkstationObjectNumberPath),
                Camera = camera ?? "",
                Empid = GetValue(xElement, EmployeeObjectNumberPath),
                Empname = GetValue(xElement, EmployeeFirstNamePath) + ' ' + GetValue(xElement, EmployeeLastNamePath),
                Mgrid = "",
                Mgrname = "",
                Tableid = "",
                Descrip = "",
                Miscdescrip = "",
                Sku = "",
                Qty = "",
                Amount = GetValue(xElement, TenderMediaChangeDuePath),
                Miscamount = ""
            };
        }
    }
}
