/*
 * Writes a JSON or XML payload as receipt text to the serial ports configured for it. Run selects
 * the enabled port entries whose WorkstationNumber is empty or equals the payload's workstation
 * number, then opens each port in turn. For each port it converts the payload into lines with
 * JsonDataGetter or XMLDataGetter and splits them on '@'. It wraps each line to the configured
 * width with LineCutter and writes the pieces before closing the port. A parsing error leaves the
 * line list empty, but the port is still opened and closed.
 */
using Newtonsoft.Json.Linq;
using RestServer.Models.Entities.Server;
using RestServer.Senders.ActionStrategies;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using RestServer.Services.Logging;

namespace RestServer.Services.Senders.SerialPortSender
{
    public class SerialPortSender
    {
        private readonly ConfigModel _config;

        public SerialPortSender(ConfigModel config)
        {
            _config = config;
        }

        public void Run(string data)
        {
            data = data.Trim();
            var jsonDataGetter = new JsonDataGetter();
            var xmlDataGetter = new XMLDataGetter();
            // Only an XML payload is parsed up front, to read the workstation number; a JSON payload
            // has none and goes to the ports whose WorkstationNumber is empty.
            var xDocument = FileTypeStringExtensions.IsJson(data) ? null : XElement.Parse(data);

            var dataWorkstationNumber =
                ActionStrategy.GetValue(xDocument, ActionStrategy.WorkstationObjectNumberPath);

            // Enabled entries with an empty WorkstationNumber accept every payload; the others
            // accept only an exact, case-sensitive match on the workstation number.
            var serialPorts = _config.Outputs.SerialPortOutputList.SerialPortOutput
                .Where(z => z.Enabled && (string.IsNullOrEmpty(z.WorkstationNumber) || (z.WorkstationNumber.Equals(dataWorkstationNumber))))
                .Select(z => new SerialPort
                {
                    PortName = z.PortName,
                    BaudRate = z.BaudRate,
                    Parity = z.Parity,
                    DataBits = z.DataBits,
                    StopBits = z.StopBits,
                    Handshake = z.Handshake
                }).Distinct().ToList();

            foreach (var serialPort in serialPorts)
            {
                Logger.Trace($"Port:{serialPort.PortName}");

                Logger.Info("Configured the serial port.");

                string[] serialPortNames = SerialPort.GetPortNames();

                // When the configured name is not among the machine's ports, HandSetter supplies a
                // replacement name before Open.
                if (!serialPortNames.Contains(serialPort.PortName))
                {
                    Logger.Warn("The set port does not exist.");
                    serialPort.PortName = HandSetter.SetPortIfNotExists(serialPort, serialPortNames);
                }

                // The port is opened before the payload is converted, so it opens even when
                // nothing will be written. An exception from Open is not caught here and ends Run
                // for the remaining ports.
                serialPort.Open();
                Logger.Info("Opened serial port.");

                var dataFromDataGetterToSend = new List<string>();

                if (FileTypeStringExtensions.IsJson(data))
                {
                    try
                    {
                        // Query.json is read from the application's base directory on every port
                        // iteration. A missing or malformed file is logged and leaves the line
                        // list empty.
                        var jsonWithQuery = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Query.json")));
                        var jsonWithData = JObject.Parse(data);
                        dataFromDataGetterToSend = jsonDataGetter.GetDataFromJson(jsonWithData, jsonWithQuery);
                        Logger.Info("Get data from Json.");
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }
                }
                else
                {
                    try
                    {
                        var xmlData = XElement.Parse(data);
                        dataFromDataGetterToSend = xmlDataGetter.GetDataFromXML(xmlData);
                        Logger.Info("Get data from XML.");
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }
                }

                var customDataFromDataGetterToSend = new List<string>();

                // '@' separates receipt lines inside one converted string, so "A@B" becomes the
                // two lines "A" and "B".
                foreach (var each in dataFromDataGetterToSend)
                {
                    foreach (var receiptLine in each.Split('@'))
                    {
                        customDataFromDataGetterToSend.Add(receiptLine);
                    }
                }

                try
                {
                    foreach (var line in customDataFromDataGetterToSend)
                    {
                        LineCutter lineCutter = new LineCutter();

                        string overlayMaxLineLengthString = _config?.Outputs?.SerialPortOutputList?.TextOverlayMaxLineLength;
                        int overlayMaxLineLength = 0;
                        StringBuilder logMessageBuilder = new StringBuilder();

                        // A missing, non-numeric or zero TextOverlayMaxLineLength leaves 0, which
                        // the next line replaces with a default width of 45 characters.
                        int.TryParse(overlayMaxLineLengthString, out overlayMaxLineLength);

                        overlayMaxLineLength = overlayMaxLineLength == 0 ? 45 : overlayMaxLineLength;

                        foreach (string lineToTransfer in lineCutter.WrapMessage(line, overlayMaxLineLength))
                        {
                            serialPort.WriteLine(lineToTransfer);
                            logMessageBuilder.AppendLine(lineToTransfer);
                            // answer.txt in the working directory is overwritten for each wrapped
                            // line, so afterwards it holds only the last line written.
                            File.WriteAllText("./answer.txt", lineToTransfer);
                        }
                        Logger.Trace($"Message sent on serial port: {logMessageBuilder}");
                    }
                    Logger.Info("Sent data on serial port.");
                }
                catch (Exception e)
                {
                    // Reached when a write fails: the rest of this port's lines are skipped, and
                    // execution continues to Close below.
                    Logger.Warn(e.ToString());
                }

                serialPort.Close();
                Logger.Info("Closed serial port.");
            }
        }
    }
}
