/*
 * Builds one comma-separated line for each queued action, in queue order. Each action's name is
 * matched to a configured entry. That entry's flags decide which fields are filled from the check
 * at the action's index and which stay empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RestServer.Models.Enums;
using RestServer.Senders.ZalnoTo.Models.General;
using RestServer.Senders.ZalnoTo.Models.RequestsConfiguration;
using RestServer.Senders.ZalnoTo.Models.TransactionsRequests;
using RestServer.Services.Logging;

namespace ZalnoTo.Creators.JSON
{
    public class LinesToSendCreator
    {
        /// <summary>
        /// An exception while building any line stops the loop and is logged. The lines built
        /// before it are still returned, so the caller may upload only part of the message.
        /// </summary>
        public Queue<String> CreateLinesToSend(MainTransactionsRequestModel mainTransactionsRequestModel,
            MainRequestsConfigurationModel mainRequestsConfigurationModel,
            Queue<Tuple<SOLLETIXActions, int>> actionsQueue)
        {
            // Must keep the same order as the list ActionsQueueCreator walked, because each
            // action's index selects its check here.
            List<CheckDetail> checkDetailsList = mainTransactionsRequestModel.TransactionsRequest.CheckDetails.ToList();
            Queue<string> linesToSendQueue = new Queue<string>();
            List<SOLLETIXAction> requestsList =
                mainRequestsConfigurationModel.RequestsConfiguration.SOLLETIXActions.ToList();

            try
            {
                Logger.Info("Action queuing started");
                foreach (var action in actionsQueue)
                {
                    // Lines are queued in action order, so the upload order follows the action
                    // queue.
                    AddActionToQueue(requestsList, action, checkDetailsList, ref linesToSendQueue);
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return linesToSendQueue;
        }

        private static void AddActionToQueue(List<SOLLETIXAction> requestsList, Tuple<SOLLETIXActions, int> action,
            List<CheckDetail> checkDetailsList, ref Queue<string> linesToSendQueue)
        {
            // The enum value's name, such as "Add_Check", must equal a configured
            // SOLLETIXActionName exactly, since string Equals is case-sensitive.
            var solletixAction = requestsList.Find((item => item.SOLLETIXActionName.Equals(action.Item1.ToString())));
            // An entry without properties produces no line for that action.
            if (solletixAction.SOLLETIXActionProperties != null)
            {
                // Item fields always come from the check's first item, and Amount and Miscamount
                // from its first and second tenders, whatever item or tender produced the action.
                // Posaction is the entry name in upper case, so Add_Check becomes ADD_CHECK.
                // Systime is the local clock time, with milliseconds, at which the line is built.
                // A null Qty becomes an empty field, while 2 becomes "2".
                var dataToSend = new DataToSendModel
                {
                    Id = solletixAction.SOLLETIXActionProperties.Id == true ? checkDetailsList[action.Item2].CheckId : "",
                    Dvrguid = solletixAction.SOLLETIXActionProperties.Dvrguid == true ? Guid.NewGuid().ToString() : "",
                    Transid = solletixAction.SOLLETIXActionProperties.Transid == true ? checkDetailsList[action.Item2].CheckNo : "",
                    Systime = solletixAction.SOLLETIXActionProperties.Systime == true
                        ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")
                        : "",
                    Postime = solletixAction.SOLLETIXActionProperties.Postime == true
                        ? checkDetailsList[action.Item2].ItemDetails.ToList()[0].PostedTime
                        : "",
                    Linetypeid = solletixAction.SOLLETIXActionProperties.Linetypeid == true
                        ? solletixAction.SOLLETIXActionLineTypeId
                        : "",
                    Posaction = solletixAction.SOLLETIXActionProperties.Posaction == true
                        ? solletixAction.SOLLETIXActionName.ToUpper()
                        : "",
                    Postypeid = solletixAction.SOLLETIXActionProperties.Postypeid == true ? "18" : "",
                    Termid = solletixAction.SOLLETIXActionProperties.Termid == true ? "1" : "",
                    Camera = solletixAction.SOLLETIXActionProperties.Camera == true ? "1" : "",
                    Empid = solletixAction.SOLLETIXActionProperties.Empid == true
                        ? checkDetailsList[action.Item2].CashierEmployeeNo
                        : "",
                    Empname = solletixAction.SOLLETIXActionProperties.Empname == true
                        ? checkDetailsList[action.Item2].CashierEmployeeName
                        : "",
                    Mgrid = solletixAction.SOLLETIXActionProperties.Mgrid == true ? "" : "",
                    Mgrname = solletixAction.SOLLETIXActionProperties.Mgrname == true ? "" : "",
                    Tableid = solletixAction.SOLLETIXActionProperties.Tableid == true
                        ? checkDetailsList[action.Item2].TableId
                        : "",
                    Descrip = solletixAction.SOLLETIXActionProperties.Descrip == true
                        ? checkDetailsList[action.Item2].ItemDetails.ToList()[0].ItemName
                        : "",
                    Miscdescrip = solletixAction.SOLLETIXActionProperties.Miscdescrip == true ? "" : "",
                    Sku = solletixAction.SOLLETIXActionProperties.Sku == true ? "" : "",
                    Qty = solletixAction.SOLLETIXActionProperties.Qty == true
                        ? checkDetailsList[action.Item2].ItemDetails.ToList()[0].Qty.ToString()
                        : "",
                    Amount = solletixAction.SOLLETIXActionProperties.Amount == true
                        ? checkDetailsList[action.Item2].TenderDetails.ToList()[0].Amount
                        : "",
                    Miscamount = solletixAction.SOLLETIXActionProperties.Miscamount == true
                        ? checkDetailsList[action.Item2].TenderDetails.ToList()[1].Amount
                        : "",
                };

                // The extra comma follows the 21 fields, so each line has 21 commas and ends with
                // a separator.
                linesToSendQueue.Enqueue(dataToSend + ",");
            }
        }
    }
}
