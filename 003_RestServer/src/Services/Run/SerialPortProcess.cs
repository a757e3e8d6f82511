/*
 * Runs a worker loop that drains the SerialPort queue and passes the data of each item that passes
 * the SerialPort pattern check to the injected SerialPortSender. Each pass logs, dequeues until
 * the queue yields null, checks the cancellation token and then calls Wait on the SerialPort
 * queue. Errors from the sender are logged item by item. Any exception outside that inner try ends
 * Start after logging.
 */
using System;
using System.Threading;
using RestServer.Services;
using RestServer.Services.Logging;
using RestServer.Model.Abstraction;
using RestServer.Models.Entities.Server;
using RestServer.Models.Enums;
using RestServer.Model.Enums;
using RestServer.Services.Senders;
using RestServer.Services.Senders.SerialPortSender;

namespace RestServer.Services.Run
{
    public class SerialPortProcess
    {
        private IQueues _queueModel;
        private SerialPortSender _sender;

        public SerialPortProcess(IQueues queueModel, SerialPortSender sender)
        {
            _sender = sender;
            _queueModel = queueModel;
        }

        public void Start(CancellationToken token)
        {
            // One checker is created per Start call and reused for every item in every pass.
            OutputPatternChecker checker = new OutputPatternChecker();

            try
            {

                while (true)
                {
                    Logger.Info("Waiting on SerialPort...");

                    if (_queueModel.GetCount(QueueType.SerialPort) > 0)
                    {
                        IXVEVO360DataModel dataModel;
                        do
                        {
                            dataModel = _queueModel.Dequeue(QueueType.SerialPort);
                            if (dataModel != null)
                            {
                                if (checker.CheckPattern(dataModel, OutputType.SerialPort))
                                {
                                    try
                                    {
                                        // The raw Data string is passed as it is, without
                                        // trimming.
                                        _sender.Run(dataModel.Data);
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

                    // The token is read only here, so cancellation takes effect after the current
                    // drain, or after Wait returns.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    _queueModel.Wait(QueueType.SerialPort);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
    }

}
