/*
 * Runs a worker loop that drains the Rest queue and passes every dequeued item, with no pattern
 * check, to a RestSender the class creates itself. Each pass logs, dequeues until null, checks the
 * token, then calls Wait on the Rest queue.
 */
using System;
using System.Threading;
using RestServer.Services.Logging;
using RestServer.Model.Enums;
using RestServer.Services;
using RestServer.Services.Senders;
using RestServer.Model.Abstraction;
using RestServer.Models.Entities.Server;
using RestServer.Services.Senders.RestSender;

namespace RestServer.Services.Run
{
    public class RestProcess
    {

        private readonly IQueues _queueModel;
        private readonly RestSender _restSender;

        public RestProcess(IQueues queueModel)
        {
            _queueModel = queueModel;
            _restSender = new RestSender();
        }
        
        internal void Start(CancellationToken token)
        {
            try
            {
                while (true)
                {
                    Logger.Info("Waiting on Rest sender...");

                    if (_queueModel.GetCount(QueueType.Rest) > 0)
                    {
                        IXVEVO360DataModel dataModel;
                        do
                        {
                            dataModel = _queueModel.Dequeue(QueueType.Rest);
                            if (dataModel != null)
                            {
                                // Send has no per-item try. An exception here leaves the drain and
                                // ends Start through the outer catch, and the items still queued
                                // are not taken by this loop.
                                _restSender.Send(dataModel);
                            }
                        } while (dataModel != null);
                    }

                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    _queueModel.Wait(QueueType.Rest);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
    }

}
