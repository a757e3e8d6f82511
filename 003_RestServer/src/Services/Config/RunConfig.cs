/*
 * Lazily builds the one shared ConfigModel: fills in built-in defaults, writes them to Config.json
 * beside the executable when no such file exists, then replaces them with the file's contents. All
 * of this runs once, under a lock, on the first GetConfig call; later calls return the same
 * object. If reading or parsing fails, the error is logged and the defaults stay as the shared
 * config.
 */
using Newtonsoft.Json;
using RestServer.Models.Entities.Server;
using RestServer.Services.Logging;
using RestServer.Services.Process;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
namespace RestServer.Services.Config
{
    public class RunConfig
    {
        /// <summary>
        /// Null until the first GetConfig call; from then on it is the object every call returns.
        /// </summary>
        private static ConfigModel Instance;
        private static readonly object padlock = new object();
        public static ConfigModel GetConfig()
        {
            lock (padlock)
            {
                // Instance is assigned before Init and DeserializeConfig because both read and
                // write it; DeserializeConfig may replace it with the object parsed from the file.
                if (Instance != null) return Instance;
                Instance = new ConfigModel();
                Init();
                DeserializeConfig();
                return Instance;
            }
        }

        /// <summary>
        /// Default values for config file
        /// </summary>
        private static void Init()
        {
            // Host comes from GetLocalIP.GetIP, which throws when no up adapter with a gateway has
            // an IPv4 address; nothing here catches that, so it leaves GetConfig.
            Instance.Initialized = true;
            Instance.Input = new Input
            {
                Host = GetLocalIP.GetIP(),
                PortList = new List<Ports>
                {
                    new Ports {Port = 9007, Enabled = false},
                    new Ports {Port = 9008, Enabled = false},
                }
            };

            // These defaults are what a newly written Config.json contains, so such a file enables
            // no output group. DBOutput is not set here and stays null, both in the defaults and
            // in that file.
            Instance.Outputs = new Outputs()
            {
                MaxQueueLength = 100,
                DefaultParserClass = "CopyInputString",
                SerialPortOutputList = new ListOfSerialPortOutput()
                {
                    Name = "SerialPortOutput",
                    Enabled = false,
                    AcceptedPatterns = new List<string>(),
                    TextOverlayMaxLineLength = "45",
                    SerialPortOutput = new List<SerialPortOutput>
                    {
                        new SerialPortOutput
                        {
                            //SerialPortOutputList
                            Name = "Port8",
                            ParserClass = "TextOverlayString",
                            Enabled = false,
                            PortName = "COM7",
                            BaudRate = 9600,
                            Parity = Parity.None,
                            DataBits = 8,
                            StopBits = StopBits.One,
                            Handshake = Handshake.None,
                            WorkstationNumber = "1"

                        },
                        new SerialPortOutput
                        {
                            //SerialPortOutputList 2
                            Name = "Port8",
                            ParserClass = "TextOverlayString",
                            Enabled = false,
                            PortName = "COM9",
                            BaudRate = 9600,
                            Parity = Parity.None,
                            DataBits = 8,
                            StopBits = StopBits.One,
                            Handshake = Handshake.None,
                            WorkstationNumber = "1"

                        }
                    }
                },
                CloudOutput = new CloudOutput()
                {
                    Name = "SOLLETIXProduction",
                    ParserClass = "CommaDelimitedString",
                    AcceptedPatterns = new List<string>(),
                    Enabled = false,
                    CamerasAssignments = new List<CameraAssignment>
                    {
                        new CameraAssignment
                        {
                            TerminalNumber = "1",
                            CameraNumber = "1"
                        },
                        new CameraAssignment
                        {
                            TerminalNumber = "2",
                            CameraNumber = "2"
                        }
                    }
                },
                RestOutputList = new ListOfRestOutput()
                {
                    Name = "RestOutput",
                    Enabled = false,
                    RestOutputs = new List<RestOutput>
                    {
                        new RestOutput()
                        {
                            Name = "Rest1",
                            IP = "127.0.0.1",
                            Port = 8080,
                            ParserClass = "CopyInput",
                            ReceiveConfirmationRequired = false,
                            AcceptedPatterns = new List<string>(),
                            Enabled = false
                        }                        
                    }
                }
            };
        }

        /// <summary>
        /// On success the parsed file becomes the shared instance; any exception, from a missing or
        /// locked file to malformed JSON or a missing Input section, is logged and leaves the Init
        /// defaults in place.
        /// </summary>
        private static void DeserializeConfig()
        {
            
                try
                {
                    // Runs first so the file read below exists; on first start the defaults just
                    // built are written out and then read straight back.
                    IsConfigExists();

                    var configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.json");
                    Logger.Info($"Configuration file path: {configPath}");
                    var configJson = File.ReadAllText(configPath);

                    Logger.Info("Read configuration from file.");
                    // Json.NET builds a fresh ConfigModel, so members absent from the file get the
                    // property initializer values (ProcessId, ReconnectOption true,
                    // TimeToReconnect 60), not the Init defaults.
                    var configFromFile = JsonConvert.DeserializeObject<ConfigModel>(configJson);
                    Logger.Info("Deserialized config file.");
                    // Set whatever the file says.
                    configFromFile.Initialized = true;

                    // A null or absent Host falls back to the address detected in Init, or to
                    // loopback if that is missing. Input itself must be present in the file, or
                    // this line throws and the catch below keeps the defaults.
                    if (configFromFile.Input.Host == null)
                        configFromFile.Input.Host = Instance?.Input?.Host ?? "127.0.0.1";
                    Instance = configFromFile;

                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
        }

        /// <summary>
        /// Builds its own path with a backslash separator and, when the file is absent, writes the
        /// current Instance, which at this point holds the Init defaults.
        /// </summary>
        private static void IsConfigExists()
        {
            Logger.Trace("Checking if config file exists");
            if (!File.Exists($@"{AppDomain.CurrentDomain.BaseDirectory}\Config.json"))
            {
                Logger.Trace("Config file not found, creating new one");
                // Default SerializeObject settings write null members such as DBOutput as JSON
                // nulls and enums as numbers.
                File.WriteAllText($@"{AppDomain.CurrentDomain.BaseDirectory}\Config.json", JsonConvert.SerializeObject(Instance));
            }
            else
                Logger.Info("Found existing config file.");
        }

    }
}
