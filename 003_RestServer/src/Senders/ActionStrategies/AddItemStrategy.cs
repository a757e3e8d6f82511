/*
 * Maps one XML element for an added menu item to an ADD_ITEM DataToSendModel. GetActionModel reads
 * output settings from the inherited Config and picks a camera by the element's workstation
 * number. It fills the item name, count and total through GetValue with the base class's path
 * constants, and keeps no state between calls.
 */
using System.Xml.Linq;
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;

namespace RestServer.Senders.ActionStrategies
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class AddItemStrategy : ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            var dvrguid = Config?.Outputs?.Dvrguid;

            var postypeid = Config?.Outputs?.Postypeid;

            // Null entries in the assignment list are skipped by x?., and the workstation path is
            // read again for every assignment compared.
            var cameraAssignment = Config?.Outputs?.CloudOutput?.CamerasAssignments
                ?.Find(x => x?.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath));

            var camera = cameraAssignment?.CameraNumber ?? Config?.Outputs?.DefaultCameraNumber;

            // Mgrid, Tableid, Sku and the misc fields stay empty for an item line. Each call gets
            // a fresh GUID, so two calls on one element give two different Ids.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = GetValue(xElement, CheckNumberPath),
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = GetValue(xElement, LocalDatePath)  + " " + GetValue(xElement, LocalTimePath),
                Linetypeid = "2",
                Posaction = "ADD_ITEM",
                Postypeid = string.IsNullOrEmpty(postypeid) ? "18" : postypeid,
                Termid = GetValue(xElement, WorkstationObjectNumberPath),
                Camera = camera ?? "",
                Empid = GetValue(xElement, EmployeeObjectNumberPath),
                Empname = GetValue(xElement, EmployeeFirstNamePath) + ' ' +
                          GetValue(xElement, EmployeeLastNamePath),
                Mgrid = "",
                Mgrname = "",
                Tableid = "",
                Descrip = GetValue(xElement, MenuItemNamePath),
                Miscdescrip = "",
                Sku = "",
                Qty = GetValue(xElement, MenuItemCountPath),
                Amount = GetValue(xElement, MenuItemTotalPath),
                Miscamount = ""
            };
        }
    }
}
