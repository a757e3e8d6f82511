/*
 * Checks the cloud path from message to upload. Most tests send messages through
 * SendingOptionSetter.RunZalnoTo or the queue worker, then compare the comma-separated files that
 * appear in the bucket folder with expected fields, or read the log that TestEnvironment collects.
 * Uploaded takes a snapshot of the bucket's files before the action and returns only the new ones,
 * so the bucket need not be emptied, but uploads must finish within the action. Config, the log
 * list, the queues and AWS_ENDPOINT_URL_S3 are shared across tests, so tests clear the log before
 * reading it and put changed values back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using RestServer.Model.Enums;
using RestServer.Models.Entities.Server;
using RestServer.Models.Enums;
using RestServer.Senders.ZalnoTo;
using RestServer.Senders.ZalnoTo.Models.TransactionsRequests;
using RestServer.Services.Process;
using RestServer.Services.Run;
using RestServer.Services.Senders;
using RestServer.Services.Senders.Abstract;
using Xunit;
using ZalnoTo.Creators.JSON;

namespace Tests
{
    public class CloudTests
    {
        public CloudTests()
        {
            // Only the side effect of reading Config is wanted; the value is discarded.
            _ = TestEnvironment.Config;
        }

        /// <summary>
        /// The fields of each object uploaded while action ran, in upload order.
        /// </summary>
        private static List<string[]> Uploaded(Action action)
        {
            var before = new HashSet<string>(TestEnvironment.BucketObjects());
            action();
            // The new files keep the order BucketObjects lists them in, which the assertions treat
            // as upload order. Fields are found by a plain split on commas, so indexes count
            // commas.
            return TestEnvironment.BucketObjects().Where(f => !before.Contains(f)).Select(f => File.ReadAllText(f).Split(',')).ToList();
        }

        /// <summary>
        /// Systime is the local time of the upload on a 24-hour clock.
        /// </summary>
        private static void AssertSystimeIsNow(List<string[]> lines) =>
            Assert.All(lines, l => Assert.InRange(DateTime.ParseExact(l[3], "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                DateTime.Now.AddMinutes(-1), DateTime.Now));

        [Fact]
        public void XmlEventsAreUploadedAsOneActionLineEach()
        {
            var lines = Uploaded(() =>
            {
                foreach (var name in new[] { "BeginCheck.xml", "Mi.xml", "FinalTender.xml" })
                {
                    SendingOptionSetter.RunZalnoTo(TestEnvironment.Event(name), false);
                }
            });

            // Field 6 holds the action name, and the three events give exactly one line each, in
            // send order.
            Assert.Equal(new[] { "ADD_CHECK", "ADD_ITEM", "APPLY_PAYMENT" }, lines.Select(l => l[6]));
            Assert.All(lines, l =>
            {
                // Every line has 22 fields, and fields 2 and 8 to 11 carry the same values for all
                // three events.
                Assert.Equal(22, l.Length);
                Assert.Equal(new[] { "1234", "2", "5", "77", "Ann Lee" }, new[] { l[2], l[8], l[9], l[10], l[11] });
            });
            Assert.Equal(new[] { "2", "Cheese Burger", "2", "11.00" }, new[] { lines[1][5], lines[1][15], lines[1][18], lines[1][19] });
            Assert.Equal(new[] { "6", "Cash", "11.88" }, new[] { lines[2][5], lines[2][15], lines[2][19] });
            AssertSystimeIsNow(lines);
        }

        [Fact]
        public void JsonTransactionsUploadOneLinePerQueuedAction()
        {
            var lines = Uploaded(() => SendingOptionSetter.RunZalnoTo(TestEnvironment.Event("TransactionsRequest.json"), true));

            // One JSON request yields seventeen lines: a full check from ADD_CHECK to CLOSE_CHECK
            // (ten), then a reopened check starting at REOPEN_CHECK and ending in the same
            // SUBTOTAL, TAX_TOTAL, TOTAL, CLOSE_CHECK run (seven).
            Assert.Equal(new[]
            {
                "ADD_CHECK", "ADD_ITEM", "ADD_SIDE_ITEM", "VOID_ITEM", "APPLY_PAYMENT", "CHANGE_DUE", "SUBTOTAL", "TAX_TOTAL", "TOTAL", "CLOSE_CHECK",
                "REOPEN_CHECK", "ADD_ITEM", "APPLY_PAYMENT", "SUBTOTAL", "TAX_TOTAL", "TOTAL", "CLOSE_CHECK"
            }, lines.Select(l => l[6]));
            var changeDue = lines[5];
            Assert.Equal(new[] { "c-101", "101", "14", "7", "Ann Lee", "4", "10.00", "0.50" },
                new[] { changeDue[0], changeDue[2], changeDue[5], changeDue[10], changeDue[11], changeDue[14], changeDue[19], changeDue[20] });
            // lines[11] is the ADD_ITEM inside the reopened check; its field 4 is compared with a
            // fixed timestamp, while field 3 is checked against the clock.
            Assert.Equal(new[] { "Cola", "1", "2026-12-14 10:05:00" }, new[] { lines[11][15], lines[11][18], lines[11][4] });
            AssertSystimeIsNow(lines);
        }

        [Fact]
        public void MalformedMessagesUploadNothingAndAreLogged()
        {
            TestEnvironment.Log.Logs.Clear();
            var lines = Uploaded(() =>
            {
                // Both messages stop mid-document. IsJson gives false even for the JSON one,
                // because it ends in '{' rather than '}', so both go down the XML path and each
                // logs an XmlException, hence the count of two.
                foreach (var message in new[] { "{\"TransactionsRequest\": {", "<posEvent><eventHeader>" })
                {
                    SendingOptionSetter.RunZalnoTo(message, message.IsJson());
                }
            });

            Assert.Empty(lines);
            Assert.Equal(2, TestEnvironment.Log.Logs.Count(l => l.StartsWith("Error") && l.Contains("XmlException")));
        }

        [Fact]
        public void FailedUploadIsLoggedAsAnErrorNotAsSent()
        {
            string endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3");
            // Pointing the S3 client at a local address makes the upload fail. The old value is
            // put back in finally, and if it was null that removes the variable again.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:9434");
            TestEnvironment.Log.Logs.Clear();
            try
            {
                SendingOptionSetter.RunZalnoTo(TestEnvironment.Event("BeginCheck.xml"), false);
            }
            finally
            {
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", endpoint);
            }

            Assert.Contains(TestEnvironment.Log.Logs, l => l.StartsWith("Error"));
            Assert.DoesNotContain(TestEnvironment.Log.Logs, l => l.Contains("has been sent to cloud"));
        }

        [Fact]
        public void CloudWorkerGoesOnAfterAMessageThatFails()
        {
            var queues = Queues.GetInstance();
            // The queues are a shared singleton, so they are drained first to keep messages from
            // earlier tests out of this worker run.
            TestEnvironment.DrainQueues();
            var lines = Uploaded(() =>
            {
                // This JSON has a shape the sender does not handle and fails; the XML event queued
                // after it must still be uploaded.
                queues.Enqueue(new IXVEVO360DataModel { Data = "{\"Unknown\":{}}" }, QueueType.Cloud);
                queues.Enqueue(new IXVEVO360DataModel { Data = TestEnvironment.Event("BeginCheck.xml") }, QueueType.Cloud);
                // The token is already cancelled when Start is called, yet the test expects the
                // queued BeginCheck to be uploaded, so Start must work through what is queued
                // before it returns.
                new CloudProcess(queues).Start(new CancellationToken(true));
            });

            Assert.Equal(new[] { "ADD_CHECK" }, lines.Select(l => l[6]));
        }

        [Fact]
        public void ActionsQueueFollowsEveryBranchOfTheChecks()
        {
            ItemDetail Item(string isVoid, string isErrorCorrect, int qty = 1, params ItemDetail[] sides) =>
                new ItemDetail { IsVoid = isVoid, IsErrorCorrect = isErrorCorrect, Qty = qty, AssocItem = sides };
            var side = Item("0", "0");
            var request = new MainTransactionsRequestModel
            {
                TransactionsRequest = new TransactionsRequest
                {
                    CheckDetails = new[]
                    {
                        new CheckDetail
                        {
                            // In the first check, each item's actions in the expected list end in
                            // Disc_Item. The items are one kept, one voided and one
                            // error-corrected, plus one with blank flags and quantity -1, giving
                            // Add_Item, Void_Item, Cancel_Item and Refund_Item. The side of the
                            // first two follows as Add_Side_Item or Remove_Side_Item.
                            ReopenedFromCheckId = "", Discount = 1.5f,
                            ItemDetails = new[] { Item("0", "0", 1, side), Item("1", "0", 1, side), Item("0", "1"), Item("", "", -1) },
                            DiscountDetails = new[] { new DiscountDetail() },
                            TenderDetails = new[] { new TenderDetail { TenderName = "Cash" }, new TenderDetail { TenderName = "Change Due" } }
                        },
                        new CheckDetail { ReopenedFromCheckId = "c-1" }
                    }
                }
            };

            var queue = new ActionsQueueCreator().CreateSOLLETIXActionsQueue(request).ToList();

            var ending = new[] { SOLLETIXActions.Subtotal, SOLLETIXActions.Tax_Total, SOLLETIXActions.Total, SOLLETIXActions.Close_Check };
            Assert.Equal(new[]
            {
                SOLLETIXActions.Add_Check,
                SOLLETIXActions.Add_Item, SOLLETIXActions.Add_Side_Item, SOLLETIXActions.Disc_Item,
                SOLLETIXActions.Void_Item, SOLLETIXActions.Remove_Side_Item, SOLLETIXActions.Disc_Item,
                SOLLETIXActions.Cancel_Item, SOLLETIXActions.Disc_Item,
                SOLLETIXActions.Refund_Item, SOLLETIXActions.Disc_Item,
                SOLLETIXActions.Disc_Order, SOLLETIXActions.Apply_Payment, SOLLETIXActions.Change_Due
            }.Concat(ending).Concat(new[] { SOLLETIXActions.Reopen_Check }).Concat(ending), queue.Select(a => a.Item1));
            // Item2 is the check index: the 14 listed actions plus the four-step ending make 18
            // entries for check 0, and Reopen_Check with its ending makes 5 for check 1.
            Assert.Equal(Enumerable.Repeat(0, 18).Concat(Enumerable.Repeat(1, 5)), queue.Select(a => a.Item2));
        }

        [Fact]
        public void StrategyLookupFallsBackForUnknownActionsAndUnassignedTerminals()
        {
            var factory = new ActionStrategyFactory();
            // Void_Item has no strategy and gives null, while Void_Discount maps to its own
            // strategy.
            Assert.Null(factory.GetActionStrategy("Void_Item"));
            Assert.IsType<RestServer.Senders.ActionStrategies.VoidDiscountStrategy>(factory.GetActionStrategy("Void_Discount"));

            var mi = XElement.Parse(TestEnvironment.Event("Mi.xml"));
            // For the Mi event, action MiVoid gives the text Empty_Action, and TableMoved gives an
            // empty message.
            Assert.Equal("Empty_Action", new SolvoTroOutputAction().GetOutputActionsModel("MiVoid", mi).Message);
            Assert.Equal("", new SolvoTroOutputAction().GetOutputActionsModel("TableMoved", mi).Message);

            var outputs = TestEnvironment.Config.Outputs;
            outputs.DefaultCameraNumber = "9";
            mi.Element("eventHeader").Element("workstation").Element("objectNumber").Value = "4";
            try
            {
                // With the workstation objectNumber set to 4 and DefaultCameraNumber set to 9,
                // field 9 of the action line must be 9, so that workstation falls back to the
                // default camera; finally resets the default to null for the other tests.
                Assert.Equal("9", new SolvoTroOutputAction().GetOutputActionsModel("Mi", mi).Message.Split(',')[9]);
            }
            finally
            {
                outputs.DefaultCameraNumber = null;
            }
        }
    }
}
