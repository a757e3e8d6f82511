/*
 * Holds the output configuration: the queue length limit, default parser and camera settings, and
 * the lists of outputs of each kind. Dvrguid defaults to an ID read from the first existing file
 * in a fixed list of machine paths, so building an instance touches the file system.
 */
using System.Collections.Generic;
using System.IO;
using RestServer.Services.Logging;

namespace RestServer.Models.Entities.Server
{
    public class Outputs
    {
        public int MaxQueueLength { get; set; }
        public string DefaultParserClass { get; set; }
        /// <summary>
        /// The initializer runs on each construction, so every new instance repeats the file
        /// search, and the value is null when no file is found.
        /// </summary>
        public string Dvrguid { get; set; } = FindDvrguid();
        public string DefaultCameraNumber { get; set; }
        public string Postypeid { get; set; } = "18";
        public ListOfLocalDBOutput DBOutput { get; set; }
        public ListOfSerialPortOutput SerialPortOutputList { get; set; }
        public CloudOutput CloudOutput { get; set; }
        public ListOfRestOutput RestOutputList { get; set; }

        private static string FindDvrguid()
        {
            var paths = new List<string>
            {
                @"C:\WINDOWS\system32\SOLLETIXMachineID",
                @"C:\WINDOWS\SysWOW64\SOLLETIXMachineID",
                @"C:\WINDOWS\system32\Machine.ID",
                @"C:\WINDOWS\SysWOW64\Machine.ID",
                @"C:\Program Files\SOLLETIX\Portal Client III\Machine.ID",
                @"C:\Program Files (x86)\SOLLETIX\Portal Client III\Machine.ID",
                @"C:\Program Files\SOLLETIX\Portal Client III\SOLLETIXMachineID",
                @"C:\Program Files (x86)\SOLLETIX\Portal Client III\SOLLETIXMachineID",
            };
            // Paths are tried in list order and the first existing file wins; its whole text is
            // returned untrimmed, and a read failure is not caught here.
            foreach (var filepath in paths)
            {
                if (File.Exists(filepath))
                {
                    var guid = File.ReadAllText(filepath);
                    Logger.Info($"DVR ID: {guid} found in {filepath} on local DVR");
                    return guid;
                }
            }
            Logger.Info($"DVR ID not found in defined paths on local DVR");
            return null;
        }
    }
}
