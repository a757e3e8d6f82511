/*
 * Builds the four output workers around the shared Queues instance and starts a named thread for
 * each output type OutputConfigurator reports enabled. Each thread first waits on its own
 * auto-reset event, which Start sets right after starting it, then runs its worker with
 * CloseListeners' shared cancellation token. Workers for disabled outputs are still constructed,
 * but get no thread.
 */
using RestServer.Model.Enums;
using RestServer.Models.Abstraction;
using RestServer.Models.Entities.Server;
using RestServer.Services.Config;
using RestServer.Services.Logging;
using RestServer.Services.Process;
using RestServer.Services.Senders.SerialPortSender;
using System;
using System.Collections.Generic;
using System.Threading;

namespace RestServer.Services.Run
{
    public class RunProcess : IRunProcess
    {
        #region Variables and objects

        private readonly ConfigModel _config;
        private readonly OutputConfigurator _outputConfigurator = new OutputConfigurator();
        private readonly List<QueueType> _outputList;
        /// <summary>
        /// Each event starts unsignaled; an auto-reset event keeps a Set until a waiter arrives, so
        /// whether Set runs before or after the thread reaches WaitOne makes no difference.
        /// </summary>
        private readonly AutoResetEvent _apiReset = new AutoResetEvent(false);
        private readonly AutoResetEvent _serialPortReset = new AutoResetEvent(false);
        private readonly AutoResetEvent _cloudReset = new AutoResetEvent(false);
        private readonly AutoResetEvent _restReset = new AutoResetEvent(false);

        #endregion

        #region Instances

        private readonly ApiProcess _apiProcess;
        private readonly SerialPortProcess _comProcess;
        private readonly CloudProcess _cloudProcess;
        private readonly RestProcess _restProcess;
        #endregion

       public RunProcess(ConfigModel config)
        {
            _config = config;

            #region Instantiation

            // Queues builds its own DataProcess from RunConfig.GetConfig, separate from the one
            // created below for ApiProcess.
            var queues = Queues.GetInstance();
            var serialPortSender = new SerialPortSender(_config);
            var dataProcess = new DataProcess(_config);
            _comProcess = new SerialPortProcess(queues, serialPortSender);
            _apiProcess = new ApiProcess(queues, dataProcess);
            _cloudProcess = new CloudProcess(queues);
            _restProcess = new RestProcess(queues);
            #endregion
            // Computed once here, so changes to the config after construction don't change which
            // threads Start creates.
            _outputList = _outputConfigurator.GetOutputs(config);
        }

        /// <summary>
        /// Start Threads if Outputs Enabled
        /// </summary>
        public void Start()
        {
            if (_outputList.Contains(QueueType.Api))
            {
                var apiThread = new Thread(StartListeningApi)
                {
                    Name = "ApiThread"
                };

                // New threads are foreground by default, so each one keeps the process alive until
                // its worker returns.
                apiThread.Start();
                Logger.Trace("WebApi Thread Start");
                _apiReset.Set();
            }

            if (_outputList.Contains(QueueType.SerialPort))
            {
                var comThread = new Thread(StartSendingCom)
                {
                    Name = "ComThread"
                };

                comThread.Start();
                Logger.Trace("SerialPort Thread Start");
                _serialPortReset.Set();
            }

            if (_outputList.Contains(QueueType.Cloud))
            {
                var cloudThread = new Thread(StartSendingCloud)
                {
                    Name = "CloudThread"
                };

                cloudThread.Start();
                Logger.Trace("Cloud Thread Start");
                _cloudReset.Set();
            }

            if (_outputList.Contains(QueueType.Rest))
            {
                var restThread = new Thread(StartSendingRest)
                {
                    Name = "RestThread"
                };

                restThread.Start();
                Logger.Trace("Rest Thread Start");
                _restReset.Set();
            }

            // Also reached when every output group is present but disabled.
            if (_outputList.Count == 0)
            {
                Logger.Trace("No output threads has been created");
            }
        }

        private void StartListeningApi()
        {
            _apiReset.WaitOne();
            // The token is read after the wait; since CloseListeners never recreates its source, a
            // thread started after Stop gets an already cancelled token.
            _apiProcess.Start(CloseListeners.CancellationTokenSource.Token);
        }

        private void StartSendingCom()
        {
            _serialPortReset.WaitOne();
            _comProcess.Start(CloseListeners.CancellationTokenSource.Token);
        }

        private void StartSendingCloud()
        {
            _cloudReset.WaitOne();
            _cloudProcess.Start(CloseListeners.CancellationTokenSource.Token);
        }

        private void StartSendingRest()
        {
            _restReset.WaitOne();
            _restProcess.Start(CloseListeners.CancellationTokenSource.Token);
        }

        
    }
}
