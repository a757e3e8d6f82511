/*
 * Maps one XML element to a SUBTOTAL DataToSendModel whose Amount is the check subtotal read
 * through GetValue. Descrip and Qty are empty, and the header fields are built from Config and the
 * element as in the other strategies.
 */
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;
using System.Xml.Linq;

namespace RestServer.Senders.ActionStrategies
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class SubtotalStrategy: ActionStrategy
    {
        /// <summary>
        /// Every call builds a new record with a new Id, so calling twice on the same element gives
        /// two records with different Ids.
        /// </summary>
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            var dvrguid = Config?.Outputs?.Dvrguid;

            var postypeid = Config?.Outputs?.Postypeid;

            var cameraAssignment = Config?.Outputs?.CloudOutput?.CamerasAssignments
                ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath));

            // Camera resolution runs in this order: the assignment for this terminal, then
            // DefaultCameraNumber, then "" when the record is built.
            var camera = cameraAssignment?.CameraNumber ?? Config?.Outputs?.DefaultCameraNumber;

            // Postypeid falls back to "18" for both null and empty config values, while Dvrguid
            // and Camera fall back to "" only on null.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = GetValue(xElement, CheckNumberPath),
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = GetValue(xElement, LocalDatePath)  + " " + GetValue(xElement, LocalTimePath),
                Linetypeid = "41",
                Posaction = "SUBTOTAL",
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
                Amount = GetValue(xElement, CheckSubtotalPath),
                Miscamount = ""
            };
        }
    }
}
