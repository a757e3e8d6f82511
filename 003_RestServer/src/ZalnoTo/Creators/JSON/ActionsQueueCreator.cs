/*
 * Turns the checks of a transaction request into an ordered queue of actions, each paired with the
 * index of its check in CheckDetails. For each check in turn, it adds an opening action, then
 * item, side-item and item-discount actions, then order discounts, then tenders, and finally four
 * closing actions. LinesToSendCreator reads the queue in the same order and uses the index to find
 * the check again, so both must see the same list order.
 */
using System;
using System.Collections.Generic;
using RestServer.Models.Enums;
using System.Linq;
using RestServer.Senders.ZalnoTo.Models.TransactionsRequests;

namespace ZalnoTo.Creators.JSON
{
    public class ActionsQueueCreator : IActionsQueueCreator
    {
        /// <summary>
        /// Example: one check with two plain items, one discount entry, tenders "Cash" and "Change
        /// Due", and no Discount. It gives Add_Check, Add_Item, Add_Item, Disc_Order,
        /// Apply_Payment, Change_Due, Subtotal, Tax_Total, Total and Close_Check, all with index 0.
        /// </summary>
        public Queue<Tuple<SOLLETIXActions, int>> CreateSOLLETIXActionsQueue(
            MainTransactionsRequestModel mainTransactionsRequestModel)
        {
            Queue<Tuple<SOLLETIXActions, int>> actionsQueue = new Queue<Tuple<SOLLETIXActions, int>>();
            List<CheckDetail> checkDetails = mainTransactionsRequestModel.TransactionsRequest.CheckDetails.ToList();
            // Holds the index of the current check; the second check's actions carry 1.
            int counter = 0;

            foreach (CheckDetail currentItem in checkDetails)
            {
                MakeOpeningTransactionAction(currentItem, counter, actionsQueue);

                if (currentItem.ItemDetails != null)
                {
                    MakeActionsWhenTransaction(currentItem, counter, actionsQueue);
                }

                if (currentItem.DiscountDetails != null)
                {
                    MakeActionWhenDiscountOrder(currentItem, counter, actionsQueue);
                }

                if (currentItem.TenderDetails != null)
                {
                    MakeActionWhenTender(currentItem, counter, actionsQueue);
                }

                MakeEndingTransactionActions(actionsQueue, counter);

                counter++;
            }
            return actionsQueue;
        }

        /// <summary>
        /// An empty ReopenedFromCheckId gives Add_Check, and any other value gives Reopen_Check.
        /// </summary>
        private static void MakeOpeningTransactionAction(CheckDetail currentItem, int counter,
           Queue<Tuple<SOLLETIXActions, int>> actionsQueue)
        {
            if (!currentItem.ReopenedFromCheckId.Equals(""))
            {
                var addNewCheckReopen = Tuple.Create(SOLLETIXActions.Reopen_Check, counter);
                actionsQueue.Enqueue(addNewCheckReopen);
            }
            else
            {
                var addNewCheck = Tuple.Create(SOLLETIXActions.Add_Check, counter);
                actionsQueue.Enqueue(addNewCheck);
            }
        }

