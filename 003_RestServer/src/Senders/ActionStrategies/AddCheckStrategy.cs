/*
 * Builds the ADD_CHECK record for a check event. Transid comes from the check number, terminal and
 * camera from the workstation, and the employee id, name and POS date and time from the element.
 * Description, quantity, amount and manager fields stay empty.
 */
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;
using System.Xml.Linq;

namespace RestServer.Senders.ActionStrategies
{
    internal class AddCheckStrategy : ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            string dvrguid = Config?.Outputs?.Dvrguid;
            // An empty or missing Postypeid in configuration is replaced by "18" in the record
            // below.
            string postypeid = Config?.Outputs?.Postypeid;
            // Camera lookup matches TerminalNumber against the workstation number and falls back to the
            // configured default camera, then to an empty string.
            string camera =
                Config?.Outputs?.CloudOutput?.CamerasAssignments
                    ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath))?.CameraNumber ??
                Config?.Outputs?.DefaultCameraNumber;

            // Transid is the text at eventBody/check/checkNumber and stays null when that element
            // is absent. LogIn, LogOut and NoSale instead send Transid as an empty string.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = GetValue(xElement, CheckNumberPath),
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = $"{ GetValue(xElement, LocalDatePath) } { GetValue(xElement, LocalTimePath) }",
                Linetypeid = "1",
                Posaction = "ADD_CHECK",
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
