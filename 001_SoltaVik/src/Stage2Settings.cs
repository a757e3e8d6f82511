/*
 * Defines a DataSet with one table named Settings. The table's columns are built in code from
 * three name lists, typed bool, int and string, and a row class gives one typed property per
 * column. The constructor creates the table, adds the columns and attaches the table to the set,
 * so Settings exists only after construction. New rows come from NewSettingsRow and enter the
 * table through AddSettingsRow. DataTable calls NewRowFromBuilder for each row it creates, which
 * is what makes every row a SettingsRow.
 */
using System;
using System.Data;

namespace SoltaVik
{
    /// <summary>
    /// Typed DataSet behind Stage2Settings.xml: one Settings table whose columns are the settings
    /// that S2Settings reads and writes.
    /// </summary>
    public class Stage2Settings : DataSet
    {
        /// <summary>
        /// A column's type comes from the list that holds its name, and each name must equal the
        /// string key its SettingsRow property uses; a name missing from these lists makes that
        /// property throw ArgumentException, since the column does not exist.
        /// </summary>
        private static readonly string[] BoolColumns =
        {
            "InputUseSerial", "InDtrEnable", "InRtsEnable", "InputUseTCPIP", "InputUseUDP", "InputUseNamedPipes",
            "EncryptedInput", "DiagnosticMode", "SendCloudData", "UseProxy"
        };

        private static readonly string[] IntColumns =
        {
            "InSerialPortDataBits", "InSerialPortWriteTimeout", "InSerialPortBaudRate", "TCPIPInputPort", "UDPInputPort",
            "MaxLogSizeKB", "PostParserStartupDelaySeconds", "SerialOutputDelay"
        };

        private static readonly string[] StringColumns =
        {
            "InSerialPortParity", "InSerialPortStopBits", "InSerialPortName", "InHandshake", "TCPIPInputAddress",
            "UDPInputAddress", "Copyright", "CameraXRef", "ProxyIP", "ProxyPort"
        };

        public Stage2Settings()
        {
            // DataSetName becomes the root element name when the set is written to XML, and the
            // table name Settings names each row element under it.
            DataSetName = "Stage2Settings";
            // Columns are added before the table joins the set, in the bool, int, string order of
            // the lists; that order fixes the column ordinals and the order of elements within
            // each written row.
            Settings = new SettingsDataTable();
            foreach (var name in BoolColumns) Settings.Columns.Add(name, typeof(bool));
            foreach (var name in IntColumns) Settings.Columns.Add(name, typeof(int));
            foreach (var name in StringColumns) Settings.Columns.Add(name, typeof(string));
            Tables.Add(Settings);
        }

        public SettingsDataTable Settings { get; private set; }

        public class SettingsDataTable : DataTable
        {
            public SettingsDataTable() : base("Settings")
            {
            }

            public SettingsRow NewSettingsRow()
            {
                // The cast holds because NewRowFromBuilder returns a SettingsRow for every row
                // this table creates.
                return (SettingsRow)NewRow();
            }

            /// <summary>
            /// A row from NewSettingsRow stays detached until it is added here, so setting its
            /// properties before this call leaves the table unchanged.
            /// </summary>
            public void AddSettingsRow(SettingsRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// DataTable uses GetRowType when it builds typed row arrays, for example the result of
            /// Select, so those arrays hold SettingsRow.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(SettingsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SettingsRow(builder);
            }
        }

        public class SettingsRow : DataRow
        {
            internal SettingsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Each getter casts the stored object directly. Every column of a new row holds
            /// DBNull, since none has a default, and reading a column that still holds DBNull
            /// throws InvalidCastException, so set every value before reading it.
            /// </summary>
            public bool InputUseSerial { get { return (bool)this["InputUseSerial"]; } set { this["InputUseSerial"] = value; } }
            public bool InDtrEnable { get { return (bool)this["InDtrEnable"]; } set { this["InDtrEnable"] = value; } }
            public bool InRtsEnable { get { return (bool)this["InRtsEnable"]; } set { this["InRtsEnable"] = value; } }
            public bool InputUseTCPIP { get { return (bool)this["InputUseTCPIP"]; } set { this["InputUseTCPIP"] = value; } }
            public bool InputUseUDP { get { return (bool)this["InputUseUDP"]; } set { this["InputUseUDP"] = value; } }
            public bool InputUseNamedPipes { get { return (bool)this["InputUseNamedPipes"]; } set { this["InputUseNamedPipes"] = value; } }
            public bool EncryptedInput { get { return (bool)this["EncryptedInput"]; } set { this["EncryptedInput"] = value; } }
            public bool DiagnosticMode { get { return (bool)this["DiagnosticMode"]; } set { this["DiagnosticMode"] = value; } }
            public bool SendCloudData { get { return (bool)this["SendCloudData"]; } set { this["SendCloudData"] = value; } }
            public bool UseProxy { get { return (bool)this["UseProxy"]; } set { this["UseProxy"] = value; } }

            public int InSerialPortDataBits { get { return (int)this["InSerialPortDataBits"]; } set { this["InSerialPortDataBits"] = value; } }
            public int InSerialPortWriteTimeout { get { return (int)this["InSerialPortWriteTimeout"]; } set { this["InSerialPortWriteTimeout"] = value; } }
            public int InSerialPortBaudRate { get { return (int)this["InSerialPortBaudRate"]; } set { this["InSerialPortBaudRate"] = value; } }
            public int TCPIPInputPort { get { return (int)this["TCPIPInputPort"]; } set { this["TCPIPInputPort"] = value; } }
            public int UDPInputPort { get { return (int)this["UDPInputPort"]; } set { this["UDPInputPort"] = value; } }
            public int MaxLogSizeKB { get { return (int)this["MaxLogSizeKB"]; } set { this["MaxLogSizeKB"] = value; } }
            public int PostParserStartupDelaySeconds { get { return (int)this["PostParserStartupDelaySeconds"]; } set { this["PostParserStartupDelaySeconds"] = value; } }
            public int SerialOutputDelay { get { return (int)this["SerialOutputDelay"]; } set { this["SerialOutputDelay"] = value; } }

            /// <summary>
            /// String getters throw the same way on DBNull instead of giving null, because the cast
            /// from DBNull to string is not allowed.
            /// </summary>
            public string InSerialPortParity { get { return (string)this["InSerialPortParity"]; } set { this["InSerialPortParity"] = value; } }
            public string InSerialPortStopBits { get { return (string)this["InSerialPortStopBits"]; } set { this["InSerialPortStopBits"] = value; } }
            public string InSerialPortName { get { return (string)this["InSerialPortName"]; } set { this["InSerialPortName"] = value; } }
            public string InHandshake { get { return (string)this["InHandshake"]; } set { this["InHandshake"] = value; } }
            public string TCPIPInputAddress { get { return (string)this["TCPIPInputAddress"]; } set { this["TCPIPInputAddress"] = value; } }
            public string UDPInputAddress { get { return (string)this["UDPInputAddress"]; } set { this["UDPInputAddress"] = value; } }
            public string Copyright { get { return (string)this["Copyright"]; } set { this["Copyright"] = value; } }
            public string CameraXRef { get { return (string)this["CameraXRef"]; } set { this["CameraXRef"] = value; } }
            public string ProxyIP { get { return (string)this["ProxyIP"]; } set { this["ProxyIP"] = value; } }
            public string ProxyPort { get { return (string)this["ProxyPort"]; } set { this["ProxyPort"] = value; } }
        }
    }
}
