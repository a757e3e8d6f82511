namespace RestServer
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Models.Entities.Server;
    using Services.Config;
    using Services.Logging;
    using Services.Process;
    using Services.Run;

    internal class Program
    {
        /// <summary>
        /// The server runs on a worker task. Any key press requests cancellation and stops the
        /// output workers, then Main returns, ending the process.
        /// </summary>
        private static void Main(string[] args)
        {
            ConfigModel config = RunConfig.GetConfig();
            var server = new Server(config);

            var cancellationTokenSource = new CancellationTokenSource();
            // The token is passed both to the task and to Start, so a task not yet started is
            // skipped.
            Task.Factory.StartNew(() => { server.Start(cancellationTokenSource); }, cancellationTokenSource.Token);
            Console.ReadKey();

            cancellationTokenSource.Cancel();
            CloseListeners.Stop();
        }
    }
}
