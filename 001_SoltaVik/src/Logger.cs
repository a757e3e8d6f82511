using System.Diagnostics;

namespace SoltaVik
{
    /// <summary>
    /// Writes messages to the system event log under the SoltaVik source.
    /// </summary>
    public class Logger
    {
        private const string Source = "SoltaVik";

        /// <summary>
        /// logName names the caller's own log; "none" means the event log alone.
        /// </summary>
        public Logger(string logName)
        {
        }

        public void EventLogIt(string message, EventLogEntryType entryType)
        {
            if (!EventLog.SourceExists(Source))
            {
                EventLog.CreateEventSource(Source, "Application");
            }
            EventLog.WriteEntry(Source, message, entryType);
        }
    }
}