        /// <summary>
        /// Each item gets at most one main action. The void flag is tested before the error-correct
        /// flag, so an item with both set to "1" yields Void_Item. The item's side-item actions
        /// follow, then Disc_Item if the check's Discount is above zero.
        /// </summary>
        private static void MakeActionsWhenTransaction(CheckDetail currentItem, int counter,
           Queue<Tuple<SOLLETIXActions, int>> actionsQueue)
        {
            foreach (ItemDetail item in currentItem.ItemDetails)
            {
                if (item.IsVoid.Equals("0") && item.IsErrorCorrect.Equals("0"))
                {
                    var addNewItem = Tuple.Create(SOLLETIXActions.Add_Item, counter);
                    actionsQueue.Enqueue(addNewItem);
                }
                else if (item.IsVoid.Equals("1"))
                {
                    var addVoidItem = Tuple.Create(SOLLETIXActions.Void_Item, counter);
                    actionsQueue.Enqueue(addVoidItem);
                }
                else if (item.IsErrorCorrect.Equals("1"))
                {
                    var addCancelItem = Tuple.Create(SOLLETIXActions.Cancel_Item, counter);
                    actionsQueue.Enqueue(addCancelItem);
                }
                else if (item.Qty != null)
                {
                    // Reached only when neither flag is "1" and the pair is not "0" and "0"; a
                    // negative Qty then yields Refund_Item, and otherwise the item gets no main
                    // action.
                    if (item.Qty < 0)
                    {
                        var addReturnItem = Tuple.Create(SOLLETIXActions.Refund_Item, counter);
                        actionsQueue.Enqueue(addReturnItem);
                    }
                }

                MakeRecurrenceWithAssocItems(item, counter, actionsQueue);

                // A null Discount compares as false, so no Disc_Item is added; with Discount 5 and
                // three items, three Disc_Item actions are added.
                if (currentItem.Discount > 0.0)
                {
                    var addDiscountItem = Tuple.Create(SOLLETIXActions.Disc_Item, counter);
                    actionsQueue.Enqueue(addDiscountItem);
                }
            }
        }

        private static void MakeActionWhenDiscountOrder(CheckDetail currentItem, int counter,
            Queue<Tuple<SOLLETIXActions, int>> actionsQueue)
        {
            foreach (var discountDetail in currentItem.DiscountDetails)
            {
                var addDiscountGlobalItem = Tuple.Create(SOLLETIXActions.Disc_Order, counter);
                actionsQueue.Enqueue(addDiscountGlobalItem);
            }
        }

        private static void MakeActionWhenTender(CheckDetail currentItem, int counter,
            Queue<Tuple<SOLLETIXActions, int>> actionsQueue)
        {
            foreach (TenderDetail detail in currentItem.TenderDetails)
            {
                // Only the exact text "Change Due" gives Change_Due; any other name, including one
                // with different casing, gives Apply_Payment.
                if (!detail.TenderName.Equals("Change Due"))
                {
                    var addTenderPayment = Tuple.Create(SOLLETIXActions.Apply_Payment, counter);
                    actionsQueue.Enqueue(addTenderPayment);
                }
                else if (detail.TenderName.Equals("Change Due"))
                {
                    var addPaymentDue = Tuple.Create(SOLLETIXActions.Change_Due, counter);
                    actionsQueue.Enqueue(addPaymentDue);
                }
            }
        }

        /// <summary>
        /// Every check ends with these four actions in this order, even when it has no items or
        /// tenders.
        /// </summary>
        private static void MakeEndingTransactionActions(Queue<Tuple<SOLLETIXActions, int>> actionsQueue,
            int counter)
        {
            actionsQueue.Enqueue(Tuple.Create(SOLLETIXActions.Subtotal, counter));
            actionsQueue.Enqueue(Tuple.Create(SOLLETIXActions.Tax_Total, counter));
            actionsQueue.Enqueue(Tuple.Create(SOLLETIXActions.Total, counter));
            actionsQueue.Enqueue(Tuple.Create(SOLLETIXActions.Close_Check, counter));
        }

        /// <summary>
        /// Side items follow the parent item's flags, not their own. If the parent is neither void
        /// nor error-corrected, each side item adds Add_Side_Item; otherwise each adds
        /// Remove_Side_Item. A null list adds nothing.
        /// </summary>
        private static void MakeRecurrenceWithAssocItems(ItemDetail item, int counter,
            Queue<Tuple<SOLLETIXActions, int>> actionsQueue)
        {
            if (item.AssocItem != null)
            {
                foreach (ItemDetail assocItem in item.AssocItem)
                {
                    if (item.IsVoid.Equals("0") && item.IsErrorCorrect.Equals("0"))
                    {
                        var addSideItem = Tuple.Create(SOLLETIXActions.Add_Side_Item, counter);
                        actionsQueue.Enqueue(addSideItem);
                    }
                    else
                    {
                        var removeSideItem = Tuple.Create(SOLLETIXActions.Remove_Side_Item, counter);
                        actionsQueue.Enqueue(removeSideItem);
                    }
                }
            }
        }
    }
}
