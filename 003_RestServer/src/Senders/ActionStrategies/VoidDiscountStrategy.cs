/*
 * Builds the VOID_DISC record for a voided discount. The check number becomes Transid, the
 * discount name Descrip, its percentage Miscdescrip and its total Amount. The terminal, camera,
 * employee and POS time fields are filled as in the other strategies.
 */
using RestServer.Senders.ZalnoTo.Models.General;
using System;
using System.Linq;
using System.Xml.Linq;

namespace RestServer.Senders.ActionStrategies
{
    public class VoidDiscountStrategy : ActionStrategy
    {
        public override DataToSendModel GetActionModel(XElement xElement)
        {
            // Read once up front because Miscdescrip uses it twice: once for the text and once to
            // decide whether to add the percent sign.
            string discountPercentage = GetValue(xElement, DiscountPercentPath);
            string dvrguid = Config?.Outputs?.Dvrguid;
            string postypeid = Config?.Outputs?.Postypeid;
            // Camera lookup matches TerminalNumber against the workstation number and falls back to the
            // configured default camera, then to an empty string.
            string camera =
                Config?.Outputs?.CloudOutput?.CamerasAssignments
                    ?.Find(x => x.TerminalNumber == GetValue(xElement, WorkstationObjectNumberPath))?.CameraNumber ??
                Config?.Outputs?.DefaultCameraNumber;

            // Miscdescrip turns a percent of "10" into "10%". When the element is missing, null
            // plus "" gives "", so no lone "%" is sent. Descrip and Amount stay null when their
            // elements are absent.
            return new DataToSendModel
            {
                Id = Guid.NewGuid().ToString(),
                Dvrguid = dvrguid ?? "",
                Transid = GetValue(xElement, CheckNumberPath),
                Systime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                Postime = $"{ GetValue(xElement, LocalDatePath) } { GetValue(xElement, LocalTimePath) }",
                Linetypeid = "119",
                Posaction = "VOID_DISC",
                Postypeid = string.IsNullOrEmpty(postypeid) ? "18" : postypeid,
                Termid = GetValue(xElement, WorkstationObjectNumberPath),
                Camera = camera ?? "",
                Empid = GetValue(xElement, EmployeeObjectNumberPath),
                Empname = $"{ GetValue(xElement, EmployeeFirstNamePath) } { GetValue(xElement, EmployeeLastNamePath) }",
                Mgrid = "",
                Mgrname = "",
                Tableid = "",
                Descrip = GetValue(xElement, DiscountNamePath),
                Miscdescrip = discountPercentage + (string.IsNullOrEmpty(discountPercentage) ? "" : PercentSymbol),
                Sku = "",
                Qty = "",
                Amount = GetValue(xElement, DiscountTotalPath),
                Miscamount = ""
            };
        }
    }
}
