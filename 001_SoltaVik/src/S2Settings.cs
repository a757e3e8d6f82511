/*
 * Holds one set of input and runtime options and saves them to an XML file next to the executing
 * assembly. The options cover which single input channel is active (serial, TCP/IP, UDP or named
 * pipes), serial-port and socket parameters, logging limits, delays, a camera cross-reference
 * string and proxy values. Construction assigns defaults through the property setters and then
 * calls GetSettings, so values from the file replace the defaults when the file loads. Some
 * setters normalise what they receive, and the four input-selection setters clear one another, so
 * the order of assignments in GetSettings matters. PutSettings writes the current values back as a
 * single-row table with its schema, and ToString renders them as one "Name: value" line each.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.IO.Ports;
using System.Data;
using SoltaVik;

namespace SoltaVik
{
    /// <summary>
    /// Each public property matches a column of the Stage2Settings settings row, and GetSettings,
    /// PutSettings and ToString copy between the two field by field. A new setting needs a property
    /// here plus a line in each of those three methods.
    /// </summary>
    public class S2Settings
    {
        /// <summary>
        /// Defaults are applied first so that any value the file lacks, or everything when reading
        /// fails, still leaves a usable configuration. They go through the setters, so the
        /// normalising rules apply to them too.
        /// </summary>
        public S2Settings()
        {
            //
            // Initialize S2Settings
            //
            InputUseSerial = true;
            InSerialPortParity = Parity.None;
            InSerialPortDataBits = 8;
            InSerialPortStopBits = StopBits.One;
            InSerialPortWriteTimeout = 500;

            InSerialPortName = "COMx";
            // Passes the allowed-rate check in the setter unchanged.
            InSerialPortBaudRate = 9600;
            InDtrEnable = false;
            InHandshake = System.IO.Ports.Handshake.None;
            InRtsEnable = false;

            // Setting the other selection flags to false does not clear InputUseSerial, because a
            // selection setter resets its siblings only on true; serial therefore stays the
            // default channel.
            InputUseTCPIP = false;
            // The TCP/IP and UDP defaults share the same address and port 3999, which causes no
            // clash because only one input flag can be true at a time.
            TCPIPInputAddress = "0.0.0.0";
            TCPIPInputPort = 3999;

            InputUseUDP = false;
            UDPInputAddress = "0.0.0.0";
            UDPInputPort = 3999;

            InputUseNamedPipes = false;

            EncryptedInput = false;

            Copyright = "Copyright 2011 SOLLETIX";

            DiagnosticMode = false;

            MaxLogSizeKB = 100;

            PostParserStartupDelaySeconds = 45;

            SerialOutputDelay = 0;

            SendCloudData = false;

            CameraXRef = "";

            UseProxy = false;
            ProxyIP = "203.0.113.10";
            ProxyPort = "8920";

            // Must stay last so the file overrides every default above; moved earlier, the
            // defaults would overwrite the loaded values. Every new instance therefore reads the
            // file from disk.
            GetSettings();

        }
        /// <summary>
        /// Only ever holds one of the standard rates listed in the setter, because any other value
        /// is replaced on assignment.
        /// </summary>
        private int _inSerialPortBaudRate;
        /// <summary>
        /// Description and Category are the attributes a PropertyGrid reads to label a property and
        /// group it under a heading; the properties below follow the same pattern.
        /// </summary>
        [Description("The baud rate at which communications will be attempted")]
        [Category("Serial Input")]
        public int InSerialPortBaudRate
        {
            get
            {
                return _inSerialPortBaudRate;
            }
            set
            {
                // The value is stored first and then checked, so the fallback below overwrites it
                // rather than rejecting it.
                _inSerialPortBaudRate = value;
                // Anything outside this list, e.g. 14400 or 0, becomes 9600, so a bad rate read
                // from the file silently yields 9600 instead of an error.
                if (
                    (_inSerialPortBaudRate != 110)
                    && (_inSerialPortBaudRate != 300)
                    && (_inSerialPortBaudRate != 1200)
                    && (_inSerialPortBaudRate != 2400)
                    && (_inSerialPortBaudRate != 4800)
                    && (_inSerialPortBaudRate != 9600)
                    && (_inSerialPortBaudRate != 19200)
                    && (_inSerialPortBaudRate != 38400)
                    && (_inSerialPortBaudRate != 57600)
                    && (_inSerialPortBaudRate != 115200)
                    && (_inSerialPortBaudRate != 230400)
                    && (_inSerialPortBaudRate != 460800)
                    && (_inSerialPortBaudRate != 921600)
                    )
                {
                    _inSerialPortBaudRate = 9600;        // Default value
                }
            }
        }

        private Parity _inSerialPortParity;
        [Description("The parity with which communications will be attempted")]
        [Category("Serial Input")]
        public Parity InSerialPortParity { get { return _inSerialPortParity; } set { _inSerialPortParity = value; } }

        private int _inSerialPortDataBits;
        [Description("The number of bits used to represent data")]
        [Category("Serial Input")]
        public int InSerialPortDataBits
        {
            get
            {
                return _inSerialPortDataBits;
            }
            set
            {
                // Only 5 through 8 are kept; a value such as 9 or 0 is replaced with 8.
                _inSerialPortDataBits = value;
                if (
                    (_inSerialPortDataBits != 5)
                    && (_inSerialPortDataBits != 6)
                    && (_inSerialPortDataBits != 7)
                    && (_inSerialPortDataBits != 8)
                    )
                {
                    _inSerialPortDataBits = 8;        // Default value
                }
            }
        }

        private StopBits _inSerialPortStopBits;
        [Description("The number of stop bits to be used")]
        [Category("Serial Input")]
        public StopBits InSerialPortStopBits { get { return _inSerialPortStopBits; } set { _inSerialPortStopBits = value; } }

        private int _inSerialPortWriteTimeout;
        [Description("The number of milliseconds before a write timout occurs")]
        [Category("Serial Input")]
        public int InSerialPortWriteTimeout
        {
            get
            {
                return _inSerialPortWriteTimeout;
            }
            set
            {
                _inSerialPortWriteTimeout = value;
                // Zero or negative timeouts become 500 ms; any positive value, however large, is
                // kept as given.
                if (_inSerialPortWriteTimeout <= 0) { _inSerialPortWriteTimeout = 500; } // Default value
            }
        }

        /// <summary>
        /// Stored as given with no check that the name matches an existing port.
        /// </summary>
        private string _inSerialPortName;
        [Description("The COM port to use with this route. Example: COM1")]
        [Category("Serial Input")]
        public string InSerialPortName { get { return _inSerialPortName; } set { _inSerialPortName = value; } }

        private bool _inDtrEnable;
        [Description("Whether to use the Data Terminal Ready protocol")]
        [Category("Serial Input")]
        public bool InDtrEnable { get { return _inDtrEnable; } set { _inDtrEnable = value; } }

        private System.IO.Ports.Handshake _inHandshake;
        [Description("The control protocol")]
        [Category("Serial Input")]
        public System.IO.Ports.Handshake InHandshake { get { return _inHandshake; } set { _inHandshake = value; } }

        private bool _inRtsEnable;
        [Description("Whether to use the Request To Send protocol")]
        [Category("Serial Input")]
        public bool InRtsEnable { get { return _inRtsEnable; } set { _inRtsEnable = value; } }

        /// <summary>
        /// The four Input Selection flags form a one-of-four choice. Setting any of them true
        /// clears the other three through their backing fields, so no sibling setter runs and
        /// nothing cascades. Setting one false leaves the others alone, which can leave all four
        /// false.
        /// </summary>
        private bool _inputUseUDP;
        [Description("If UDP input will be utilized")]
        [Category("Input Selection")]
        public bool InputUseUDP
        {
            get
            {
                return _inputUseUDP;
            }
            set
            {
                _inputUseUDP = value;
                // Example: with serial selected, InputUseUDP = true leaves only UDP set; a later
                // InputUseUDP = false does not bring serial back.
                if (_inputUseUDP)
                {
                    _inputUseSerial = false;
                    _inputUseNamedPipes = false;
                    _inputUseTCPIP = false;
                }
            }
        }

        private bool _inputUseTCPIP;
        [Description("If TCP/IP input will be utilized")]
        [Category("Input Selection")]
        public bool InputUseTCPIP
        {
            get
            {
                return _inputUseTCPIP;
            }
            set
            {
                _inputUseTCPIP = value;
                if (_inputUseTCPIP)
                {
                    _inputUseSerial = false;
                    _inputUseNamedPipes = false;
                    _inputUseUDP = false;
                }
            }
        }

        private bool _inputUseSerial;
        [Category("Input Selection")]
        [Description("If serial input will be utilized")]
        public bool InputUseSerial
        {
            get
            {
                return _inputUseSerial;
            }
            set
            {
                _inputUseSerial = value;
                if (_inputUseSerial)
                {
                    _inputUseTCPIP = false;
                    _inputUseNamedPipes = false;
                    _inputUseUDP = false;
                }
            }
        }

        private bool _inputUseNamedPipes;
        [Category("Input Selection")]
        [Description("If named pipes input will be utilized")]
        public bool InputUseNamedPipes
        {
            get
            {
                return _inputUseNamedPipes;
            }
            set
            {
                _inputUseNamedPipes = value;
                if (_inputUseNamedPipes)
                {
                    _inputUseTCPIP = false;
                    _inputUseSerial = false;
                    _inputUseUDP = false;
                }
            }
        }

        /// <summary>
        /// Kept as text; nothing here parses or validates the address before it is stored or saved.
        /// </summary>
        private string _tcpipInputAddress;
        [Description("TCP/IP address on which to accept input")]
        [Category("TCP/IP Input")]
        public string TCPIPInputAddress { get { return _tcpipInputAddress; } set { _tcpipInputAddress = value; } }

        private int _tcpipInputPort;
        [Description("TCP/IP Port on which to accept input")]
        [Category("TCP/IP Input")]
        public int TCPIPInputPort { get { return _tcpipInputPort; } set { _tcpipInputPort = value; } }

        private string _udpInputAddress;
        [Description("UDP address on which to accept input")]
        [Category("UDP Input")]
        public string UDPInputAddress { get { return _udpInputAddress; } set { _udpInputAddress = value; } }

        private int _udpInputPort;
        [Description("UDP Port on which to accept input")]
        [Category("UDP Input")]
        public int UDPInputPort { get { return _udpInputPort; } set { _udpInputPort = value; } }

        private bool _encryptedInput;
        [Description("Whether outgoing messages are encrypted")]
        [Category("Encryption")]
        public bool EncryptedInput { get { return _encryptedInput; } set { _encryptedInput = value; } }

        private string _copyright;
        [Description("Copyright")]
        [Category("Miscellaneous")]
        public string Copyright { get { return _copyright; } set { _copyright = value; } }

        private bool _diagnosticMode;
        [Description("Enable diagnostic mode")]
        [Category("Diagnostic Mode")]
        public bool DiagnosticMode { get { return _diagnosticMode; } set { _diagnosticMode = value; } }

        /// <summary>
        /// No range check is applied, so zero or negative sizes are stored and saved as given.
        /// </summary>
        private int _maxLogSizeKB;
        [Description("Maximum log file size in diagnostic mode")]
        [Category("Diagnostic Mode")]
        public int MaxLogSizeKB { get { return _maxLogSizeKB; } set { _maxLogSizeKB = value; } }

        private int _postParserStartupDelaySeconds;
        [Description("Delay in seconds before starting Post Parser after reboot in order to allow virtual serial port start-up")]
        [Category("Post Parser")]
        public int PostParserStartupDelaySeconds { get { return _postParserStartupDelaySeconds; } set { _postParserStartupDelaySeconds = value; } }

        /// <summary>
        /// Milliseconds, unchecked here; a negative value is stored as is.
        /// </summary>
        private int _serialOutputDelay;
        [Description("Delay in milliseconds after sending each message out the serial port.")]
        [Category("Serial Output Delay")]
        public int SerialOutputDelay { get { return _serialOutputDelay; } set { _serialOutputDelay = value; } }

        /// <summary>
        /// Stored as raw text; nothing in this class splits or validates the pairs, so a malformed
        /// string is saved unchanged.
        /// </summary>
        private string _cameraXRef;
        [Description("Pipe-separated, comma-delimmited key/value pairs of terminal,camera numbers. For example:  1,1|2,5|3,2|4,4")]
        [Category("Cameras")]
        public string CameraXRef { get { return _cameraXRef; } set { _cameraXRef = value; } }

        private bool _sendCloudData;
        [Description("Enable diagnostic mode")]
        [Category("Diagnostic Mode")]
        public bool SendCloudData { get { return _sendCloudData; } set { _sendCloudData = value; } }

        private bool _useProxy;
        [Description("Enable proxy mode")]
        [Category("Proxy")]
        public bool UseProxy { get { return _useProxy; } set { _useProxy = value; } }

        private string _proxyIP;
        [Description("Proxy IP")]
        [Category("Proxy")]
        public string ProxyIP { get { return _proxyIP; } set { _proxyIP = value; } }

        /// <summary>
        /// Kept as a string, unlike the integer TCP/IP and UDP ports, and saved without validation.
        /// </summary>
        private string _proxyPort;
        [Description("Proxy Port")]
        [Category("Proxy")]
        public string ProxyPort { get { return _proxyPort; } set { _proxyPort = value; } }

        /// <summary>
        /// Takes the contents of the Stage2Settings.xml file and puts them into some class-wide variables
        /// </summary>
        public void GetSettings()
        {
            // A fresh typed DataSet starts with no rows, so if ReadXml fails below, the loop sees
            // nothing and the current values remain.
            Stage2Settings s = new Stage2Settings();
            // Uses the folder of the executing assembly, not the working directory, so the file is
            // found wherever the process was started from.
            string entryAssemblyPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            try
            {
                s.ReadXml(entryAssemblyPath + @"\Stage2Settings.xml");
            }
            catch (Exception x)
            {
                // A missing or unreadable file is only written to the event log and not rethrown,
                // so callers get no signal that loading failed.
                Logger l = new Logger("none");
                l.EventLogIt("Stage 2 Settings GetSettings Error: " + x.Message, System.Diagnostics.EventLogEntryType.Error);
            }


            // Each row overwrites every property, so with several rows the last one wins and with
            // none nothing changes.
            foreach (Stage2Settings.SettingsRow r in s.Settings.Rows)
            {
                // Values pass through the setters, so baud rate, data bits and write timeout are
                // normalised again. The selection flags are applied in the order serial, TCP/IP,
                // UDP, named pipes, and the last true one wins. For example, a row with
                // InputUseSerial and InputUseUDP both true ends with only UDP selected, since
                // InputUseUDP = true clears serial.
                InputUseSerial = r.InputUseSerial;
                // Enum.Parse ignores case here, so "none" or "NONE" gives Parity.None. A name it
                // cannot match throws, and because this loop sits outside the try, the exception
                // leaves GetSettings, and the constructor, with only the properties assigned so
                // far.
                InSerialPortParity = (Parity)System.Enum.Parse(typeof(Parity), r.InSerialPortParity, true);
                InSerialPortDataBits = r.InSerialPortDataBits;
                InSerialPortStopBits = (StopBits)System.Enum.Parse(typeof(StopBits), r.InSerialPortStopBits, true);
                InSerialPortWriteTimeout = r.InSerialPortWriteTimeout;

                InSerialPortName = r.InSerialPortName;
                InSerialPortBaudRate = r.InSerialPortBaudRate;
                InDtrEnable = r.InDtrEnable;
                InHandshake = (System.IO.Ports.Handshake)System.Enum.Parse(typeof(System.IO.Ports.Handshake), r.InHandshake, true);
                InRtsEnable = r.InRtsEnable;

                InputUseTCPIP = r.InputUseTCPIP;
                TCPIPInputAddress = r.TCPIPInputAddress;
                TCPIPInputPort = r.TCPIPInputPort;

                InputUseUDP = r.InputUseUDP;
                UDPInputPort = r.UDPInputPort;
                UDPInputAddress = r.UDPInputAddress;

                InputUseNamedPipes = r.InputUseNamedPipes;
                EncryptedInput = r.EncryptedInput;
                Copyright = r.Copyright;
                DiagnosticMode = r.DiagnosticMode;
                MaxLogSizeKB = r.MaxLogSizeKB;
                PostParserStartupDelaySeconds = r.PostParserStartupDelaySeconds;
                SerialOutputDelay = r.SerialOutputDelay;
                SendCloudData = r.SendCloudData;
                CameraXRef = r.CameraXRef;
                UseProxy = r.UseProxy;
                ProxyIP = r.ProxyIP;
                ProxyPort = r.ProxyPort;
            }
        }

        /// <summary>
        /// Records the contents of the class-wide variables to the Stage2Settings.xml file.
        /// </summary>
        public void PutSettings()
        {
            // Builds a new table rather than editing a loaded one, so the written file always
            // holds exactly one settings row whatever it held before.
            Stage2Settings s = new Stage2Settings();
            Stage2Settings.SettingsRow r = s.Settings.NewSettingsRow();
            r.InputUseSerial = InputUseSerial;
            // Enums are stored by name through ToString, the same form Enum.Parse reads back in
            // GetSettings.
            r.InSerialPortParity = InSerialPortParity.ToString();
            r.InSerialPortDataBits = InSerialPortDataBits;
            r.InSerialPortStopBits = InSerialPortStopBits.ToString();
            r.InSerialPortWriteTimeout = InSerialPortWriteTimeout;
            r.InSerialPortName = InSerialPortName;
            r.InSerialPortBaudRate = InSerialPortBaudRate;
            r.InDtrEnable = InDtrEnable;
            r.InHandshake = InHandshake.ToString();
            r.InRtsEnable = InRtsEnable;
            r.InputUseTCPIP = InputUseTCPIP;
            r.TCPIPInputAddress = TCPIPInputAddress.ToString();
            r.TCPIPInputPort = TCPIPInputPort;
            r.InputUseUDP = InputUseUDP;
            r.UDPInputAddress = UDPInputAddress;
            r.UDPInputPort = UDPInputPort;
            r.EncryptedInput = EncryptedInput;
            r.Copyright = Copyright;
            r.InputUseNamedPipes = InputUseNamedPipes;
            r.DiagnosticMode = DiagnosticMode;
            r.MaxLogSizeKB = MaxLogSizeKB;
            r.PostParserStartupDelaySeconds = PostParserStartupDelaySeconds;
            r.SerialOutputDelay = SerialOutputDelay;
            r.SendCloudData = SendCloudData;
            r.CameraXRef = CameraXRef;
            r.UseProxy = UseProxy;
            r.ProxyIP = ProxyIP;
            r.ProxyPort = ProxyPort;
            // The row has to be added to the table before writing; a row created by NewSettingsRow
            // but never added is detached and is not written out.
            s.Settings.AddSettingsRow(r);

            // Same folder GetSettings reads from, so a save is what the next load sees.
            string entryAssemblyPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            try
            {
                // WriteSchema stores the table schema alongside the data and replaces any existing
                // file at that path.
                s.WriteXml(entryAssemblyPath + @"\Stage2Settings.xml", System.Data.XmlWriteMode.WriteSchema);
            }
            catch (Exception x)
            {
                // Write failures, e.g. a folder the process cannot write to, are logged and
                // swallowed. The caller is not told that the save failed, while the in-memory
                // values stay as set.
                Logger l = new Logger("none");
                l.EventLogIt("Stage 2 Settings PutSettings Error: " + x.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }


        /// <summary>
        /// Outputs settings as string.
        /// </summary>
        public override string ToString()
        {
            // Builds one "Name: value" entry per property, each followed by Environment.NewLine,
            // so the result ends with a line break.
            StringBuilder s = new StringBuilder();

            try
            {
                s.Append("InputUseSerial: " + InputUseSerial.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InSerialPortParity: " + InSerialPortParity.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InSerialPortDataBits: " + InSerialPortDataBits.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InSerialPortStopBits: " + InSerialPortStopBits.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InSerialPortWriteTimeout: " + InSerialPortWriteTimeout.ToString());
                s.Append(System.Environment.NewLine);
                // String properties are converted with ToString, so a null one such as an unset
                // name throws here. The catch below then returns the text built up to that point,
                // which makes the output end early rather than fail.
                s.Append("InSerialPortName: " + InSerialPortName.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InSerialPortBaudRate: " + InSerialPortBaudRate.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InDtrEnable: " + InDtrEnable.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InHandshake: " + InHandshake.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InRtsEnable: " + InRtsEnable.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InputUseTCPIP: " + InputUseTCPIP.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("TCPIPInputAddress: " + TCPIPInputAddress.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("TCPIPInputPort: " + TCPIPInputPort.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InputUseUDP: " + InputUseUDP.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("UDPInputAddress: " + UDPInputAddress.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("UDPInputPort: " + UDPInputPort.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("InputUseNamedPipes: " + InputUseNamedPipes.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("EncryptedInput: " + EncryptedInput.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("Copyright: " + Copyright.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("DiagnosticMode: " + DiagnosticMode.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("MaxLogSizeKB: " + MaxLogSizeKB.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("PostParserStartupDelaySeconds: " + PostParserStartupDelaySeconds.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("SerialOutputDelay: " + SerialOutputDelay.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("SendCloudData: " + SendCloudData.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("CameraXRef: " + CameraXRef.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("UseProxy: " + UseProxy.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("ProxyIP: " + ProxyIP.ToString());
                s.Append(System.Environment.NewLine);
                s.Append("ProxyPort: " + ProxyPort.ToString());
                s.Append(System.Environment.NewLine);

                return s.ToString();
            }
            catch (Exception)
            {
                // Returns whatever was appended before the exception, possibly an empty string if
                // the first line failed.
                return s.ToString();
            }
        }

    }
}
