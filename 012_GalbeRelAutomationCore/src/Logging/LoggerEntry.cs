/*
 * Accumulates lines in a StringBuilder and traces them as one event of a fixed type when Close is
 * called; an optional header is underlined.
 */
using System;
using System.Text;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Logging {
	public class LoggerEntry {
		private Logger logger;
		private System.Diagnostics.TraceEventType traceEventType;
		private StringBuilder builder;

		public LoggerEntry(Logger logger, System.Diagnostics.TraceEventType traceEventType, string header) {
			this.logger = logger;
			this.traceEventType = traceEventType;
			this.builder = new StringBuilder();
			
			if (header != null) {
				builder.AppendLine(header);
				// The underline has the header's length: "System Environment" (18 characters) gets
				// 18 '=' characters.
				builder.AppendLine(String.Empty.PadLeft(header.Length, '='));
			}
		}
	
		public void AppendLine() {
			builder.AppendLine();
		}

		public void AppendLine(string s) {
			builder.AppendLine(s);
		}

		public void AppendFormat(string s, params object[] args) {
			builder.AppendFormat(s, args);
		}

		public void Close() {
			logger.TraceEvent(traceEventType, builder.ToString());
		}
	}
}
