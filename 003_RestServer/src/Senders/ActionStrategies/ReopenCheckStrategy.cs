/*
 * Maps one XML element to a REOPEN_CHECK DataToSendModel that carries only header fields. Descrip,
 * Qty and Amount are empty, and Config supplies Dvrguid, Postypeid and the camera mapping.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using RestServer.Senders.ZalnoTo.Models.General;

namespace RestServer.Senders.ActionStrategies
{
    public class ReopenCheckStrategy : ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            var dvrguid = Config?.Outputs?.Dvrguid;

            var postypeid = Config?.Outputs?.Postypeid;

            // GetValue for the workstation path runs once per assignment compared and once more
            // for Termid below, so the element is read several times for the same value.
            var cameraAssignment = Config?.Outputs?.CloudOutput?.CamerasAssignments
                ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath));

            var camera = cameraAssignment?.CameraNumber ?? Config?.Outputs?.DefaultCameraNumber;

            // Linetypeid and Posaction are fixed for this strategy, while Transid ties the record
            // to the check through the element's check number.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = GetValue(xElement, CheckNumberPath),
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = GetValue(xElement, LocalDatePath)  + " " + GetValue(xElement, LocalTimePath),
                Linetypeid = "40",
                Posaction = "REOPEN_CHECK",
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
                Amount = "",
                Miscamount = ""
            };
        }
    }
}
