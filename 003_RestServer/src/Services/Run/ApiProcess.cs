/*
 * Runs a worker loop that drains the Api queue and hands each item that passes the Database
 * pattern check to the injected DataProcess. Each pass logs, dequeues until the queue yields null,
 * checks the cancellation token, then calls Wait on the Api queue before the next pass. A failure
 * from ProcessData is logged and that item is skipped. Any other exception ends Start through the
 * outer catch after logging.
 */
using System;
using System.Threading;
using RestServer.Services.Logging;
using RestServer.Model.Abstraction;
using RestServer.Models.Entities.Server;
using RestServer.Models.Enums;
using RestServer.Model.Enums;
using RestServer.Services.Senders;
using RestServer.Services.Process;

namespace RestServer.Services.Run
{
    public class ApiProcess
    {
        private IQueues _queueModel;
        private DataProcess _process;

        public ApiProcess(IQueues queueModel, DataProcess process)
        {
            _process = process;
            _queueModel = queueModel;
        }

        public void Start(CancellationToken token)
        {
            OutputPatternChecker checker = new OutputPatternChecker();

            try
            {

                while (true)
                {
                    Logger.Info("Waiting on database inserter");

                    // GetCount only decides whether to drain. The do-while keeps dequeuing until
                    // Dequeue returns null, so items added during the drain are taken in the same
                    // pass.
                    if (_queueModel.GetCount(QueueType.Api) > 0)
                    {
                        IXVEVO360DataModel dataModel;
                        do
                        {
                            dataModel = _queueModel.Dequeue(QueueType.Api);
                            if (dataModel != null)
                            {
                                if (checker.CheckPattern(dataModel, OutputType.Database))
                                {
                                    try
                                    {
                                        _process.ProcessData(dataModel);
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

                    // The token is read only here, between a drain and Wait. A cancellation made
                    // during Wait is therefore seen only after Wait returns and one more drain has
                    // run.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    _queueModel.Wait(QueueType.Api);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
    }

}
