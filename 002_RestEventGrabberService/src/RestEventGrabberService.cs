using System;
using System.ServiceProcess;
using System.Threading;
using RestServer.Models.Entities.Server;
using RestServer.Services.Config;
using RestServer.Services.Logging;
using RestServer.Services.Process;
using RestServer.Services.Run;

namespace RestEventGrabber.Service
{
    public class RestEventGrabberService : ServiceBase
    {
        private ConfigModel _config;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private System.ComponentModel.IContainer components;

        public RestEventGrabberService()
        {
            InitializeComponent();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Errors while loading config or building the server are logged and rethrown, so the
        /// service does not report as started.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                Logger.Info("Loading configuration");
                _config = RunConfig.GetConfig();

                Server serv = new Server(_config);

                //Start the work
                // Starts the server on a pool thread so OnStart returns promptly to the Service
                // Control Manager instead of blocking on it.
                System.Threading.Tasks.Task.Factory.StartNew(() => serv.Start(_cancellationTokenSource), _cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        protected override void OnStop()
        {
            Logger.Info("Service OnStop");
            _cancellationTokenSource.Cancel();
            // Both service and console modes shut down through this call.
            CloseListeners.Stop();
        }

        /// <summary>
        /// Runs the same OnStart path with null args, blocks until a key press, then stops.
        /// </summary>
        public void StartConsole()
        {
            OnStart(null);
            Console.ReadKey();
            _cancellationTokenSource.Cancel();
            OnStop();
        }

        public void StopConsole()
        {
            OnStop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
    }
}
