/*
 * Base class for strategies that turn one XML event element into a DataToSendModel record. It
 * holds what all strategies share: the configuration loaded through RunConfig.GetConfig, a logger,
 * and arrays of element names that say where each field sits under eventHeader or eventBody. A
 * subclass implements GetActionModel and reads each field by passing one of these arrays, together
 * with the event element, to GetValue. A path therefore names only the children below the element
 * passed in, not that element itself.
 */
using RestServer.Models.Entities.Server;
using RestServer.Senders.ZalnoTo.Models.General;
using RestServer.Services.Config;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using NLog;

namespace RestServer.Senders.ActionStrategies
{
    public abstract class ActionStrategy : IActionStrategy
    {
        #region Constants

        public const string ModifierTab = " ";
        /// <summary>
        /// VoidDiscountStrategy appends this to a non-empty discount percentage, so "15" becomes
        /// "15%".
        /// </summary>
        public const string PercentSymbol = "%";
        public const string TerminalIndicator = "@";

        #endregion

        #region Read-only fields

        /// <summary>
        /// This is loaded once, when the class is first used, and every subclass shares it. It is a
        /// plain static field, so assigning it changes the configuration for all strategies.
        /// Subclasses read it through null-conditional chains, so a null configuration yields their
        /// fallback values instead of an exception.
        /// </summary>
        public static ConfigModel Config = RunConfig.GetConfig();
        /// <summary>
        /// NLog logger named after this class and shared by all subclasses.
        /// </summary>
        public static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Each array is an ordered path of child element names that GetValue follows from the
        /// event element. EventName resolves eventHeader, then eventName, directly under the
        /// element passed in. A single wrong name anywhere in a path makes the whole lookup return
        /// null.
        /// </summary>
        public static readonly string[] EventName = { "eventHeader", "eventName" };
        public static readonly string[] AutomaticDiscountAmountPath = { "eventBody", "automaticDiscount", "amount" };
        public static readonly string[] AutomaticDiscountNamePath = { "eventBody", "automaticDiscount", "name" };
        public static readonly string[] CashDrawerNumberPath = { "eventBody", "cashDrawer" };
        public static readonly string[] CheckNumberPath = { "eventBody", "check", "checkNumber" };
        public static readonly string[] CheckPaymentPath = { "eventBody", "check", "payment" };
        public static readonly string[] CheckSubtotalPath = { "eventBody", "check", "subTotal" };
        public static readonly string[] CheckOpenNumberPath = { "eventBody", "checkOpen", "checkNumber" };
        public static readonly string[] CheckTaxPath = { "eventBody", "check", "tax" };
        public static readonly string[] CheckTotalDuePath = { "eventBody", "check", "totalDue" };
        public static readonly string[] ChangeDueChangeDuePath = { "eventBody", "changeDue", "changeDue" };
        public static readonly string[] DiscountCountPath = { "eventBody", "discount", "count" };
        public static readonly string[] DiscountNamePath = { "eventBody", "discount", "name" };
        public static readonly string[] DiscountPercentPath = { "eventBody", "discount", "percent" };
        public static readonly string[] DiscountTotalPath = { "eventBody", "discount", "total" };
        public static readonly string[] EmployeeFirstNamePath = { "eventBody", "employee", "firstName" };
        public static readonly string[] EmployeeLastNamePath = { "eventBody", "employee", "lastName" };
        public static readonly string[] EmployeeObjectNumberPath = { "eventBody", "employee", "objectNumber" };
        public static readonly string[] EventBodyAmountPath = { "eventBody", "amount" };
        public static readonly string[] EventBodyCashDrawerPath = { "eventBody", "cashDrawer" };
        public static readonly string[] EventBodyTillNumberPath = { "eventBody", "tillNumber" };
        public static readonly string[] LocalDatePath = { "eventHeader", "timestamp", "localDate" };
        public static readonly string[] LocalTimePath = { "eventHeader", "timestamp", "localTime" };
        public static readonly string[] MenuItemDescriptionPath = { "eventBody", "menuItem", "description" };
        public static readonly string[] MenuItemCountPath = { "eventBody", "menuItem", "count" };
        public static readonly string[] MenuItemDetailLinkPath = { "eventBody", "menuItem", "detailLink" };
        public static readonly string[] MenuItemItemPricePath = { "eventBody", "menuItem", "price", "itemPrice" };
        public static readonly string[] MenuItemNamePath = { "eventBody", "menuItem", "name" };
        public static readonly string[] MenuItemTotalPath = { "eventBody", "menuItem", "total" };
        public static readonly string[] TaxDueTotalTaxPath = { "eventBody", "taxDue", "totalTax" };
        public static readonly string[] TenderMediaChangeDuePath = { "eventBody", "tenderMedia", "changeDue" };
        public static readonly string[] TenderMediaNamePath = { "eventBody", "tenderMedia", "name" };
        public static readonly string[] TenderMediaTotalPath = { "eventBody", "tenderMedia", "total" };
        public static readonly string[] TotalDueTotalDuePath = { "eventBody", "totalDue", "totalDue" };
        public static readonly string[] WorkstationNamePath = { "eventHeader", "workstation", "objectNumber" };
        public static readonly string[] WorkstationObjectNumberPath = { "eventHeader", "workstation", "objectNumber" };

        public static readonly StringBuilder _stringBuilder = new StringBuilder();

        #endregion

        #region Public

        /// <summary>
        /// Each subclass fills the record from the element and fixes its own Posaction and
        /// Linetypeid pair.
        /// </summary>
        public abstract DataToSendModel GetActionModel(XElement xElement);

        /// <summary>
        /// Walks the path one child at a time with XElement.Element, which takes the first child of
        /// that name. A null element or any missing step makes the result null instead of throwing.
        /// Called with &lt;e&gt; holding eventBody, check and checkNumber 42, CheckNumberPath
        /// returns "42". An empty path returns the element's own Value, the joined text of all its
        /// descendants.
        /// </summary>
        public static string GetValue(XElement element, IEnumerable<string> path)
        {
            var xElement = element;

            foreach (string name in path)
            {
                xElement = xElement?.Element(name);
            }

            return xElement?.Value;
        }

        #endregion
    }
}
