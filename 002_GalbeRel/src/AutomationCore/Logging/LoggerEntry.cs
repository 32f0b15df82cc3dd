/*
 * Collects the lines of one log entry in a buffer and writes them to the logger as a single trace
 * event of the chosen type. Nothing reaches the log until Close is called.
 */
using System.Diagnostics;
using System.Text;

namespace GalbeRel.AutomationCore.Logging {
    /// <summary>
    /// Helper class used for composing and writing multi-line entries in the log
    /// </summary>
    public class LoggerEntry {
        private Logger logger;
        private TraceEventType traceEventType;
        private StringBuilder builder;

        //
        // Constructor
        //
        public LoggerEntry(Logger logger, TraceEventType traceEventType, string header) {
            this.logger = logger;
            this.traceEventType = traceEventType;
            this.builder = new StringBuilder();
            // A null header adds no title. Otherwise the title is followed by a row of '=' of the
            // same length, so "Installed Printers" (18 characters) gets 18 of them.
            if (header != null) {
                builder.AppendLine(header);
                // underline the title
                builder.AppendLine(string.Empty.PadLeft(header.Length, '='));
            }
        }

        //
        // Public methods and properties
        //
        public void AppendLine() {
            builder.AppendLine();
        }

        public void AppendLine(string s) {
            builder.AppendLine(s);
        }

        public void AppendFormat(string s, params object[] args) {
            builder.AppendFormat(s, args);
        }

        /// <summary>
        /// The buffer is not cleared here, so calling Close again logs the whole text a second
        /// time.
        /// </summary>
        public void Close() {
            logger.TraceEvent(traceEventType, builder.ToString());
        }
    }
}
