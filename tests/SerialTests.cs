/*
 * Tests serial port output. SerialPortSender turns XML point-of-sale events into overlay text and
 * JSON transaction requests into query answers, wraps them into lines and writes them to a port.
 * Whatever the device receives is appended to the SerialOutput file, and Received reads only the
 * lines added during its action. SerialPortProcess drains the SerialPort queue and carries on
 * after a message that fails. The remaining tests call SerialPortOutputAction, LineCutter and
 * DataFormatConverter directly to pin down formatting of amounts, counts, names, wrapping and
 * query answers.
 */
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using RestServer.Model.Enums;
using RestServer.Models.Entities.Server;
using RestServer.Services.Process;
using RestServer.Services.Run;
using RestServer.Services.Senders.Abstract;
using RestServer.Services.Senders.SerialPortSender;
using Xunit;

namespace Tests
{
    public class SerialTests
    {
        /// <summary>
        /// Uses the shared config, whose first serial output has workstation "2"; one test clears
        /// that and restores it.
        /// </summary>
        private readonly SerialPortSender _sender = new SerialPortSender(TestEnvironment.Config);

        /// <summary>
        /// The lines the stand-in device received while action ran.
        /// </summary>
        private static string[] Received(System.Action action, int expectedLines)
        {
            // The file length is read before the action, so only bytes written by it are returned.
            long offset = TestEnvironment.Length(TestEnvironment.SerialOutput);
            action();
            string text = TestEnvironment.WaitForText(TestEnvironment.SerialOutput, offset, t => t.Count(c => c == '\n') >= expectedLines);
            return text.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Builds a minimal event for check number 7 with the given body and returns the formatted
        /// overlay text without wrapping or sending it.
        /// </summary>
        private static string Overlay(string eventName, string body) =>
            new SerialPortOutputAction().GetOutputActionsModel(eventName, XElement.Parse(
                $"<posEvent><eventHeader><eventName>{eventName}</eventName></eventHeader><eventBody><check><checkNumber>7</checkNumber></check>{body}</eventBody></posEvent>")).Message;

        [Fact]
        public void XmlEventsReachThePortAsWrappedOverlayLines()
        {
            var lines = Received(() =>
            {
                _sender.Run(TestEnvironment.Event("BeginCheck.xml"));
                _sender.Run(TestEnvironment.Event("Mi.xml"));
                _sender.Run(TestEnvironment.Event("FinalTender.xml"));
            }, 8);

            // Three events give eight lines because longer overlays are wrapped, so for example
            // "11.00" lands on a line of its own.
            Assert.Equal(new[]
            {
                "Begin Check 1234 1234", "2",
                "1234 $5.50 2 Cheese Burger", "11.00",
                "Final Tender", "Sub-total $11.00 1234", "Tax $0.88 1234", "Total $11.88 1234"
            }, lines);
        }

        [Fact]
        public void SerialWorkerGoesOnAfterAMessageThatFails()
        {
            var queues = Queues.GetInstance();
            TestEnvironment.DrainQueues();
            var lines = Received(() =>
            {
                // Truncated XML that cannot be parsed is queued first, to show the worker still
                // handles the valid event after it.
                queues.Enqueue(new IXVEVO360DataModel { Data = "<posEvent><eventHeader>" }, QueueType.SerialPort);
                queues.Enqueue(new IXVEVO360DataModel { Data = TestEnvironment.Event("BeginCheck.xml") }, QueueType.SerialPort);
                // The token is already cancelled, yet both queued messages are handled, which this
                // test depends on to finish without a running thread.
                new SerialPortProcess(queues, _sender).Start(new CancellationToken(true));
            }, 2);

            Assert.Equal(new[] { "Begin Check 1234 1234", "2" }, lines);
        }

        [Fact]
        public void EventOfAnotherWorkstationWritesNothing()
        {
            // Workstation 3 does not match the configured "2", so nothing is written and Received
            // returns no lines once its wait ends.
            string otherWorkstation = TestEnvironment.Event("BeginCheck.xml").Replace("<objectNumber>2</objectNumber></workstation>", "<objectNumber>3</objectNumber></workstation>");

            Assert.Empty(Received(() => _sender.Run(otherWorkstation), 1));
        }

        [Fact]
        public void JsonEventGivesTheQueryAnswersOnPortsWithoutWorkstation()
        {
            var port = TestEnvironment.Config.Outputs.SerialPortOutputList.SerialPortOutput[0];
            // An empty workstation lets the JSON request through. It is set back to "2" in finally
            // because the config is shared.
            port.WorkstationNumber = "";
            try
            {
                var lines = Received(() => _sender.Run(TestEnvironment.Event("TransactionsRequest.json")), 10);

                // Ten lines: comma-separated check numbers become one line each, and the item
                // lines that are too long wrap their price onto the next line.
                Assert.Equal(new[]
                {
                    "LocationNumber: 12", "CheckNo: 101", "CheckNo: 102",
                    "ItemName: Burger UnitPrice:", "5.00", "ItemName: Fries UnitPrice:", "2.50", "ItemName: Cola UnitPrice: 3.00",
                    "TotalDue: 9.50", "TotalDue: 3.00"
                }, lines);
            }
            finally
            {
                port.WorkstationNumber = "2";
            }
        }

        [Fact]
        public void AmountsAreSignedAndFormattedAndZeroTotalsLeftOff()
        {
            // A parenthesised price, (5.5), shows as $-5.50, and a zero total is left off. The
            // tender puts the minus sign before the dollar sign, as -$3.00.
            Assert.Equal(" 7 $-5.50 1 Fries ", Overlay("Mi",
                "<menuItem><name>Fries</name><count>1</count><total>0.00</total><price><itemPrice>(5.5)</itemPrice></price></menuItem>"));
            Assert.Equal("Discount 7 $2.00 Staff $-1.50 ", Overlay("Dsc", "<discount><count>2</count><name>Staff</name><total>-1.5</total></discount>"));
            Assert.Equal("Tender 7 Cash -$3.00 ", Overlay("Tmed", "<tenderMedia><name>Cash</name><total>(3.00)</total></tenderMedia>"));
        }

        [Fact]
        public void CountsComeFromTheDescriptionAndZeroCountsAddASpace()
        {
            // Count=1.5 in the description replaces the count of 2, and an item price of 1 is
            // shown as $1.00.
            Assert.Equal(" 7 $1.00 1.5 Wings 3.00 ", Overlay("Mi",
                "<menuItem><name>Wings</name><count>2</count><description>Count=1.5</description><total>3.00</total><price><itemPrice>1</itemPrice></price></menuItem>"));
            // A zero count prints 0 followed by extra spaces where the item data would be.
            Assert.Equal("Void 7 0   Soup 2.00 ", Overlay("MiVoid", "<menuItem><name>Soup</name><count>0</count><total>2.00</total></menuItem>"));
        }

        [Fact]
        public void NamesWithABraceShowOnlyTheCheckAndPrice()
        {
            // A name starting with a brace drops the count and name, leaving the check number and
            // price.
            Assert.Equal(" 7 $4.00 ", Overlay("Mi", "<menuItem><name>{Combo}</name><count>1</count><total>4.00</total><price><itemPrice>4</itemPrice></price></menuItem>"));
        }

        [Fact]
        public void UnknownEventsGiveTheirNameAlone()
        {
            // An unknown event name is split before each capital letter and printed alone.
            Assert.Equal("Table Moved ", Overlay("TableMoved", ""));
        }

        [Fact]
        public void LineCutterWrapsAtSpacesAndCutsLongWords()
        {
            var cutter = new LineCutter();
            // Leading and trailing spaces are dropped and words wrap at spaces within width 8. A
            // word longer than the width is cut into pieces of 4, and a blank string gives no
            // lines.
            Assert.Equal(new[] { "Cheese", "Burger" }, cutter.WrapMessage(" Cheese Burger ", 8));
            Assert.Equal(new[] { "abcd", "efgh", "ij" }, cutter.WrapMessage("abcdefghij", 4));
            Assert.Empty(cutter.WrapMessage("   ", 4));
        }

        [Fact]
        public void ConverterSplitsUnionsAndMultipleValues()
        {
            var converter = new DataFormatConverter();
            // Two names in the union pair up the flat answer values in order, one line per item;
            // an empty array comes back unchanged as "[]".
            Assert.Equal("ItemName: Burger UnitPrice: 5.00\nItemName: Fries UnitPrice: 2.50",
                converter.ConvertBigQuery("$..ItemDetails[*]['ItemName','UnitPrice']", "[\"Burger\",\"5.00\",\"Fries\",\"2.50\"]"));
            Assert.Equal("[]", converter.ConvertBigQuery("$..ItemDetails[*]['ItemName','UnitPrice']", "[]"));
            // A value list separated by commas becomes one line per value, each with the same
            // label.
            Assert.Equal(new[] { "CheckNo: 101", "CheckNo: 102", "LocationNumber: 12" },
                converter.ConvertDataToReceipt(new System.Collections.Generic.List<string> { "CheckNo: 101,102", "LocationNumber: 12" }));
        }
    }
}
