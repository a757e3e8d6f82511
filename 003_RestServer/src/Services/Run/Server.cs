/*
 * Starts OWIN web hosts on the enabled ports from the config and launches the shared RunProcess
 * once the first host is up. Start loops until a port connects or cancellation is requested. It
 * retries after TimeToReconnect minutes only when ReconnectOption is set; with that option off
 * there is at most one attempt. ActivatePorts tries each port on its own, so one failing port does
 * not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using RestServer.Models.Entities.Server;
using RestServer.Services.Config;
using RestServer.Services.Logging;
using Microsoft.Owin.Hosting;

namespace RestServer.Services.Run
{
    public class Server
    {
        readonly ConfigModel _config;
        RunProcess _runProcess;
        /// <summary>
        /// Set by the first port that starts successfully and never reset. It both ends Start's
        /// retry loop and keeps RunProcess from starting twice.
        /// </summary>
        bool _isPortsConnected;

        public Server(ConfigModel config)
        {
            _config = config;
            _runProcess = new RunProcess(_config);
        }

        public async void Start(CancellationTokenSource cancellationTokenSource)
        {
            while (!cancellationTokenSource.IsCancellationRequested && !_isPortsConnected)
            {
                var enabledPorts = SelectEnabledPorts();

                if (enabledPorts.Any())
                {
                    ActivatePorts(enabledPorts);
                }
                else
                {
                    Logger.Warn("All ports are disabled");
                }

                if (!_config.Input.ReconnectOption)
                {
                    break;
                }

                // ContinueWith runs even when the delay is cancelled and logs the status. The
                // continuation itself completes normally, so cancellation here throws nothing and
                // the loop condition then exits. Example: a TimeToReconnect of 5 waits five
                // minutes between attempts.
                await Task.Delay(TimeSpan.FromMinutes(_config.Input.TimeToReconnect), cancellationTokenSource.Token)
                    .ContinueWith(t => Logger.Info(t.Status.ToString()));
            }
        }

        private IList<Ports> SelectEnabledPorts()
        {
            return _config.Input.PortList
                .Where(p => p.Enabled)
                .Select(p => new Ports { Port = p.Port, Enabled = p.Enabled })
                .Distinct()
                .ToList();
        }

        void ActivatePorts(IList<Ports> ports)
        {
            foreach (var port in ports)
            {
                try
                {
                    WebApp.Start<Startup>($"http://{_config.Input.Host}:{port.Port}/");
                    Logger.Info($"Conected: http://{_config.Input.Host}:{port.Port}");
                    Logger.Info($"Swagger UI available at http://{_config.Input.Host}:{port.Port}");
                    // Only the first port that starts successfully starts the run process.
                    if (!_isPortsConnected)
                    {
                        _runProcess.Start();
                    }
                    _isPortsConnected = true;
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
        }
    }

}
