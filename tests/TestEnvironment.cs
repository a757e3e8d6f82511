/*
 * Shared state for tests. NLog is pointed at an in-memory target, the test configuration is loaded
 * once, and a single in-process server is started that has one input port and no outputs. Paths
 * under the work folder, plus helpers that read data files, empty queues and poll files written by
 * other processes, let tests check side effects. The configuration must be loaded before the
 * server starts, and StartServer enforces that order. Tests in the assembly run one at a time, so
 * this static state is shared safely between them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using NLog;
using NLog.Targets;
using RestServer.Models.Entities.Server;
using RestServer.Services.Config;
using RestServer.Services.Run;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The test Config.json (read once by RunConfig), the stand-ins' files that tests/run.sh starts
    /// them with, the log, and one in-process server on ServerPort with no output workers.
    /// </summary>
    internal static class TestEnvironment
    {
        public const int ServicePort = 9207;
        public const int ServerPort = 9208;
        /// <summary>
        /// Falls back to the system temp folder when TEST_WORK is unset.
        /// </summary>
        public static readonly string Work = Environment.GetEnvironmentVariable("TEST_WORK") ?? Path.GetTempPath();
        public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        public static readonly string BucketFolder = Path.Combine(Work, "bucket", "pos2cloud");
        public static readonly string SqlCalls = Path.Combine(Work, "sql-calls.jsonl");
        public static readonly string SerialOutput = Path.Combine(Work, "serial.txt");
        public static readonly MemoryTarget Log = new MemoryTarget { Layout = "${level} ${message}" };

        private static readonly Lazy<ConfigModel> LoadedConfig = new Lazy<ConfigModel>(() =>
        {
            // Logging is routed to Log before the configuration is read, so messages from
            // RunConfig also land in the memory target.
            NLog.Config.SimpleConfigurator.ConfigureForTargetLogging(Log, LogLevel.Trace);
            // Overwrites any Config.json beside the test binaries so that RunConfig reads the test
            // copy.
            File.Copy(Path.Combine(Data, "Config.json"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.json"), true);
            return RunConfig.GetConfig();
        });

        private static readonly Lazy<bool> StartedServer = new Lazy<bool>(() =>
        {
            var input = new Input { Host = "127.0.0.1", PortList = new System.Collections.Generic.List<Ports> { new Ports { Port = ServerPort, Enabled = true } }, ReconnectOption = false };
            // Nothing here keeps or cancels the token source.
            new Server(new ConfigModel { Input = input, Outputs = new Outputs() }).Start(new CancellationTokenSource());
            return true;
        });

        public static ConfigModel Config => LoadedConfig.Value;

        public static void StartServer()
        {
            // Config is touched first so logging and configuration exist before the server starts;
            // the Lazy values make repeated calls do nothing.
            _ = Config;
            _ = StartedServer.Value;
        }

        public static void DrainQueues()
        {
            foreach (RestServer.Model.Enums.QueueType type in Enum.GetValues(typeof(RestServer.Model.Enums.QueueType)))
            {
                // Dequeues each queue type until Dequeue returns null.
                while (RestServer.Services.Process.Queues.GetInstance().Dequeue(type) != null) { }
            }
        }

        public static string Event(string name) => File.ReadAllText(Path.Combine(Data, name));

        /// <summary>
        /// A missing file counts as length zero, so a file created later is read from offset 0.
        /// </summary>
        public static long Length(string file) => File.Exists(file) ? new FileInfo(file).Length : 0;

        /// <summary>
        /// The text appended to file after offset, once it satisfies done or after five seconds.
        /// </summary>
        public static string WaitForText(string file, long offset, Func<string, bool> done)
        {
            string text = "";
            // Fifty tries with 100 ms sleeps give roughly five seconds; the last text read is
            // returned even if done never accepted it, and it is empty if nothing was appended.
            for (int i = 0; i < 50; i++)
            {
                if (Length(file) > offset)
                {
                    // FileShare.ReadWrite allows reading while another process still has the file
                    // open for writing.
                    using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        stream.Seek(offset, SeekOrigin.Begin);
                        text = new StreamReader(stream).ReadToEnd();
                    }
                    if (done(text)) break;
                }
                Thread.Sleep(100);
            }
            return text;
        }

        public static string[] BucketObjects() =>
            Directory.Exists(BucketFolder) ? Directory.GetFiles(BucketFolder).OrderBy(File.GetLastWriteTimeUtc).ToArray() : new string[0];
    }
}
