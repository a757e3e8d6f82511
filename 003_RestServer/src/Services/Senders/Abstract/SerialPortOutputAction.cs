/*
 * Turns a POS action name and its XML event body into one space-separated line of text for serial
 * output. GetOutputActionsModel clears a shared StringBuilder and writes the action name after
 * Translate and SeparateByCamelHump. It then picks that action's fields through ActionStrategy
 * paths and appends them with the Add helpers, which skip missing values and control spacing.
 * Money values go through FixNegativeValue, so a bracketed or bare negative gets a leading "-$",
 * and some helpers also round to two decimals. Because the builder is a field, calls on one
 * instance must not overlap.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using RestServer.Models.Entities.Server;
using RestServer.Senders.ActionStrategies;
using RestServer.Services.Logging;
using RestServer.Services.Senders.Models;

namespace RestServer.Services.Senders.Abstract
{
    public class SerialPortOutputAction : IOutputActionsStrategy
    {
        /// <summary>
        /// Reused by every call and cleared at the start of GetOutputActionsModel, so the returned
        /// message holds only the current call's text.
        /// </summary>
        private StringBuilder _stringBuilder = new StringBuilder();
        public OutputActionsModel GetOutputActionsModel(string actionName, XElement xmlElement)
        {
            _stringBuilder.Clear();
            // The header uses the translated name, while the switch below uses the raw name.
            // Example: "TmedVoid" is written as "Tender Void ", then its case adds the check
            // number, the tender name and the amount.
            _stringBuilder.Append(SeparateByCamelHump(Translate(actionName)));    
            AppendWhitespace();

            switch (actionName)
            {
                case "BeginCheck":
                    AddLine(xmlElement, ActionStrategy.CheckOpenNumberPath);
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    // With separate set to false, the "@" is joined to the next value, so the
                    // workstation name follows it with no space, as in "@WS1 ".
                    AddLine("@", false);
                    AddLine(xmlElement, ActionStrategy.WorkstationNamePath);
                    break;

                case "Mi":
                case "PriceOverride":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    // PriceOverride shares this case but skips the price; only Mi writes the item
                    // price.
                    if(actionName.Equals("Mi"))
                    {
                        AddMiLine(xmlElement, ActionStrategy.MenuItemItemPricePath);
                    }
                    // The item lines are written only when the name exists and contains no "{". A
                    // missing name skips them because the null falls through to true. The total is
                    // likewise added only when it is present and not exactly "0.00".
                    if (!(GetValueFromXML(xmlElement, ActionStrategy.MenuItemNamePath)?.Contains("{") ?? true))
                    {
                        AddItemCountLine(xmlElement, ActionStrategy.MenuItemCountPath);
                        AddLine(xmlElement, ActionStrategy.MenuItemNamePath);
                        if (!(GetValueFromXML(xmlElement, ActionStrategy.MenuItemTotalPath)?.Equals("0.00") ?? true))
                        {
                            AddAmountLine(xmlElement, ActionStrategy.MenuItemTotalPath);
                        }
                    }                   
                    break;

                case "Dsc":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddDscAmountLine(xmlElement, ActionStrategy.DiscountCountPath);
                    AddLine(xmlElement, ActionStrategy.DiscountNamePath);
                    AddDscAmountLine(xmlElement, ActionStrategy.DiscountTotalPath);
                    break;

                case "SelectedItemChanged":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine(xmlElement, ActionStrategy.MenuItemCountPath);
                    AddLine(xmlElement, ActionStrategy.MenuItemNamePath);
                    AddAmountLine(xmlElement, ActionStrategy.MenuItemTotalPath);
                    break;

                case "SvcTotal":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddAmountLine(xmlElement, ActionStrategy.TenderMediaTotalPath);
                    break;

                case "Tmed":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine(xmlElement, ActionStrategy.TenderMediaNamePath);
                    AddAmountLine(xmlElement, ActionStrategy.TenderMediaTotalPath);
                    break;

                case "FinalTender":
                    // Starting from "Final Tender ", these steps give "Final Tender @Sub-total
                    // $12.00 <check> @Tax $1.00 <check> @Total $13.00 <check> @", because each "@"
                    // is written without a trailing space.
                    AddLine("@", false);
                    AddLine("Sub-total", true);
                    AddMiLine(xmlElement, ActionStrategy.CheckSubtotalPath);
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine("@", false);
                    AddLine("Tax", true);
                    AddMiLine(xmlElement, ActionStrategy.CheckTaxPath);
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine("@", false);
                    AddLine("Total", true);
                    AddMiLine(xmlElement, ActionStrategy.CheckPaymentPath);
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine("@", false);
                    break;

                case "TaxDue":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddAmountLine(xmlElement, ActionStrategy.TaxDueTotalTaxPath);
                    break;

                case "TotalDue":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddAmountLine(xmlElement, ActionStrategy.TotalDueTotalDuePath);
                    break;

                case "MiVoid":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    if (!(GetValueFromXML(xmlElement, ActionStrategy.MenuItemNamePath)?.Contains("{") ?? true))
                    {
                        AddItemCountLine(xmlElement, ActionStrategy.MenuItemCountPath);
                        AddLine(xmlElement, ActionStrategy.MenuItemNamePath);
                        if (!(GetValueFromXML(xmlElement, ActionStrategy.MenuItemTotalPath)?.Equals("0.00") ?? true))
                        {
                            AddAmountLine(xmlElement, ActionStrategy.MenuItemTotalPath);
                        }
                    }
                    break;

                case "TmedVoid":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine(xmlElement, ActionStrategy.TenderMediaNamePath);
                    AddAmountLine(xmlElement, ActionStrategy.TenderMediaTotalPath);
                    break;

                case "DscVoid":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddDscAmountLine(xmlElement, ActionStrategy.DiscountCountPath);
                    AddLine(xmlElement, ActionStrategy.DiscountNamePath);
                    // Only the void form prints the percentage, placed between the discount name
                    // and the total.
                    AddPercentLine(xmlElement, ActionStrategy.DiscountPercentPath);
                    AddDscAmountLine(xmlElement, ActionStrategy.DiscountTotalPath);
                    break;

                case "ChangeDue":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine(xmlElement, ActionStrategy.ChangeDueChangeDuePath);
                    break;

                case "MiReturn":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    if (!(GetValueFromXML(xmlElement, ActionStrategy.MenuItemNamePath)?.Contains("{") ?? true))
                    {
                        AddItemCountLine(xmlElement, ActionStrategy.MenuItemCountPath);
                        AddLine(xmlElement, ActionStrategy.MenuItemNamePath);
                        if (!(GetValueFromXML(xmlElement, ActionStrategy.MenuItemTotalPath)?.Equals("0.00") ?? true))
                        {
                            AddAmountLine(xmlElement, ActionStrategy.MenuItemTotalPath);
                        }
                    }
                    break;

                case "SubTtlTrans":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddAmountLine(xmlElement, ActionStrategy.CheckSubtotalPath);
                    break;

                case "NoSale":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine(xmlElement, ActionStrategy.EmployeeFirstNamePath);
                    AddLine(xmlElement, ActionStrategy.EmployeeLastNamePath);
                    AddLine("@", false);
                    AddLine(xmlElement, ActionStrategy.WorkstationNamePath);
                    break;

                case "AutomaticDiscount":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine(xmlElement, ActionStrategy.AutomaticDiscountNamePath);
                    AddAmountLine(xmlElement, ActionStrategy.AutomaticDiscountAmountPath);
                    break;

                case "Svc":
                case "SvcVoid":
                case "SvcReturn":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine(xmlElement, ActionStrategy.MenuItemCountPath);
                    AddLine(xmlElement, ActionStrategy.MenuItemNamePath);
                    AddAmountLine(xmlElement, ActionStrategy.MenuItemTotalPath);
                    break;

                case "SignIn":
                case "SignOut":
                case "ClockIn":
                case "ClockOut":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine(xmlElement, ActionStrategy.EmployeeFirstNamePath);
                    AddLine(xmlElement, ActionStrategy.EmployeeLastNamePath);
                    AddLine("@", false);
                    AddLine(xmlElement, ActionStrategy.WorkstationNamePath);
                    break;

                case "PaidInTill":
                case "PaidOutTill":
                case "CashPull":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddAmountLine(xmlElement, ActionStrategy.EventBodyAmountPath);
                    AddLine(xmlElement, ActionStrategy.EmployeeFirstNamePath);
                    AddLine(xmlElement, ActionStrategy.EmployeeLastNamePath);
                    AddLine("@", false);
                    AddLine(xmlElement, ActionStrategy.WorkstationNamePath);
                    break;

                case "OpenCashDrawer":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine(xmlElement, ActionStrategy.CashDrawerNumberPath);
                    break;

                case "UnassignTillFromCashDrawer":
                case "AssignTillToCashdrawer":
                case "Deposit":
                    AddLine(xmlElement, ActionStrategy.CheckNumberPath);
                    AddLine(xmlElement, ActionStrategy.EmployeeFirstNamePath);
                    AddLine(xmlElement, ActionStrategy.EmployeeLastNamePath);
                    AddLine("@", false);
                    AddLine(xmlElement, ActionStrategy.WorkstationNamePath);
                    break;

                // These actions output only the header, for example "Pick Up Check ".
                case "PickUpCheck":
                case "CloseCheck":
                case "TransactionCancel":
                case "ErrorMessage":
                    break;

                // An unknown action is logged but still returns a message holding just the header.
                default:
                    Logger.Warn($"SerialPortOutput: unsupported action type: {actionName}");
                    break;
            }

            return new OutputActionsModel { Message = _stringBuilder.ToString() };
        }

        /// <summary>
        /// ActionStrategy.GetValue resolves the node path. Callers here treat a null result as a
        /// missing value.
        /// </summary>
        private static string GetValueFromXML(XElement element, IEnumerable<string> path)
        {
            return ActionStrategy.GetValue(element, path);
        }

        /// <summary>
        /// Prints the count, or a Count= value from the item description when there is one. Then,
        /// when the raw count node is "0" or missing, it adds two spaces through AddLine(" ").
        /// Example: a count of "1" with the description "Count=2.5" prints "2.5 ".
        /// </summary>
        private void AddItemCountLine(XElement body, IEnumerable<string> nodeNames)
        {
            string value = GetValueFromXML(body, nodeNames);

            TransformCount(body, ref value);

            AddLine(value);

            // The node is read again here, so this test uses the untransformed count, not the
            // value printed above.
            if(GetValueFromXML(body, nodeNames)?.Equals("0") ?? true)
            {
                AddLine(" ");
            }
        }

        /// <summary>
        /// Unlike AppendWhitespace, this adds the separator even when the builder already ends with
        /// a space. Null or empty text writes nothing at all.
        /// </summary>
        private void AddLine(string text, bool separate = true)
        {
            if (!string.IsNullOrEmpty(text))
            {
                _stringBuilder.Append(text);

                if (separate)
                {
                    _stringBuilder.Append(" ");
                }
            }
        }

        /// <summary>
        /// Normalizes the sign and strips "$". When the text parses to a non-zero decimal it is
        /// rewritten with two decimals, and then "$" is put in front. Example: "(3.5)" becomes
        /// "-$3.5", then "-3.5", then "-3.50", and prints as "$-3.50 ". A zero or unparsable value
        /// keeps its text, so "0" prints "$0 ".
        /// </summary>
        private void AddMiLine(XElement body, IEnumerable<string> nodeNames)
        {
            var rawValue = GetValueFromXML(body, nodeNames);
            var value = FixNegativeValue(rawValue);

            value = value?.Replace("$", "");
            // TryParse and ToString use the current culture, so the decimal separator follows the
            // host's settings.
            decimal.TryParse(value, out var number);
            if (number != 0.0m)
                value = number.ToString("0.00");
            value = value?.Insert(0, "$");

            AddLine(value);
        }

        /// <summary>
        /// Uses the same steps as AddMiLine, as a separate helper for discount counts and totals.
        /// </summary>
        private void AddDscAmountLine(XElement body, IEnumerable<string> nodeNames)
        {
            var rawValue = GetValueFromXML(body, nodeNames);
            var value = FixNegativeValue(rawValue);

            value = value?.Replace("$", "");
            decimal.TryParse(value, out var number);
            if (number != 0.0m)
                value = number.ToString("0.00");

            value = value?.Insert(0, "$");

            AddLine(value);
        }

        /// <summary>
        /// Only the sign is normalized: no "$" is added to positive values and nothing is rounded.
        /// For example, "(2.00)" prints "-$2.00 " and "2.5" prints "2.5 ".
        /// </summary>
        private void AddAmountLine(XElement body, IEnumerable<string> nodeNames)
        {
            var rawValue = GetValueFromXML(body, nodeNames);
            var value = FixNegativeValue(rawValue);

            AddLine(value);
        }

        /// <summary>
        /// Treats the value as a fraction, so "0.15" prints "15.00% ". A zero, empty or unparsable
        /// value prints nothing.
        /// </summary>
        private void AddPercentLine(XElement body, IEnumerable<string> nodeNames)
        {
            var value = GetValueFromXML(body, nodeNames);

            if (!string.IsNullOrEmpty(value))
            {
                decimal.TryParse(value, out var number);

                if (number != 0.0m)
                {
                    number *= 100;
                    _stringBuilder.Append(number.ToString("0.00"));
                    _stringBuilder.Append("%");
                    AppendWhitespace();
                }
            }
        }

        /// <summary>
        /// Overwrites count only when the description exists and has a Count= match made of digits,
        /// dots or commas; otherwise the count read from the node is kept. Example: "x Count=3 y"
        /// gives "3".
        /// </summary>
        private static void TransformCount(XElement simphonyEventBody, ref string count)
        {
            var description = GetValueFromXML(simphonyEventBody, ActionStrategy.MenuItemDescriptionPath);

            if (description == null)
            {
                return;
            }

            var match = Regex.Match(description, @"Count=([0-9.,]+)");
            var newCount = match.Groups[1].Value;

            if (string.IsNullOrEmpty(newCount))
            {
                return;
            }

            count = newCount;
        }

        /// <summary>
        /// Missing or empty values are skipped, so an absent field leaves no gap in the line.
        /// </summary>
        private void AddLine(XElement body, IEnumerable<string> nodeNames)
        {
            var value = GetValueFromXML(body, nodeNames);

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            _stringBuilder.Append(value);
            AppendWhitespace();
        }

        /// <summary>
        /// Adds a space only when the builder is empty or does not already end with one, so
        /// repeated calls never double the separator.
        /// </summary>
        private void AppendWhitespace()
        {
            if (_stringBuilder.Length > 0)
            {
                if (_stringBuilder[_stringBuilder.Length - 1].Equals(' '))
                {
                    return;
                }
            }

            _stringBuilder.Append(" ");
        }

        /// <summary>
        /// Turns negatives into a leading "-$". "(4.20)" and "($4.20)" become "-$4.20", "-4.20"
        /// becomes "-$4.20", and "-$4.20" is returned as it is. Positive values, null and empty
        /// text pass through unchanged.
        /// </summary>
        private static string FixNegativeValue(string negativeValue)
        {
            if (string.IsNullOrEmpty(negativeValue))
            {
                return negativeValue;
            }

            if (negativeValue.StartsWith("("))
            {
                string temp = negativeValue.TrimStart('(').TrimEnd(')');
                if (!temp.StartsWith("$"))
                {
                    temp = $"${temp}";
                }

                return $"-{temp}";
            }
            if (negativeValue.StartsWith("-"))
            {
                if (negativeValue.StartsWith("-$"))
                {
                    return negativeValue;
                }

                string temp = negativeValue.TrimStart('-');
                return $"-${temp}";
            }

            return negativeValue;
        }

        /// <summary>
        /// The prefix is dropped only when the rest of the name is empty or starts with a capital
        /// letter. So "MiVoid" becomes "Void", while "Mi" becomes "", which leaves the message
        /// starting with a single space.
        /// </summary>
        private static string Translate(string text)
        {
            //remove Mi from transaction type
            text = Regex.Replace(text, @"^Mi(?=[A-Z][0-z]*$|$)", "");

            // The lookup runs after the prefix removal, so "MiVx" also maps to "Void".
            switch (text)
            {
                case "Vx":
                    return "Void";
                case "Tmed":
                    return "Tender";
                case "TmedVoid":
                    return "TenderVoid";
                case "Dsc":
                    return "Discount";
                case "DscVoid":
                    return "DiscountVoid";
                case "SubTtlTrans":
                    return "Subtotal";
                default:
                    return text;
            }
        }

        /// <summary>
        /// \B skips a capital that starts a word, so only inner capitals get a space before them:
        /// "PriceOverride" gives "Price Override" and "PaidInTill" gives "Paid In Till".
        /// </summary>
        private static string SeparateByCamelHump(string text)
        {
            return Regex.Replace(text, @"(\B[A-Z])", " $1");
        }
    }
}
