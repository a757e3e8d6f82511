/*
 * Tests S2Settings, which writes its values to Stage2Settings.xml beside its assembly and reads
 * them back when constructed. Loading goes through the property setters. Those setters put
 * out-of-range serial values back to their defaults and keep at most one input flag true. A
 * missing file keeps the defaults and writes an entry to the event log, while an unknown enum name
 * makes the constructor throw ArgumentException. The file is shared, so each test deletes or
 * rewrites it before constructing settings.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using SoltaVik;
using Xunit;

namespace Tests
{
    public class S2SettingsTests
    {
        /// <summary>
        /// One path shared by every test, so tests cannot rely on what an earlier test left in the
        /// file.
        /// </summary>
        private static readonly string File = Path.Combine(Path.GetDirectoryName(typeof(S2Settings).Assembly.Location), "Stage2Settings.xml");

        /// <summary>
        /// Saves the defaults, then replaces one element's text in the saved file.
        /// </summary>
        private static void SaveDefaultsWith(params (string name, string value)[] changes)
        {
            // With no file, the constructor keeps its defaults, so PutSettings writes pure
            // defaults rather than an earlier test's values.
            System.IO.File.Delete(File);
            new S2Settings().PutSettings();
            string xml = System.IO.File.ReadAllText(File);
            foreach (var (name, value) in changes)
            {
                // Replaces the text of every element with this name; [^<]* only matches plain text
                // content, so an element with child elements is left alone.
                xml = System.Text.RegularExpressions.Regex.Replace(xml, $"<{name}>[^<]*</{name}>", $"<{name}>{value}</{name}>");
            }
            System.IO.File.WriteAllText(File, xml);
        }

        [Fact]
        public void LoadReadsTheFileThroughTheValidatingSetters()
        {
            // Baud 14400, 9 data bits and a 0 write timeout are expected back as 9600, 8 and 500.
            // Lower-case "even" is expected to load as Parity.Even. Both TCPIP and UDP are true in
            // the file, but only UDP stays set.
            SaveDefaultsWith(("InSerialPortBaudRate", "14400"), ("InSerialPortDataBits", "9"), ("InSerialPortWriteTimeout", "0"),
                ("InSerialPortName", "COM3"), ("InputUseTCPIP", "true"), ("InputUseUDP", "true"), ("InSerialPortParity", "even"));

            var settings = new S2Settings();

            Assert.Equal(9600, settings.InSerialPortBaudRate);
            Assert.Equal(8, settings.InSerialPortDataBits);
            Assert.Equal(500, settings.InSerialPortWriteTimeout);
            Assert.Equal("COM3", settings.InSerialPortName);
            Assert.Equal(Parity.Even, settings.InSerialPortParity);
            Assert.True(settings.InputUseUDP);
            Assert.False(settings.InputUseTCPIP || settings.InputUseSerial || settings.InputUseNamedPipes);
        }

        [Fact]
        public void MissingFileKeepsTheDefaultsAndLogsTheError()
        {
            System.IO.File.Delete(File);
            // The variable has the form "local:" followed by a folder, where Mono's local event
            // log stores entries; the prefix is cut off to search that folder.
            string eventLog = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length);

            var settings = new S2Settings();

            Assert.Equal("COMx", settings.InSerialPortName);
            Assert.True(settings.InputUseSerial);
            Assert.Contains(Directory.GetFiles(eventLog, "*", SearchOption.AllDirectories),
                f => System.IO.File.ReadAllText(f).Contains("Stage 2 Settings GetSettings Error:"));
        }

        [Fact]
        public void UnknownEnumNameInTheFileThrows()
        {
            SaveDefaultsWith(("InHandshake", "Sometimes"));

            // Unlike the missing-file case, which is only logged, this parse failure reaches the
            // caller of the constructor.
            Assert.Throws<ArgumentException>(() => new S2Settings());
        }

        [Fact]
        public void SavedSettingsLoadBackTheSame()
        {
            System.IO.File.Delete(File);
            // Every value differs from its default, so the round trip through the file is checked;
            // comparison uses ToString because it lists every setting.
            var saved = new S2Settings
            {
                InSerialPortBaudRate = 115200, InSerialPortStopBits = StopBits.Two, InHandshake = Handshake.RequestToSend,
                InputUseNamedPipes = true, CameraXRef = "1,1|2,5", MaxLogSizeKB = 250, UseProxy = true
            };
            saved.PutSettings();

            Assert.Equal(saved.ToString(), new S2Settings().ToString());
        }

        [Fact]
        public void ToStringListsEverySettingOnItsOwnLine()
        {
            System.IO.File.Delete(File);
            var lines = new S2Settings().ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            // Twenty-eight settings, one per line, with ProxyPort as the last.
            Assert.Equal(28, lines.Length);
            Assert.Contains("InSerialPortBaudRate: 9600", lines);
            Assert.Equal("ProxyPort: 8920", lines.Last());
        }

        [Fact]
        public void SettersCorrectValuesOutsideTheirRange()
        {
            System.IO.File.Delete(File);
            // 921600 baud and 5 data bits are kept, while a negative write timeout becomes 500.
            var settings = new S2Settings { InSerialPortBaudRate = 921600, InSerialPortDataBits = 5, InSerialPortWriteTimeout = -3 };
            Assert.Equal(921600, settings.InSerialPortBaudRate);
            Assert.Equal(5, settings.InSerialPortDataBits);
            Assert.Equal(500, settings.InSerialPortWriteTimeout);

            // 4 data bits falls below the accepted range and becomes 8; 0 baud becomes 9600.
            settings.InSerialPortDataBits = 4;
            settings.InSerialPortBaudRate = 0;
            Assert.Equal(8, settings.InSerialPortDataBits);
            Assert.Equal(9600, settings.InSerialPortBaudRate);
        }

        [Fact]
        public void OnlyTheLastTrueInputFlagStaysSet()
        {
            System.IO.File.Delete(File);
            // Setting one flag true clears the others, including InputUseSerial, which is true by
            // default.
            var settings = new S2Settings { InputUseTCPIP = true };
            Assert.False(settings.InputUseSerial);

            settings.InputUseNamedPipes = true;
            Assert.False(settings.InputUseTCPIP);

            // Setting a flag false only clears it and promotes no other, so no input flag is left
            // set.
            settings.InputUseNamedPipes = false;
            Assert.False(settings.InputUseSerial || settings.InputUseTCPIP || settings.InputUseUDP || settings.InputUseNamedPipes);
        }
    }
}
