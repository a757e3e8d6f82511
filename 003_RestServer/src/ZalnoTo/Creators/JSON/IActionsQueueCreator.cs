/*
 * Contract that turns a main transactions request into a first-in, first-out queue of pairs of an
 * action and an integer.
 */
using System;
using System.Collections.Generic;
using RestServer.Senders.ZalnoTo.Models.TransactionsRequests;
using RestServer.Models.Enums;

namespace ZalnoTo.Creators.JSON
{
    public interface IActionsQueueCreator
    {
        Queue<Tuple<SOLLETIXActions, int>> CreateSOLLETIXActionsQueue(MainTransactionsRequestModel mainTransactionsRequestModel);
    }
}
