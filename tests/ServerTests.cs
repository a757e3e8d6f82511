/*
 * Tests the HTTP server started by TestEnvironment: the root redirect to the Swagger page, the
 * Swagger document, and SaveData posts. A post is queued once on each output queue with its source
 * address and port, and an empty post is refused. Starting Server on two ports must start the Rest
 * output worker only once. The last two tests cover OutputPatternChecker, where an empty pattern
 * list accepts everything, and the IsJson string extension.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using RestServer.Model.Enums;
using RestServer.Models.Entities.Server;
using RestServer.Models.Enums;
using RestServer.Services.Process;
using RestServer.Services.Run;
using RestServer.Services.Senders;
using Xunit;

namespace Tests
{
    public class ServerTests
    {
        /// <summary>
        /// The four queues filled by SaveData under the test configuration.
        /// </summary>
        private static readonly QueueType[] AllQueues = { QueueType.Api, QueueType.SerialPort, QueueType.Cloud, QueueType.Rest };
        /// <summary>
        /// Redirects are not followed, so the test can see the 301 status and its Location header
        /// itself.
        /// </summary>
        private readonly HttpClient _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
        {
            BaseAddress = new System.Uri($"http://127.0.0.1:{TestEnvironment.ServerPort}/")
        };

        public ServerTests()
        {
            TestEnvironment.StartServer();
        }

        /// <summary>
        /// The leading "=" makes the form body one value with no name, which Web API binds as the
        /// posted string; the data itself is not URL-encoded.
        /// </summary>
        private HttpResponseMessage Post(string data) =>
            _client.PostAsync("api/data/savedata", new StringContent("=" + data, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

        [Fact]
        public void RootRedirectsToThePageListingTheOperations()
        {
            var root = _client.GetAsync("").Result;
            Assert.Equal(HttpStatusCode.MovedPermanently, root.StatusCode);
            Assert.Equal($"http://127.0.0.1:{TestEnvironment.ServerPort}/swagger", root.Headers.Location.ToString());

            string page = _client.GetStringAsync("swagger").Result;
            Assert.Contains("/api/Data/SaveData", page);
        }

        [Fact]
        public void SwaggerDocumentDescribesSaveDataWithItsSummary()
        {
            var document = JObject.Parse(_client.GetStringAsync("swagger/docs/v1").Result);

            Assert.Equal("2.0", (string)document["swagger"]);
            var operation = document["paths"]["/api/Data/SaveData"]["post"];
            Assert.StartsWith("Receives one point-of-sale message", (string)operation["summary"]);
            Assert.Equal("body", (string)operation["parameters"][0]["in"]);
        }

        [Fact]
        public void PostedDataIsQueuedOnceForEachEnabledOutput()
        {
            TestEnvironment.DrainQueues();
            string xml = TestEnvironment.Event("BeginCheck.xml");

            Assert.Equal(HttpStatusCode.OK, Post(xml).StatusCode);

            // Each queue must hold exactly one copy, with the server's address as Source and its
            // port as ActualPort.
            foreach (var type in AllQueues)
            {
                var queued = Queues.GetInstance().Dequeue(type);
                Assert.Equal(xml, queued.Data);
                Assert.Equal($"http://127.0.0.1:{TestEnvironment.ServerPort}", queued.Source);
                Assert.Equal(TestEnvironment.ServerPort, queued.ActualPort);
                Assert.Null(Queues.GetInstance().Dequeue(type));
            }
        }

        [Fact]
        public void TwoWorkingPortsStartTheOutputWorkersOnce()
        {
            // Two enabled ports, and the Rest output list is enabled but empty, so no message can
            // be sent.
            var ports = new List<Ports> { new Ports { Port = 9209, Enabled = true }, new Ports { Port = 9210, Enabled = true } };
            var outputs = new Outputs { RestOutputList = new ListOfRestOutput { Enabled = true, RestOutputs = new List<RestOutput>() } };
            TestEnvironment.Log.Logs.Clear();
            try
            {
                // The token source is never cancelled; the workers are ended by
                // CloseListeners.Stop in finally.
                new Server(new ConfigModel { Input = new Input { Host = "127.0.0.1", PortList = ports, ReconnectOption = false }, Outputs = outputs }).Start(new CancellationTokenSource());
                var log = TestEnvironment.Log.Logs.ToList();

                Assert.Contains("Info Conected: http://127.0.0.1:9210", log);
                // Both ports are expected to connect, yet the Rest worker start is logged exactly
                // once.
                Assert.Equal(1, log.Count(l => l == "Trace Rest Thread Start"));
            }
            finally
            {
                // Ends the worker; no other test runs one in this process.
                CloseListeners.Stop();
            }
        }

        [Fact]
        public void EmptyPostIsRefusedAndQueuesNothing()
        {
            TestEnvironment.DrainQueues();

            Assert.Equal(HttpStatusCode.BadRequest, Post("").StatusCode);
            // Every queue stays empty after the refused post.
            Assert.All(AllQueues, type => Assert.Equal(0, Queues.GetInstance().GetCount(type)));
        }

        [Fact]
        public void PatternsAcceptAllWhenEmptyOtherwiseAnyMatch()
        {
            var checker = new OutputPatternChecker();
            var message = new IXVEVO360DataModel { Data = "<posEvent><eventName>Mi</eventName></posEvent>" };
            var cloud = TestEnvironment.Config.Outputs.CloudOutput;

            // The cloud output starts with no patterns, so the message is accepted.
            Assert.True(checker.CheckPattern(message, OutputType.SolvoTro));
            cloud.AcceptedPatterns = new List<string> { "NoSale", "<eventName>Mi<" };
            // One matching pattern among several is enough.
            Assert.True(checker.CheckPattern(message, OutputType.SolvoTro));
            cloud.AcceptedPatterns = new List<string> { "^\\{" };
            // The anchored pattern needs a leading brace and fails on XML, while the Database
            // output ignores cloud patterns. The list is reset afterwards because the config is
            // shared.
            Assert.False(checker.CheckPattern(message, OutputType.SolvoTro));
            Assert.True(checker.CheckPattern(message, OutputType.Database));
            cloud.AcceptedPatterns = new List<string>();

            Assert.False(checker.CheckRestPattern(message, new RestOutput { AcceptedPatterns = new List<string> { "Dsc" } }));
            // A RestOutput with no patterns set accepts the message.
            Assert.True(checker.CheckRestPattern(message, new RestOutput()));
        }

        [Fact]
        public void IsJsonOnlyForJsonObjectsAndArrays()
        {
            // Surrounding whitespace is allowed, while truncated or invalid JSON and XML give
            // false.
            Assert.True(" {\"TransactionsRequest\":{}} ".IsJson());
            Assert.True("[1,2]".IsJson());
            Assert.False("<posEvent/>".IsJson());
            Assert.False("{\"TransactionsRequest\":".IsJson());
            Assert.False("{not json}".IsJson());
        }
    }
}
