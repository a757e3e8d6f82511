/*
 * Maps one XML element for an order discount to a DISC_ORD DataToSendModel. Descrip comes from the
 * discount name, Amount from the discount total and Miscdescrip from the discount percent, with
 * the shared header fields built as in the other strategies.
 */
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;
using System.Xml.Linq;

namespace RestServer.Senders.ActionStrategies
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class DiscOrderStrategy : ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            // This is read once up front because Miscdescrip uses it twice: as text, and to decide
            // whether the percent suffix is added.
            var discount = GetValue(xElement, DiscountPercentPath);

            var dvrguid = Config?.Outputs?.Dvrguid;

            var postypeid = Config?.Outputs?.Postypeid;

            var cameraAssignment = Config?.Outputs?.CloudOutput?.CamerasAssignments
                ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath));

            var camera = cameraAssignment?.CameraNumber ?? Config?.Outputs?.DefaultCameraNumber;

            // A percent of "10" gives "10" followed by PercentSymbol. An empty or null percent
            // gives "" with no symbol, since concatenating a null string with "" yields an empty
            // string.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = GetValue(xElement, CheckNumberPath),
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = GetValue(xElement, LocalDatePath)  + " " + GetValue(xElement, LocalTimePath),
                Linetypeid = "77",
                Posaction = "DISC_ORD",
                Postypeid = string.IsNullOrEmpty(postypeid) ? "18" : postypeid,
                Termid = GetValue(xElement, WorkstationObjectNumberPath),
                Camera = camera ?? "",
                Empid = GetValue(xElement, EmployeeObjectNumberPath),
                Empname = GetValue(xElement, EmployeeFirstNamePath) + ' ' + GetValue(xElement, EmployeeLastNamePath),
                Mgrid = "",
                Mgrname = "",
                Tableid = "",
                Descrip = GetValue(xElement, DiscountNamePath),
                Miscdescrip = discount + (string.IsNullOrEmpty(discount) ? "" : PercentSymbol),
                Sku = "",
                Qty = "",
                Amount = GetValue(xElement, DiscountTotalPath),
                Miscamount = ""
            };
        }
    }
}
