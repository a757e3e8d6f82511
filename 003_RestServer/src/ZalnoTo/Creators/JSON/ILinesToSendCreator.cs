/*
 * Contract that combines a transactions request, a requests configuration and an action queue,
 * such as the one IActionsQueueCreator returns, into a queue of lines to send.
 */
using System;
using System.Collections.Generic;
using RestServer.Senders.ZalnoTo.Models.RequestsConfiguration;
using RestServer.Senders.ZalnoTo.Models.TransactionsRequests;
using RestServer.Models.Enums;

namespace ZalnoTo.Creators.JSON
{
    public interface ILinesToSendCreator
    {
        Queue<string> CreateLinesToSend(MainTransactionsRequestModel mainTransactionsRequestModel,
            MainRequestsConfigurationModel mainRequestsConfigurationModel,
            Queue<Tuple<SOLLETIXActions, int>> actionsQueue);
    }
}
