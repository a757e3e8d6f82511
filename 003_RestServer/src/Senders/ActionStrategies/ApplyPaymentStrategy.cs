/*
 * Maps one XML element for a tender to an APPLY_PAYMENT DataToSendModel. It uses the same config
 * lookups and header fields as the other strategies, but takes Descrip and Amount from the tender
 * media name and total and leaves Qty empty.
 */
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;
using System.Xml.Linq;

namespace RestServer.Senders.ActionStrategies
{
    public class ApplyPaymentStrategy : ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            var dvrguid = Config?.Outputs?.Dvrguid;

            // This is null when any link of the Config chain is missing; the initializer below
            // maps both null and empty to "18".
            var postypeid = Config?.Outputs?.Postypeid;

            // The first assignment whose TerminalNumber equals the element's workstation number
            // selects the camera; with no list or no match the result is null.
            var cameraAssignment = Config?.Outputs?.CloudOutput?.CamerasAssignments
                ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath));

            var camera = cameraAssignment?.CameraNumber ?? Config?.Outputs?.DefaultCameraNumber;

            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = GetValue(xElement, CheckNumberPath),
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = GetValue(xElement, LocalDatePath)  + " " + GetValue(xElement, LocalTimePath),
                Linetypeid = "6",
                Posaction = "APPLY_PAYMENT",
                Postypeid = string.IsNullOrEmpty(postypeid) ? "18" : postypeid,
                Termid = GetValue(xElement, WorkstationObjectNumberPath),
                Camera = camera ?? "",
                Empid = GetValue(xElement, EmployeeObjectNumberPath),
                Empname = GetValue(xElement, EmployeeFirstNamePath) + ' ' + GetValue(xElement, EmployeeLastNamePath),
                Mgrid = "",
                Mgrname = "",
                Tableid = "",
                Descrip = GetValue(xElement, TenderMediaNamePath),
                Miscdescrip = "",
                Sku = "",
                Qty = "",
                Amount = GetValue(xElement, TenderMediaTotalPath),
                Miscamount = ""
            };
        }
    }
}
