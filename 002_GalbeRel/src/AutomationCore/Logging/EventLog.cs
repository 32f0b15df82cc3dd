/*
 * Takes a serializable snapshot of the Windows event log entries written by one source, and
 * registers such a source. The EventLog constructor reads every entry of the named log and copies
 * those whose Source equals groupName into EventLogEntry objects that hold the type, the time as
 * ticks and the message. The parameterless constructor gives an empty list. CreateGroup registers
 * the source when needed and returns a System.Diagnostics.EventLog that writes under it, or null
 * when that fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace GalbeRel.AutomationCore.Logging {
    [Serializable]
    public class EventLogEntry {
        private EventLogEntryType type;
        /// <summary>
        /// Stored as raw ticks; the Date getter rebuilds a DateTime with Unspecified kind, so the
        /// original local or UTC kind is lost.
        /// </summary>
        private long date;
        private string message;

        public EventLogEntry() {

        }

        public EventLogEntry(System.Diagnostics.EventLogEntry logEntry) {
            this.type = logEntry.EntryType;
            this.date = logEntry.TimeGenerated.Ticks;
            this.message = logEntry.Message;
        }

        public EventLogEntryType Type {
            get { return type; }
            set { this.type = value; }
        }

        public DateTime Date {
            get { return new DateTime(date); }
            set { this.date = value.Ticks; }
        }

        public string Message {
            get { return message; }
            set { this.message = value; }
        }
    }

    public class EventLog {
        private List<EventLogEntry> entries;

        public EventLog() : this(null, null) {

        }

        public EventLog(string eventLogName, string groupName) {
            this.entries = new List<EventLogEntry>();
            // A null name or a log that does not exist leaves the list empty instead of throwing.
            if (eventLogName != null && System.Diagnostics.EventLog.Exists(eventLogName)) {
                System.Diagnostics.EventLog orgLog = new System.Diagnostics.EventLog(eventLogName);
                EventLogEntryCollection orgEntries = orgLog.Entries;
                foreach (System.Diagnostics.EventLogEntry logEntry in orgEntries) {
                    // Source matching is exact and case-sensitive; a null groupName matches
                    // nothing.
                    if (logEntry.Source.Equals(groupName)) {
                        entries.Add(new EventLogEntry(logEntry));
                    }
                }
            }
        }

        public List<EventLogEntry> Entries {
            get { return entries; }
            set { this.entries = value; }
        }

        internal static System.Diagnostics.EventLog CreateGroup(string eventLogName, string groupName) {
            try {
                // Exceptions from these calls, for example when the process may not register a
                // source, are logged and turned into a null result.
                if (!System.Diagnostics.EventLog.SourceExists(groupName)) {
                    System.Diagnostics.EventLog.CreateEventSource(groupName, eventLogName);
                }
                System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog();
                eventLog.Source = groupName;
                // With OverwriteAsNeeded the retention day count has no effect; when the log is
                // full, its oldest entries are overwritten.
                eventLog.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 1);
                return eventLog;
            } catch (Exception x) {
                Logger.Error(x.ToString());
                return null;
            }
        }
    }
}
