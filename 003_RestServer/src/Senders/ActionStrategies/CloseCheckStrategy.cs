/*
 * Maps one XML element to a CLOSE_CHECK DataToSendModel that carries only header data: check
 * number, times, terminal, camera and employee, with Descrip, Qty and Amount empty. Config
 * supplies Dvrguid, Postypeid and the camera mapping as in the other strategies.
 */
using System.Xml.Linq;
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;

namespace RestServer.Senders.ActionStrategies
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class CloseCheckStrategy: ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            // This is null when Config, Outputs or Dvrguid is missing; the initializer turns that
            // into an empty string.
            var dvrguid = Config?.Outputs?.Dvrguid;

            var postypeid = Config?.Outputs?.Postypeid;

            var cameraAssignment = Config?.Outputs?.CloudOutput?.CamerasAssignments
                ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath));

            var camera = cameraAssignment?.CameraNumber ?? Config?.Outputs?.DefaultCameraNumber;

            // Systime is this machine's local clock at build time, formatted with a 24-hour hour
            // and milliseconds. It is independent of the POS time in Postime.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = GetValue(xElement, CheckNumberPath),
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = GetValue(xElement, LocalDatePath)  + " " + GetValue(xElement, LocalTimePath),
                Linetypeid = "18",
                Posaction = "CLOSE_CHECK",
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
                Miscamount = "",
            };
        }
    }
}
