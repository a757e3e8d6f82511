/*
 * Tests RestSender against local HTTP endpoints. Send swaps the shared REST output list for the
 * outputs a test gives, sends one message, and polls the log for lines about sends, pattern
 * mismatches and exceptions. It restores the original list afterwards. The tests check that an
 * unreachable output logs an HttpRequestException and that a pattern mismatch is traced. They also
 * check that a disabled output is skipped, that a matching one posts the message unchanged to the
 * test server's Api queue, and that confirmation logs 200 as Info and 400 as Warn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RestServer.Model.Enums;
using RestServer.Models.Entities.Server;
using RestServer.Services.Process;
using RestServer.Services.Senders.RestSender;
using Xunit;

namespace Tests
{
    public class RestTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so StartServer is called before each one.
        /// </summary>
        public RestTests()
        {
            TestEnvironment.StartServer();
        }

        /// <summary>
        /// A null pattern gives an empty AcceptedPatterns list, which accepts every message.
        /// </summary>
        private static RestOutput Output(string name, int port, bool enabled = true, string pattern = null, bool confirm = false) => new RestOutput
        {
            Name = name, IP = "127.0.0.1", Port = port, Enabled = enabled, ReceiveConfirmationRequired = confirm,
            AcceptedPatterns = pattern == null ? new List<string>() : new List<string> { pattern }
        };

        /// <summary>
        /// Sends the message to the given outputs and waits until the log has expectedLogLines from
        /// RestSender.
        /// </summary>
        private static List<string> Send(string data, int expectedLogLines, params RestOutput[] outputs)
        {
            // configured is the live list inside the shared config, and saved is a copy restored
            // in finally so other tests see the original outputs.
            var configured = TestEnvironment.Config.Outputs.RestOutputList.RestOutputs;
            var saved = configured.ToList();
            configured.Clear();
            configured.AddRange(outputs);
            TestEnvironment.Log.Logs.Clear();
            try
            {
                new RestSender().Send(new IXVEVO360DataModel { Data = data });
                // Polls up to 50 times at 100 ms, about five seconds. It returns whatever was
                // logged even if fewer lines arrived, and the test's assertions then report the
                // shortfall.
                for (int i = 0; i < 50 && Logged().Count < expectedLogLines; i++) Thread.Sleep(100);
                return Logged();
            }
            finally
            {
                configured.Clear();
                configured.AddRange(saved);
            }
        }

        /// <summary>
        /// Copies the log before filtering, and keeps only the three kinds of line that Send
        /// counts.
        /// </summary>
        private static List<string> Logged() =>
            TestEnvironment.Log.Logs.ToList().Where(l => l.Contains("sent to") || l.Contains("didn't match") || l.Contains("Exception")).ToList();

        [Fact]
        public void MessageReachesTheMatchingEnabledServersOnly()
        {
            TestEnvironment.DrainQueues();
            // The added note has an escaped ampersand, a plus and a percent sign; the Api queue
            // check below shows the body arrives byte for byte.
            string xml = TestEnvironment.Event("BeginCheck.xml").Replace("</posEvent>", "<note>Fish &amp; Chips + 10%</note></posEvent>");

            // Three log lines are expected: Down's connection exception, Other's pattern mismatch
            // and Second's success. Off is disabled and logs nothing.
            var log = Send(xml, 3,
                Output("Down", 9434), Output("Other", TestEnvironment.ServerPort, pattern: "NoSale"),
                Output("Off", TestEnvironment.ServerPort, enabled: false), Output("Second", TestEnvironment.ServerPort, pattern: "^<posEvent"));

            Assert.Contains(log, l => l.StartsWith("Error System.Net.Http.HttpRequestException"));
            Assert.Contains("Trace Message didn't match accepted patterns for output: Other", log);
            Assert.Contains($"Info Message succesfully sent to http://127.0.0.1:{TestEnvironment.ServerPort}/", log);
            // Only Second posts to the test server, so the Api queue holds exactly one copy and
            // the next dequeue is null.
            Assert.Equal(xml, Queues.GetInstance().Dequeue(QueueType.Api).Data);
            Assert.Null(Queues.GetInstance().Dequeue(QueueType.Api));
            TestEnvironment.DrainQueues();
        }

        [Fact]
        public void ConfirmationChecksTheAnswersStatus()
        {
            var accepted = Send("<posEvent/>", 1, Output("Second", TestEnvironment.ServerPort, confirm: true));
            // An empty body is refused by the server with 400, which exercises the rejected branch
            // of confirmation.
            var rejected = Send("", 1, Output("Second", TestEnvironment.ServerPort, confirm: true));

            // The accepted post put a message on the server's queues, so they are drained before
            // asserting.
            TestEnvironment.DrainQueues();
            Assert.Equal($"Info HTTP request succesfully sent to http://127.0.0.1:{TestEnvironment.ServerPort}/ | Status: 200 OK", accepted.Single());
            Assert.StartsWith($"Warn HTTP request succesfully sent to http://127.0.0.1:{TestEnvironment.ServerPort}/, but has been rejected on server end | Status : 400", rejected.Single());
        }
    }
}
