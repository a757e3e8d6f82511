/*
 * Checks that messages reach the stored procedure of each enabled local database output and that
 * an unreachable database ahead of the others does not stop them. Each procedure call is recorded
 * as one JSON line in the shared SqlCalls file, and Calls reads only the lines added while its
 * action runs. Both tests change shared state: the configured database outputs and the singleton
 * queues. Each test restores or drains that state so later tests start clean.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using RestServer.Model.Enums;
using RestServer.Models.Entities.Server;
using RestServer.Services.Process;
using Xunit;

namespace Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Shared configuration object: the first test changes its database output list and must
        /// undo the change in finally.
        /// </summary>
        private readonly ConfigModel _config = TestEnvironment.Config;

        /// <summary>
        /// Runs action, waits until at least expected newline-terminated lines follow the earlier
        /// end of SqlCalls, and parses each non-empty line as a JObject; with expected 2, two
        /// recorded calls give two objects.
        /// </summary>
        private static JObject[] Calls(System.Action action, int expected)
        {
            // The length is taken before the action runs, so calls recorded by earlier tests are
            // skipped.
            long offset = TestEnvironment.Length(TestEnvironment.SqlCalls);
            action();
            string text = TestEnvironment.WaitForText(TestEnvironment.SqlCalls, offset, t => t.Count(c => c == '\n') >= expected);
            return text.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries).Select(JObject.Parse).ToArray();
        }

        [Fact]
        public void MessagesRunTheProcedureOfEveryEnabledDatabaseDespiteAnUnreachableOne()
        {
            var outputs = _config.Outputs.DBOutput.LocalDBOutputs;
            var unreachable = new LocalDBOutput
            {
                Enabled = true, Type = "POS", ProcedureName = "dbo.Unreachable",
                ConnectionString = "Server=127.0.0.1,9434;Database=Pos;User Id=sa;Password=test;Connect Timeout=2"
            };
            // Index 0 makes the unreachable database the first one tried for each message; its
            // two-second connect timeout keeps each failure short.
            outputs.Insert(0, unreachable);
            // Cleared so the SqlException count below covers only these two messages.
            TestEnvironment.Log.Logs.Clear();
            try
            {
                var calls = Calls(() =>
                {
                    var process = new DataProcess(_config);
                    process.ProcessData(new IXVEVO360DataModel { Data = "<first/>", Source = "http://127.0.0.1:9007" });
                    process.ProcessData(new IXVEVO360DataModel { Data = "<second/>", Source = "http://127.0.0.1:9007" });
                }, 2);

                // One error per message for the unreachable output, while the reachable output
                // still gets both calls.
                Assert.Equal(2, TestEnvironment.Log.Logs.Count(l => l.StartsWith("Error") && l.Contains("SqlException")));
                Assert.Equal(new[] { "dbo.InsertPosEvent", "dbo.InsertPosEvent" }, calls.Select(c => (string)c["procedure"]));
                // The whole parameter object is compared, so an extra or missing parameter also
                // fails the test.
                Assert.Equal(new JObject
                {
                    ["@CreatedBy"] = 1035712, ["@Data"] = "<first/>", ["@Source"] = "http://127.0.0.1:9007", ["@Type"] = "POS"
                }, calls[0]["parameters"]);
                Assert.Equal("<second/>", (string)calls[1]["parameters"]["@Data"]);
            }
            finally
            {
                // Removing the inserted output keeps the shared config as other tests expect it.
                outputs.Remove(unreachable);
            }
        }

        [Fact]
        public void MoreThanTwoHundredWaitingMessagesSendTheOldestToTheDatabase()
        {
            var queues = Queues.GetInstance();
            // Draining first makes the Rest queue start at zero, so the count check below is
            // exact.
            TestEnvironment.DrainQueues();
            var calls = Calls(() =>
            {
                // i runs from 0 to 200 inclusive, giving 201 messages; one over two hundred sends
                // the oldest, "waiting 0", and leaves 200 queued.
                for (int i = 0; i <= 200; i++)
                {
                    queues.Enqueue(new IXVEVO360DataModel { Data = "waiting " + i, Source = "test" }, QueueType.Rest);
                }
            }, 1);

            Assert.Equal(new[] { "waiting 0" }, calls.Select(c => (string)c["parameters"]["@Data"]));
            Assert.Equal(200, queues.GetCount(QueueType.Rest));
            // Drains the 200 waiting messages so they do not reach later tests.
            TestEnvironment.DrainQueues();
        }
    }
}
