/*
 * Runs a worker loop that drains the Cloud queue and sends each item that passes the SolvoTro
 * pattern check through SendingOptionSetter.RunZalnoTo. Each pass logs, dequeues until the queue
 * yields null, checks the cancellation token and then calls Wait on the Cloud queue. A send
 * failure is logged and the next item is taken. An exception from the queue or the checker ends
 * Start after logging.
 */
using System;
using System.Threading;
using RestServer.Model.Enums;
using RestServer.Senders.ZalnoTo;
using RestServer.Services;
using RestServer.Services.Logging;
using RestServer.Model.Abstraction;
using RestServer.Models.Entities.Server;
using RestServer.Models.Enums;
using RestServer.Services.Senders;

namespace RestServer.Services.Run
{
    public class CloudProcess
    {
        private IQueues _queueModel;

        public CloudProcess(IQueues queueModel)
        {
            _queueModel = queueModel;
        }

        public void Start(CancellationToken token)
        {
            OutputPatternChecker checker = new OutputPatternChecker();

            try
            {

                while (true)
                {
                    Logger.Info("Waiting on Cloud...");

                    if (_queueModel.GetCount(QueueType.Cloud) > 0)
                    {
                        IXVEVO360DataModel dataModel;
                        do
                        {
                            dataModel = _queueModel.Dequeue(QueueType.Cloud);
                            if (dataModel != null)
                            {
                                if (checker.CheckPattern(dataModel, OutputType.SolvoTro))
                                {
                                    try
                                    {
                                        // Both arguments get the trimmed text, so the JSON flag is
                                        // judged on exactly the string that is sent.
                                        SendingOptionSetter.RunZalnoTo(dataModel.Data.Trim(), FileTypeStringExtensions.IsJson(dataModel.Data.Trim()));
                                    }
                                    catch (Exception e)
                                    {
                                        // A failed item is logged and the drain goes on with the next one.
                                        Logger.Error(e);
                                    }
                                }
                            }
                        } while (dataModel != null);
                    }

                    // The token is checked only after a full drain. A cancellation during Wait
                    // takes effect only after Wait returns and one more drain runs.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    _queueModel.Wait(QueueType.Cloud);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
    }

}
