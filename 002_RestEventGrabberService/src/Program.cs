/*
 * Creates one RestEventGrabberService and hosts it under the Service Control Manager, or as a
 * console run when the session is interactive.
 */
using System;
using System.Timers;
using System.ServiceProcess;
using RestServer.Services.Logging;

namespace RestEventGrabber.Service
{
    static class Program
    {
        private static RestEventGrabberService service;

        static void Main()
        {
            service = new RestEventGrabberService();

            if (!Environment.UserInteractive)
            {
                Logger.Info("Starting service in SCM context.");
                ServiceBase.Run(service);
            }
            else
            {
                Logger.Info("Starting service in console context.");
                // Starts the work, waits for a key press, then cancels and stops the service.
                service.StartConsole();
            }
        }
    }
}
